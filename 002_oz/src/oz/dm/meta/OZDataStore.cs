/*
 * Abstract base for data stores that belong to an OZDataModule. Assigning Parent registers the
 * store with its module. Assigning Attribute reads the optional delegate settings that
 * InitDelegate later uses. ReplaceParameters resolves runtime parameters in statements and data
 * source aliases through ParameterHandler. The base transaction and connection members throw until
 * a subclass overrides them.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Common;
using Oracle.DataAccess.Client;
using oz.dm.meta.param;
using oz.db.manager;
using oz.framework.db;
using oz.framework.ds;
using oz.dm.connection;
using oz.dm.mp;
using oz.db;
using oz.util;
using oz.script.js;
using FileDataStore = oz.dm.meta.OZFileStore;
using HttpDataStore = oz.dm.meta.OZHTTPStore;
using OZDataSourceManager = oz.server.DataSourceConfig;
using OZApplication = zWjZ;
using OZExceptions = OZServiceExceptions;
using OZException = oz.framework.cp.OZCPException;

namespace oz.dm.meta {
	/// <summary>OZDataStoreのスーパークラス。</summary>
	public abstract class OZDataStore : OZComponent {
		protected OZDataModule m_module;
		private bool m_isUDS;
		private OZDelegate m_delegate;
		private bool m_useDelegate;
		private bool m_enableSetDataAction;

		internal override OZDataModule DataModule {
			[JScriptMethodAttribute("GetDataModule")]
			get {
				return m_module;
			}
		}

		/// <summary>リンク方式を取得/設定します。</summary>
		/// <remarks>
		/// Share:接続の共有
		/// </remarks>
		public bool IsUDS {
			get {
				return m_isUDS;
			}
			set {
				m_isUDS = value;
			}
		}

		/// <summary>
		/// <see cref="OZDataStore" /> クラスの新しいインスタンスを初期化します。
		/// </summary>
		protected OZDataStore() { }

		public abstract void Init();

		public virtual string DBSessionID {
			get { return string.Empty;  }
		}

		internal override OZComponent Parent {
			get {return m_module;}
			set {
				// The value must be an OZDataModule, because the cast result is used directly to
				// register this store with the module.
				m_module = value as OZDataModule;
				m_module.AddDataStore(this);
			}
		}

		internal string ReplaceParameters(string statement) {
			// A null or empty statement returns an empty string without creating a
			// ParameterHandler.
			if (OZString.IsNullOrEmpty(statement)) {
				return string.Empty;
			}
			try {
				var parmr = new ParameterHandler(Name);
				parmr.Setup(DataModule, statement);
				return parmr.GetParsedString();
			} catch(OZException) {
				// The failing statement is logged, and the original exception is rethrown
				// unchanged to the caller.
				string msg = string.Format("[Key : {0}] Parameter parsing error.", statement);
				log.Error(msg);
				throw;
			}
		}

		protected string replaceParameters(ref string statement) {
			// Writes the substituted text back into the caller's variable and also returns it.
			statement = ReplaceParameters(statement);
			return statement;
		}

		/// <summary>
		/// The base store has no database connection, so this member and the transaction members
		/// below throw NotSupportedMethodException unless a subclass overrides them.
		/// </summary>
		public virtual IDbConnection DACConnection {
			get {
				throw OZExceptions.NotSupportedMethodException;
			}
		}
		
		public virtual IDbTransaction DACTransaction {
			get{ throw OZExceptions.NotSupportedMethodException;}
		}

		internal virtual IDbCommand DACCommand {
			get {throw OZExceptions.NotSupportedMethodException;}
		}

		public virtual string Commit() {
			throw OZExceptions.NotSupportedMethodException;
		}

		public virtual void Rollback() {
			throw OZExceptions.NotSupportedMethodException;
		}

		internal bool IsFileStore {
			get { return this is FileDataStore; }
		}

		internal bool IsHTTPStore {
			get { return this is HttpDataStore; }
		}

		internal OZDelegate Delegate {
			get {return m_delegate;}
		}

		internal bool UseDelegate {
			get { return m_useDelegate; }
		}

		internal bool EnableSetDataAction {
			get { return m_enableSetDataAction; }
		}

		internal override OZAttributeList Attribute {
			set { 
				base.Attribute = value; 

				// A non-empty DAC_DELEGATE turns delegation on, and DAC_DELEGATE_LIB is passed
				// along with it to build the delegate.
				string dlgate = value["DAC_DELEGATE"];
				m_useDelegate = !OZString.IsNullOrEmpty(dlgate);
				if (m_useDelegate) {
					m_delegate = new OZDelegate(dlgate, value["DAC_DELEGATE_LIB"]);
				}
                // ParseBool is given false as the fallback for DAC_SETENABLE.
                m_enableSetDataAction = OZString.ParseBool(value["DAC_SETENABLE"], false);
			}
		}

		// DelegateクラスのInit呼び出し
		internal void InitDelegate() {
			// Without a DAC_DELEGATE attribute there is no delegate, so nothing is initialized.
			if (!m_useDelegate) {
				return;
			}
           
			// The order is fixed: prepare, hand over the runtime parameters, run the subclass
			// hook, then call Init with DAC_DELEGATE_INIT_PARAM.
			m_delegate.PrepareInitialization();
			//ParameterRefAttribute付与フィールドにランタイムパラメータを渡す
			if (m_delegate.Implementation is oz.udd.IParameterRef) {
                ((oz.udd.IParameterRef)m_delegate.Implementation).Parameter = DataModule.Parameters;
			} else {
				// Implementations without IParameterRef receive the parameters through Invoke on
				// members marked with ParameterRefAttribute.
				m_delegate.Invoke(typeof(oz.udd.ParameterRefAttribute), DataModule.Parameters, false);
			}

			prepareDelegateInitialization();

			if (log.IsDebugEnabled) {
				log.Debug("Success to prepare delegate initialization");
			}
			m_delegate.Init(Attribute["DAC_DELEGATE_INIT_PARAM"]);
		}
        
        /// <summary>
        /// Subclass hook that runs after the parameters are handed over and before the delegate's
        /// Init.
        /// </summary>
        protected virtual void prepareDelegateInitialization() {
        }

		/// <summary>
		/// The default does nothing, and subclasses may override it.
		/// </summary>
		internal virtual void InitDataAction() {
		}

		/// <summary>
		/// 実際に接続するためのデータソース情報属性を返します。
		/// </summary>
		/// <param name="vendor">ベンダ名</param>
		/// <param name="attrs">アトリビュート</param>
		/// <returns></returns>
		internal IStringDictionary GetDataSourceAttribute(Vendor vendor, IStringDictionary attrs, out bool useAlias) {
			// When USEALIAS is false, the attributes are returned unchanged and useAlias reports
			// false.
			useAlias = OZString.ParseBool(attrs["USEALIAS"]);
			if (!useAlias) {
				return attrs;
			}

			OZDataSourceManager manager = null;
			// A bare server loads the properties file and builds a new manager on each call.
			// Otherwise the application's shared DataSourceManager is used.
			if (OZSystem.IsBareServer) {
				// Without ALIASFILENAME the server's own data source file is read.
				string filename = OZString.IsNullOrEmpty(attrs["ALIASFILENAME"]) ? oz.server.PathFinder.DataSourceConfigFileName : OZString.GetAbsolutePathConvert(attrs["ALIASFILENAME"]);
				var prop = new OZProperties();
				prop.Load(filename);
				manager = new OZDataSourceManager(filename, prop);
			} else {
				manager = OZApplication.DataSourceManager;
			}
			// The ALIAS value gets runtime parameter substitution before lookup, and the lookup
			// also uses the vendor and the module's ParameterFlag.
			return manager.GetDataSource(
				ReplaceParameters(attrs["ALIAS"])
				, vendor
				, DataModule.ParameterFlag);
		}

		/// <summary>
		/// 実際に接続するためのデータソース情報属性を返します。
		/// </summary>
		/// <param name="vendor">ベンダ名</param>
		/// <param name="attrs">アトリビュート</param>
		/// <returns></returns>
		internal IStringDictionary GetDataSourceAttribute(Vendor vendor, IStringDictionary attrs) {
			// Convenience overload that discards the alias flag.
			bool enableAlias;
			return GetDataSourceAttribute(vendor, attrs, out enableAlias);
		}
    }
}
