using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;

using oz.dm;
using oz.dm.mid;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Root of an ODI definition (tag OZDATAMODULE) and the bind driver: it holds the stores, data
	/// sets and transactions, the report parameters and the connection manager, and binds every
	/// set into a mid data module (GetBatchReport, GetQDDataModule).
	/// </summary>
	[JScriptMember]
	public class OZDataModule : OZComponent
	{
		private OZDataStoreCollection m_dataStores = new OZDataStoreCollection();
		private OZDataSetCollection m_dataSets = new OZDataSetCollection();
		private OZTransactionSetCollection m_transactionSets = new OZTransactionSetCollection();
		private OZTransactionCollection m_transactions = new OZTransactionCollection();
		private Hashtable m_multiGroups = new Hashtable();
		private Hashtable m_nestedDetails = new Hashtable();

		private OZLocalDataStore m_localStore;
		private OZDataSet m_parameterSet;
		private bool m_defaultParameterSet;
		private OZDataSet m_includeSet;
		private OZScriptModule m_scriptModule;
		private Exception m_scriptError;

		private IDictionary m_parameters = new Hashtable();
		private Hashtable m_dbConns;
		private IDBConnectionManager m_connectionManager;
		private oz.dm.mid.DataModule m_bindModule;

		private BindingUnit m_bindingUnit = BindingUnit.Report;
		private BindingType m_fetchType = BindingType.Batch;
		private int m_fetchUnit = (int)oz.dm.FetchUnit.PER_DATAMODULE;
		private DataModuleType m_clientDMType = DataModuleType.Memory;
		private DataModuleType m_serverDMType = DataModuleType.Normal;
		private DataModuleType m_cacheType = DataModuleType.Normal;
		private ProtocolType m_protocolType = ProtocolType.ByteArraySet;
		private int m_bindTarget = 3;
		private bool m_isCreateObjStream;
		private bool m_isQDExecute;
		private bool m_isBindingSuccess;
		private bool m_requiresSingleConnection;

		private string m_odiFileName = string.Empty;
		private string m_userID;
		private string m_ipAddress;
		private string m_processorID;
		private HttpSessionState m_session;
		private HttpContext m_httpContext;

		public OZDataModule()
		{
			// Every module has one local store; it owns the parameter set until an ODI declares
			// its own.
			m_localStore = new OZLocalDataStore();
			m_localStore.Parent = this;
			m_parameterSet = new OZParameterSet();
			m_parameterSet.AttachStore(m_localStore);
			m_defaultParameterSet = true;
		}

		#region OZComponent

		internal override OZDataModule DataModule
		{
			get { return this; }
		}

		internal override OZComponent Parent
		{
			get { return null; }
			set { }
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.DataModule; }
		}

		/// <summary>
		/// Resolves the links between components once the whole definition is read, then compiles
		/// the module scripts.
		/// </summary>
		internal override void EndLoading()
		{
			base.EndLoading();
			if (m_defaultParameterSet && !m_dataSets.Contains(m_parameterSet.Name))
			{
				// No parameter set in the definition: the empty default one is used.
				m_dataSets.Insert(0, m_parameterSet);
			}
			foreach (OZDataStore store in m_dataStores.Values)
			{
				store.EndLoading();
			}
			foreach (OZDataSet set in m_dataSets.Values)
			{
				set.EndLoading();
			}
			foreach (OZDataSet set in m_transactionSets.Values)
			{
				set.EndLoading();
			}

			try
			{
				ScriptModule.Compile();
			}
			catch (Exception e)
			{
				// Kept and reported when an event actually runs; a module without scripts works.
				m_scriptError = e;
				log.Warn(m_odiFileName, "Script module is not compiled; " + e.Message);
			}
		}

		#endregion

		#region definition tree

		public OZDataStoreCollection DataStores
		{
			get { return m_dataStores; }
		}

		public OZDataSetCollection DataSets
		{
			get { return m_dataSets; }
		}

		public OZTransactionSetCollection TranasctionSet
		{
			get { return m_transactionSets; }
		}

		internal void AddDataStore(OZDataStore store)
		{
			m_dataStores.Add(store);
		}

		/// <summary>
		/// Registers a data set. A parameter set replaces the default one, and a multi data set
		/// joins the group named by its MULTISETNAME.
		/// </summary>
		internal void AddDataSet(OZDataSet set)
		{
			if (set is OZTransactionSet)
			{
				m_transactionSets.Add((OZTransactionSet)set);
				return;
			}

			if (set is OZParameterSet)
			{
				m_parameterSet = set;
				m_defaultParameterSet = false;
			}

			m_dataSets.Add(set);

			OZMultiDataSet multi = set as OZMultiDataSet;
			if (multi != null)
			{
				// A multi set without MULTISETNAME (a single procedure set) is a group of its own.
				string groupName = OZString.IsNullOrEmpty(multi.GroupName) ? set.Name : multi.GroupName;
				OZMultiDataSetGroup group = (OZMultiDataSetGroup)m_multiGroups[groupName];
				if (group == null)
				{
					group = new OZMultiDataSetGroup(groupName);
					m_multiGroups[groupName] = group;
				}
				group.Add(multi);
				if (set is OZRDBMultiDataSet)
				{
					((OZRDBMultiDataSet)set).Group = group;
				}
				else if (set is OZADODataSet)
				{
					((OZADODataSet)set).Group = group;
				}
			}
		}

		internal void AddTrasaction(OZTransaction transaction)
		{
			m_transactions.Add(transaction);
		}

		[JScriptMethod("GetDataSet")]
		public OZDataSet GetDataSet(string name)
		{
			if (name == null)
			{
				return null;
			}
			return m_dataSets[name];
		}

		public OZDataSet this[string name]
		{
			get { return GetDataSet(name); }
		}

		[JScriptMethod("GetDataStore")]
		public OZDataStore GetDataStore(string name)
		{
			if (name == null)
			{
				return null;
			}
			return m_dataStores[name];
		}

		internal OZTransactionSet GetTransactionSet(string name)
		{
			if (name == null)
			{
				return null;
			}
			return m_transactionSets[name];
		}

		/// <summary>
		/// The transaction of that name; an empty name gives the first one.
		/// </summary>
		internal OZTransaction GetTransaction(string name)
		{
			if (m_transactions.Count == 0)
			{
				return null;
			}
			if (OZString.IsNullOrEmpty(name))
			{
				return m_transactions[0];
			}
			return m_transactions[name];
		}

		internal OZMultiDataSetGroup GetMultiDataSetGroup(string name)
		{
			if (name == null)
			{
				return null;
			}
			return (OZMultiDataSetGroup)m_multiGroups[name];
		}

		/// <summary>
		/// Level of the set in its master chain: 1 for a set without a master, 2 for its details,
		/// and so on (a store needs that many connections for nested reading).
		/// </summary>
		internal int GetDepth(OZDataSet set)
		{
			int depth = 1;
			OZDataSet master = set == null ? null : set.MasterSet;
			while (master != null && depth < m_dataSets.Count)
			{
				depth++;
				master = master.MasterSet;
			}
			return depth;
		}

		public OZDataSet ParameterSet
		{
			get { return m_parameterSet; }
		}

		internal OZDataSet IncludeSet
		{
			get { return m_includeSet; }
			set { m_includeSet = value; }
		}

		/// <summary>
		/// Merges an included module: its stores and sets are added to this module, and the
		/// include field's value becomes the included module's name.
		/// </summary>
		internal void IncludeODI(OZDataModule include, string fieldName)
		{
			if (include == null)
			{
				return;
			}

			foreach (OZDataStore store in include.DataStores.Values)
			{
				if (store is OZLocalDataStore)
				{
					continue;
				}
				if (m_dataStores.Contains(store.Name))
				{
					continue;
				}
				store.Parent = this;
			}

			foreach (OZDataSet set in include.DataSets.Values)
			{
				if (set is OZParameterSet || m_dataSets.Contains(set.Name))
				{
					continue;
				}
				m_dataSets.Add(set);
			}

			if (m_includeSet != null && !OZString.IsNullOrEmpty(fieldName))
			{
				OZField field = m_includeSet.GetField(fieldName);
				if (field != null)
				{
					field.Value = include.Name;
				}
			}
		}

		#endregion

		#region runtime settings

		internal bool IsCreateObjStream
		{
			get { return m_isCreateObjStream; }
			set { m_isCreateObjStream = value; }
		}

		internal bool IsQDExecute
		{
			get { return m_isQDExecute; }
			set { m_isQDExecute = value; }
		}

		internal bool IsBindingSuccess
		{
			get { return m_isBindingSuccess; }
		}

		/// <summary>
		/// True when every store has to share one connection, as in a query designer run.
		/// </summary>
		internal bool RequiresSingleConnection
		{
			get { return m_requiresSingleConnection; }
			set { m_requiresSingleConnection = value; }
		}

		/// <summary>
		/// Report parameters by name (values are strings as sent by the client).
		/// </summary>
		public IDictionary Parameters
		{
			get { return m_parameters; }
			set { m_parameters = value == null ? new Hashtable() : value; }
		}

		/// <summary>
		/// Puts the given parameters into the parameter set fields and the parameter table.
		/// </summary>
		internal void SetParameters(OZAttributeList parameters)
		{
			Hashtable table = new Hashtable(m_parameters);
			if (parameters != null)
			{
				foreach (StringDictionaryEntry entry in parameters)
				{
					table[entry.Key] = entry.Value;
					OZField field = m_parameterSet == null ? null : m_parameterSet.GetField(entry.Key);
					if (field != null)
					{
						field.Value = entry.Value;
					}
				}
			}
			m_parameters = table;
		}

		/// <summary>
		/// Puts bound field values ("set" collections of fields) into the fields of the same
		/// names; the collection named like the parameter set also gives parameters.
		/// </summary>
		internal void SetParameters(OZFieldCollections boundFields)
		{
			if (boundFields == null)
			{
				return;
			}

			Hashtable table = new Hashtable(m_parameters);
			foreach (string setName in boundFields.Keys)
			{
				OZFieldCollection fields = boundFields[setName];
				OZDataSet set = GetDataSet(setName);
				if (set == null && m_parameterSet != null && setName == m_parameterSet.Name)
				{
					set = m_parameterSet;
				}
				foreach (OZField src in fields.Values)
				{
					OZField dst = set == null ? null : set.GetField(src.FieldName);
					if (dst != null)
					{
						dst.Value = src.Value;
					}
					if (set == m_parameterSet)
					{
						table[src.FieldName] = src.Value;
					}
				}
				if (set != null)
				{
					set.State = OZBindingState.BOUND;
				}
			}
			m_parameters = table;
		}

		internal string ParameterFlag
		{
			get
			{
				string flag = Attribute == null ? null : Attribute["PARAMETERFLAG"];
				return OZString.IsNullOrEmpty(flag) ? "#" : flag;
			}
		}

		internal IDBConnectionManager ConnectionManager
		{
			get { return m_connectionManager; }
			set { m_connectionManager = value; }
		}

		/// <summary>
		/// Database connections in use, by store key (filled by the RDB stores, read by the logs).
		/// </summary>
		public Hashtable DBConns
		{
			get { return m_dbConns; }
			set { m_dbConns = value; }
		}

		public BindingUnit BindingUnit
		{
			get { return m_bindingUnit; }
			set { m_bindingUnit = value; }
		}

		public BindingType FetchType
		{
			get { return m_fetchType; }
			set { m_fetchType = value; }
		}

		public int FetchUnit
		{
			get { return m_fetchUnit; }
			set { m_fetchUnit = value; }
		}

		public DataModuleType ClientDMType
		{
			get { return m_clientDMType; }
			set { m_clientDMType = value; }
		}

		public DataModuleType ServerDMType
		{
			get { return m_serverDMType; }
			set { m_serverDMType = value; }
		}

		public DataModuleType CacheType
		{
			get { return m_cacheType; }
			set { m_cacheType = value; }
		}

		public ProtocolType ProtocolType
		{
			get { return m_protocolType; }
			set { m_protocolType = value; }
		}

		/// <summary>
		/// Bit 1 binds data fields, bit 2 calculated fields.
		/// </summary>
		public int BindTarget
		{
			get { return m_bindTarget; }
			set { m_bindTarget = value; }
		}

		/// <summary>The mid module of the bind in progress.</summary>
		internal oz.dm.mid.DataModule BindModule
		{
			get { return m_bindModule; }
		}

		/// <summary>
		/// DATASERVICE attribute: "true", "false" or "default" (the server setting decides).
		/// </summary>
		internal string DataServiceType
		{
			get
			{
				string v = Attribute == null ? null : Attribute["DATASERVICE"];
				return OZString.IsNullOrEmpty(v) ? "default" : v;
			}
		}

		public string ODIFileName
		{
			get { return m_odiFileName; }
			set { m_odiFileName = value; }
		}

		public string UserID
		{
			get { return m_userID; }
			set { m_userID = value; }
		}

		public string IPAddress
		{
			get { return m_ipAddress; }
			set { m_ipAddress = value; }
		}

		public string ProcessorID
		{
			get { return m_processorID; }
			set { m_processorID = value; }
		}

		public HttpSessionState Session
		{
			get { return m_session; }
			set { m_session = value; }
		}

		public HttpContext CurrentHttpContext
		{
			get { return m_httpContext; }
			set { m_httpContext = value; }
		}

		#endregion

		#region script

		internal OZScriptModule ScriptModule
		{
			get
			{
				if (m_scriptModule == null)
				{
					m_scriptModule = new OZScriptModule(this);
				}
				return m_scriptModule;
			}
		}

		/// <summary>
		/// Runs the script event registered for the target; true when the script asked to
		/// replace the default behaviour.
		/// </summary>
		internal bool FireScriptEvent(EventID id, object target)
		{
			if (m_scriptModule == null)
			{
				return false;
			}
			OZComponent component = target as OZComponent;
			string name = component == null ? Name : component.Name;
			return m_scriptModule.ExecuteScriptEvent(id, name, target);
		}

		internal object ScriptEventResult
		{
			get { return m_scriptModule == null ? null : m_scriptModule.EventResult; }
		}

		#endregion

		#region bind

		/// <summary>
		/// Binds every data set for a report and returns the filled mid module.
		/// </summary>
		internal oz.dm.mid.DataModule GetBatchReport(IDBConnectionManager connectionManager, OZAttributeList parameters)
		{
			m_connectionManager = connectionManager;
			SetParameters(parameters);
			return bindAll(DataModuleFactory.GetInstance(m_cacheType), null);
		}

		/// <summary>
		/// Binds every data set (except those named in notUsedSets) into a new module of the
		/// given type.
		/// </summary>
		internal oz.dm.mid.DataModule Bind(DataModuleType type, string[] notUsedSets)
		{
			return bindAll(DataModuleFactory.GetInstance(type), notUsedSets);
		}

		/// <summary>
		/// Binds one data set, after its masters, into a new module of the given type.
		/// </summary>
		internal oz.dm.mid.DataModule BindDataSet(DataModuleType type, string setName)
		{
			OZDataSet target = GetDataSet(setName);
			if (target == null)
			{
				string msg = "Cannot find the data set; " + setName;
				log.Error(msg);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_NO_DATASET_NAME, setName, msg);
			}
			ArrayList unused = new ArrayList();
			foreach (OZDataSet set in m_dataSets.Values)
			{
				bool needed = false;
				// A master whose values came with the request (ReferencingFields) is not bound.
				for (OZDataSet s = target; s != null && (s == target || s.State != OZBindingState.BOUND); s = s.MasterSet)
				{
					if (s == set)
					{
						needed = true;
						break;
					}
				}
				if (!needed)
				{
					unused.Add(set.Name);
				}
			}
			return Bind(type, (string[])unused.ToArray(typeof(string)));
		}

		/// <summary>
		/// Query designer run: binds one data set (with its masters) with at most maxRow rows.
		/// </summary>
		internal oz.dm.mid.DataModule GetQDDataModule(IDBConnectionManager connectionManager, string setName, int maxRow, OZFieldCollections boundFields, bool isFinal)
		{
			return GetQDDataModule(connectionManager, setName, maxRow, boundFields, null, isFinal);
		}

		internal oz.dm.mid.DataModule GetQDDataModule(IDBConnectionManager connectionManager, string setName, int maxRow, OZFieldCollections parameters, OZFieldCollections arguments, bool isFinal)
		{
			m_connectionManager = connectionManager;
			m_isQDExecute = true;
			m_requiresSingleConnection = true;
			SetParameters(parameters);
			SetParameters(arguments);

			OZDataSet target = GetDataSet(setName);
			if (target == null)
			{
				target = GetTransactionSet(setName);
			}
			if (target == null)
			{
				string msg = "Cannot find the data set; " + setName;
				log.Error(msg);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_NO_DATASET_NAME, setName, msg);
			}

			oz.dm.mid.DataModule module = DataModuleFactory.GetInstance(m_serverDMType);
			m_bindModule = module;
			FireScriptEvent(EventID.OnPreBind, this);
			try
			{
				initStores();
				ArrayList chain = new ArrayList();
				for (OZDataSet s = target; s != null && !chain.Contains(s); s = s.MasterSet)
				{
					chain.Insert(0, s);
				}
				foreach (OZDataSet s in chain)
				{
					if (s == target && maxRow > 0)
					{
						s.MaxRow = maxRow;
					}
					bindSet(s, module, true);
				}
				m_isBindingSuccess = true;
			}
			finally
			{
				if (isFinal)
				{
					disposeAll();
				}
				FireScriptEvent(EventID.OnPostBind, this);
			}
			module.Flush();
			return module;
		}

		private oz.dm.mid.DataModule bindAll(oz.dm.mid.DataModule module, string[] notUsedSets)
		{
			m_bindModule = module;
			m_isBindingSuccess = false;
			if (m_scriptModule != null)
			{
				m_scriptModule.ResetExecuteFlags();
			}
			FireScriptEvent(EventID.OnPreBind, this);
			try
			{
				initStores();

				// Masters before details, so a detail set can read its master's values.
				ArrayList sets = new ArrayList();
				foreach (OZDataSet set in m_dataSets.Values)
				{
					if (set != m_includeSet && (notUsedSets == null || Array.IndexOf(notUsedSets, set.Name) < 0))
					{
						sets.Add(set);
					}
				}
				sets.Sort(new DepthComparer(this));

				// A detail whose master is bound here is bound once per master row, inside the
				// master's row loop. Every set is initialized first, as a shadow or merge store may
				// bind its source set before the source's own turn.
				m_nestedDetails.Clear();
				foreach (OZDataSet set in sets)
				{
					if (set.MasterSet != null && sets.Contains(set.MasterSet))
					{
						m_nestedDetails[set] = set;
					}
					FireScriptEvent(EventID.OnSetInitialize, set);
					set.Init();
				}
				foreach (OZDataSet set in sets)
				{
					if (!m_nestedDetails.Contains(set))
					{
						bindSet(set, module, false);
					}
				}
				m_isBindingSuccess = true;
			}
			finally
			{
				disposeAll();
				FireScriptEvent(EventID.OnPostBind, this);
			}
			module.Flush();
			return module;
		}

		/// <summary>True for a detail set bound per row of its master in the bind in progress.</summary>
		internal bool IsNestedDetail(OZDataSet set)
		{
			return m_nestedDetails.Contains(set);
		}

		private void initStores()
		{
			foreach (OZDataStore store in m_dataStores.Values)
			{
				FireScriptEvent(EventID.OnStoreInitialize, store);
				store.Init();
				store.InitDelegate();
				FireScriptEvent(EventID.OnStorePostInitialize, store);
			}
		}

		private void bindSet(OZDataSet set, oz.dm.mid.DataModule module, bool init)
		{
			if (set.State == OZBindingState.BOUND && set.BoundSet != null && module.GetDataSetGroup(set.Name) != null)
			{
				return;
			}

			if (init)
			{
				FireScriptEvent(EventID.OnSetInitialize, set);
				set.Init();
			}
			if ((m_bindingUnit & BindingUnit.Application) != 0)
			{
				set.BindBatchApplication(module);
			}
			else
			{
				set.Bind(module);
			}
		}

		private void disposeAll()
		{
			foreach (OZDataSet set in m_dataSets.Values)
			{
				try
				{
					FireScriptEvent(EventID.OnSetFinalize, set);
					set.Dispose();
				}
				catch (Exception e)
				{
					log.Warn(set.Name, "Failed to close data set", e);
				}
			}
			foreach (OZDataStore store in m_dataStores.Values)
			{
				try
				{
					FireScriptEvent(EventID.OnStoreFinalize, store);
					store.Dispose();
				}
				catch (Exception e)
				{
					log.Warn(store.Name, "Failed to close data store", e);
				}
			}
		}

		private sealed class DepthComparer : IComparer
		{
			private OZDataModule m_module;

			internal DepthComparer(OZDataModule module)
			{
				m_module = module;
			}

			public int Compare(object x, object y)
			{
				return m_module.GetDepth((OZDataSet)x).CompareTo(m_module.GetDepth((OZDataSet)y));
			}
		}

		#endregion

		public override void Dispose()
		{
			disposeAll();
			if (m_scriptModule != null)
			{
				m_scriptModule.Dispose();
			}
		}
	}
}
