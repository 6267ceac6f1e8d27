using System;
using System.Collections;

using oz.framework.sap;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// SAP store (tag OZSAPSTORE). It holds the logon values the SAP connector (external assembly
	/// OZSAPConnector) connects with, and the readers of functions already run in this binding, so
	/// sets sharing a function and mapping key reuse one call.
	/// </summary>
	public sealed class OZSAPDataStore : OZDataStore
	{
		// "function\nkey" -> SAPDataReader
		private Hashtable m_readers = new Hashtable();

		public OZSAPDataStore() : base()
		{
		}

		public override void Init()
		{
		}

		public bool UseAlias
		{
			get { return OZString.ParseBool(Attribute["USEALIAS"]); }
		}

		public string AliasName
		{
			get { return Attribute["ALIAS"]; }
		}

		public string ClientName
		{
			get { return Attribute["CLIENT"]; }
		}

		public string UserID
		{
			get { return Attribute["USERNAME"]; }
		}

		public string Password
		{
			get { return Attribute["PASSWORD"]; }
		}

		public string Language
		{
			get { return Attribute["LANGUAGE"]; }
		}

		public string HostName
		{
			get { return Attribute["HOSTNAME"]; }
		}

		public string SystemNumber
		{
			get { return Attribute["SYSTEMNUMBER"]; }
		}

		private static string makeKey(string functionName, string mappingKey)
		{
			return functionName + "\n" + mappingKey;
		}

		/// <summary>
		/// The reader of a function already run with this mapping key, or null.
		/// </summary>
		public SAPDataReader Find(string functionName, string mappingKey)
		{
			return (SAPDataReader)m_readers[makeKey(functionName, mappingKey)];
		}

		/// <summary>
		/// Keeps a function's reader for the other sets of this store.
		/// </summary>
		public void Register(string functionName, string mappingKey, SAPDataReader reader)
		{
			m_readers[makeKey(functionName, mappingKey)] = reader;
		}

		public override void Dispose()
		{
			foreach (SAPDataReader reader in m_readers.Values)
			{
				try
				{
					reader.Close();
				}
				catch (Exception e)
				{
					log.Warn(Name, "Failed to close SAP reader", e);
				}
			}
			m_readers.Clear();
			base.Dispose();
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.SAPStore; }
		}
	}
}
