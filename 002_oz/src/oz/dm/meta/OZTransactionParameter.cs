/*
 * OZTransactionParameter is a transaction-set parameter loaded from an attribute list. Its value
 * can come from the data module's session, looked up by a session key. Setting Parent ties it to
 * an OZTransactionSet, and DataModule and the session lookup in Value both reach through that
 * parent. Parent must therefore be assigned before either is read.
 */
using System;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// 
	/// Represents a transaction set parameter
	/// 
	/// </summary>
	[JScriptMember]
	public class OZTransactionParameter : OZComponent
	{
		#region member variables		

		private DataType _type;
		private string _typeName;
		private bool _isNull;
		private string _value;		
		private OZTransactionSet _dataSet;
		/// <summary>
		/// This is the session lookup key, read from SESSION_KEY. When it is null or empty, Value
		/// ignores the session entirely.
		/// </summary>
		private string m_sessionKey;

		#endregion member variables

		#region property

		internal string SessionKey
		{
			get { return m_sessionKey; }
			set { m_sessionKey = value; }
		}

		public DataType Type
		{
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}


		public string TypeName
		{
			get {
				return _typeName;
			}
			set {
				_typeName = value;
			}
		}

		#endregion property

		#region Process Internal XXXXXX
		/// <summary>
		/// default constructor. do not use for initial state 
		/// </summary>
		public OZTransactionParameter()
		{
		}		

		/// <summary>
		/// ID value to identify a component
		/// </summary>
		internal override OZClassID ClassID
		{
			get{
				return OZClassID.ProcParam;
			}
		}

		/// <summary>
		/// Passes the list to the base setter first, then copies TYPE, TYPENAME, ISNULL, VALUE and
		/// SESSION_KEY into fields. ISNULL falls back to false when it cannot be parsed as a bool.
		/// </summary>
		internal override oz.util.OZAttributeList Attribute 
		{
			set 
			{
				base.Attribute = value;
				
				_type = (DataType) OZString.ParseInt(value["TYPE"]);
				_typeName = value["TYPENAME"];
				_isNull = OZString.ParseBool(value["ISNULL"], false);
				_value = value["VALUE"];
				m_sessionKey = value["SESSION_KEY"];
			}
		}		

		internal override OZDataModule DataModule
		{
			get 
			{
				return _dataSet.DataModule;
			}
		}

		/// <summary>
		/// The getter resolves in order. With no session key it returns the stored value. With a
		/// key but no session it logs a warning and returns the stored value. With a session it
		/// returns the session entry as a string, calling ToString on non-strings. A key missing
		/// from the session throws a bind exception.
		/// </summary>
		public string Value
		{
			get
			{
				if(!OZString.IsNullOrEmpty(m_sessionKey))
				{
					if(this.DataModule.Session!=null)
					{
						Object obj = this.DataModule.Session[this.m_sessionKey];
						if(obj!=null)
						{
							if(obj is string)
								return (string)obj;
							else
								return obj.ToString();
						}
						else
						{
							string szTemp = "No value is assigned in session" ;
							log.Error(szTemp);
							throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_NO_PARAM_VALUE, this.Name, szTemp);
						}
					} 
					else
					{
						log.Warn("Not using session. using default value for " + this.Name);
						return this._value;
					}
				} 
				else 
				{
					return this._value;
				}
			}

			set
			{
				_value = value;
			}
		}

		internal override OZComponent Parent
		{
			get 
			{
				return _dataSet;
			}
			// The assigned value must be an OZTransactionSet. Anything else, including null,
			// throws before registration. Each successful assignment calls AddParameter on the new
			// parent.
			set 
			{
				_dataSet = value as OZTransactionSet;
				if(_dataSet==null) 
				{
					throw new System.InvalidOperationException("Procedure parameter should be a child of procedure data set. ");
				}
				_dataSet.AddParameter(this);
			}
		}
		#endregion Process Internal XXXXXX
	}

}
