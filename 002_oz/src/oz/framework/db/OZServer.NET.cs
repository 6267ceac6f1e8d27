/*
 * Holds the settings of one database connection pool, a group of multi data sets kept in index
 * order, and a table of string constants used as property keys by the data module.
 * ConnectionPoolInfo is filled from a string dictionary in one of two ways. The internal
 * constructor first swaps any "_encrypted" entries for their decoded values, and Read loads the
 * dictionary from an OZDataStream. Both end in Initialize, which moves the known keys into fields
 * and keeps the same dictionary object as Items. Write sends the fields and those items back as
 * one dictionary, and ToString renders them with the password masked.
 */
using oz.framework.db;
using oz.framework.cp.io;
using oz.util;
using OZStringDictionary = oz.util.HashStringDictionary;

namespace oz.framework.db
{
	/// <summary>
	/// Read and Write carry an instance over an OZDataStream as a flat key/value list, and its keys
	/// are the same ones Initialize consumes. Properties expose the raw fields, except TimeOut,
	/// which replaces an unset 0 with DEFAULT_TIMEOUT.
	/// </summary>
	public class ConnectionPoolInfo : ITransportable
	{     		
		/// <summary>Alias of the Connection Pool</summary>
		public string	Alias				{ get { return m_alias;			} set { m_alias = value;		} }
		
		/// <summary>Vendor of Connection Pool (Oracle | MSSQL | MYSQL)</summary>
		public string	Vendor				{ get { return m_vendor;		} set { m_vendor = value;		} }

		/// <summary>Driver of the Connection Pool</summary>
		internal string	Key				{ get { return m_key;		} set { m_key = value;			} }

          /// <summary>Factory class of the Connection</summary>
		internal string	ConnectionClassName{ get { return m_connectionClass; } set { m_connectionClass = value;	} }

		/// <summary>URL of the Connection Pool</summary>
		internal string	URL				{ get { return m_url;		} set { m_url = value;			} }

		/// <summary>User of the Connection Pool</summary>
		internal string	User				{ get { return m_user;		} set { m_user = value;			} }

		/// <summary>Max count of connections </summary>
		public int	MaxConnections		{ get { return m_maxConns;	} set { m_maxConns = value;		} }

		/// <summary>Timeout of the pool</summary>
		public int	TimeOut				{ get { return m_timeOut == 0 ? DEFAULT_TIMEOUT : m_timeOut; } set { m_timeOut = value;} }

		/// <summary>Initial count of connections</summary>
		public int	InitialConnections	{ get { return m_initConns;	} set { m_initConns = value;	} }

		/// <summary>SQLs to exacute after creating a connection</summary>
		public string	InitSQLs			{ get { return m_initSqls;		} set { m_initSqls = value;		} }

		/// <summary>SQLs to exacute before closing a connection</summary>
		public string	CloseSQLs			{ get { return m_closeSqls;		} set { m_closeSqls = value;	} }

		/// <summary>Session query</summary>
		public string	SessionQuery		{ get { return m_sessionQuery; } set { m_sessionQuery = value;	} }

		/// <summary>Do test or not</summary>
		public bool DoConnectionCheck		{ get { return this.m_doConnectionCheck; } set { m_doConnectionCheck = value; } }

		/// <summary>Test query</summary>
		public string	TestQuery			{ get { return m_testQuery; } set { m_testQuery = value;	} }

		/// <summary>The flag whether using ADO.NET Connection Pooling</summary>
		internal bool	UseDotNetConnectionPool { get { return m_useDotNetConnectionPool;	} set { m_useDotNetConnectionPool = value;	} }
		
		/// <summary>Connection pool options</summary>
		internal string	PoolingOptions		{ get { return m_poolingOptions; } }

		/// <summary>
		/// assembly 이름
		/// </summary>
		internal string ReferencingAssembly	{ get { return m_assembly; } }

		/// <summary>CharEncoding</summary>
		public string Encode					{ get { return m_encode; } set { m_encode = value; }}
		
		/// <summary>CharEncoding</summary>
		public string Decode					{ get { return m_decode; } set { m_decode = value; }}

		/// <summary> Fetch row count </summary>
		public int	FetchRow					{ get { return m_fetchRow;	} set { m_fetchRow = value;		} }

		/// <summary> Check min time </summary>
		public int	DoConnectionCheckMinTime	{ get { return m_doConnectionCheckMinTime; } set { m_doConnectionCheckMinTime = value; } }
		
		/// <summary> Check max time </summary>
		public int	DoConnectionCheckMaxTime	{ get { return m_doConnectionCheckMaxTime;		} set { m_doConnectionCheckMaxTime = value;		} }
		
		/// <summary> Query timeout </summary>
		public int	QueryTimeout				{ get { return m_querytimeout;		} set { m_querytimeout = value;		} }

		/// <summary> Ignore query error </summary>
		public bool IgnoreQueryError			{ get { return m_ignoreQueryError;		} set { m_ignoreQueryError = value;		} }

		/// <summary>Builtin database? </summary>
		internal bool	IsBuiltinDB		{ get { return m_isBuiltin;	} set { m_isBuiltin = value;	} }

		/// <summary> Additional attributs of this instance(Read only) </summary>
		public IStringDictionary	Items			
		{ 
			get
			{
				// Created on first access so Items never returns null. This matters for instances
				// made by the public constructor, which have no dictionary until Initialize or
				// this getter supplies one.
				if (m_items == null)
					m_items = new OZStringDictionary();

				return m_items; 
			}			
		}
		
		/// <summary>Alias of the Connection Pool</summary>
		private string m_alias = string.Empty;
		
		/// <summary>Vencor name</summary>
		private string m_vendor = string.Empty;

		/// <summary>Driver of the Connection Pool</summary>
		private string m_key = string.Empty;

		/// <summary>Factory class of the Connection</summary>
		private string	m_connectionClass = string.Empty;
		
		/// <summary>JDBC URL</summary>
		private string m_url = string.Empty;

		/// <summary>JDBC User name</summary>
		private string m_user = string.Empty;

		/// <summary>SQLs to exacute after creating a connection</summary>
		private string	m_initSqls = string.Empty;

		/// <summary>SQLs to exacute before closing a connection</summary>
		private string	m_closeSqls = string.Empty;

		/// <summary>Session query</summary>
		private string	m_sessionQuery = string.Empty;

		/// <summary>Test query</summary>
		private string	m_testQuery = string.Empty;

		/// <summary>Connection pool options</summary>
		private string m_poolingOptions = string.Empty;

		/// <summary>Max count of connections</summary>
		private int m_maxConns;

		/// <summary>Timeout of the pool</summary>
		private int m_timeOut;

		/// <summary>Initial count of connections</summary>
		private int m_initConns;

		/// <summary>Additional attributes</summary>
		private IStringDictionary m_items;

		/// <summary>Do test or not</summary>
		private bool m_doConnectionCheck;

		/// <summary>asembly</summary>
		private string	m_assembly;

		/// <summary>Is DB builtin</summary>
		private bool	m_isBuiltin;
		
		/// <summary>Use dotnet connection pooling</summary>
		private bool	m_useDotNetConnectionPool;

		/// <summary>CharEncoding</summary>
		private string m_encode = string.Empty;

		/// <summary>CharEncoding</summary>
		private string m_decode = string.Empty;

		/// <summary>Row count for each Fetch</summary>
		private int	m_fetchRow;

		/// <summary>Min time to check connection life </summary>
		private int	m_doConnectionCheckMinTime;

		/// <summary>Max time to check connection life</summary>
		private int	m_doConnectionCheckMaxTime;

		/// <summary>Quey Timeout</summary>
		private int	m_querytimeout;

		/// <summary>Ignore Query Error</summary>
		private bool m_ignoreQueryError;

		/// <summary>DB Timeout</summary>
		private const int	DEFAULT_TIMEOUT = 5;

		/// <summary>
		/// Leaves strings empty, numbers 0 and flags false. m_assembly and m_items stay null until
		/// Read, Initialize or Items sets them.
		/// </summary>
		public ConnectionPoolInfo()	{
		}

		/// <summary>
		/// Prepares the raw pool properties and then hands them to Initialize. Any encrypted values
		/// are decoded in place first, so Initialize only ever sees plain values.
		/// </summary>
		internal ConnectionPoolInfo(string alias, IStringDictionary props) {
			
			// Initialize never reads this key, so it is popped here, with false as the fallback
			// when the entry is absent.
			m_useDotNetConnectionPool = OZString.ParseBool(OZDictionary.Pop(props, "useDotNetConnectionPool"), false);

			// doc에서 값을 꺼낸 다음 암호화되었는지 체크하고(키가 있는지 보면되겠다..) 있으면 디코드하여 원래키에 값을 덮어씌운다.
			replaceEncryptedProperty(props, "serverAddress");
			replaceEncryptedProperty(props, "dbName");
			replaceEncryptedProperty(props, "portNo");
			replaceEncryptedProperty(props, "maxconns");
			replaceEncryptedProperty(props, "initconns");
			replaceEncryptedProperty(props, "timeout");
			replaceEncryptedProperty(props, "initSqls");
			replaceEncryptedProperty(props, "closeSqls");
			replaceEncryptedProperty(props, "doConnectionCheck");
			replaceEncryptedProperty(props, "testQueryString");
			replaceEncryptedProperty(props, "sessionQuery");
			replaceEncryptedProperty(props, "encodecharset");
			replaceEncryptedProperty(props, "decodecharset");
			replaceEncryptedProperty(props, "fetchrow");
			replaceEncryptedProperty(props, "doConnectionCheckMaxTime");
			replaceEncryptedProperty(props, "doConnectionCheckMinTime");
			replaceEncryptedProperty(props, "querytimeout");
			replaceEncryptedProperty(props, "ignoreQueryError");
			// The user name and password go through the same decoding. Initialize never moves
			// "password" into a field, so its decoded value stays in the dictionary that becomes
			// Items.
			replaceEncryptedProperty(props, "user");
			replaceEncryptedProperty(props, "password");

			// Set before Initialize because Initialize pops "alias" with the current m_alias as
			// its fallback. The argument is therefore kept only when props has no "alias" entry.
			m_alias = alias;
			Initialize(props);
		}

		/// <summary>
		/// Builds the ADO.NET pooling part of a connection string from the current fields, so it
		/// must run after Initialize or the setters have filled them. For example, pooling on with
		/// timeout 30, initial 2 and max 10 gives "Connection Timeout=30;Pooling=True;Min Pool
		/// Size=2;Max Pool Size=10". PoolingOptions has no setter, so this is the only place the
		/// value is produced.
		/// </summary>
		internal void GeneratePoolingOptions()
		{
			// With pooling off, the counts and timeout are left out entirely. The raw m_timeOut is
			// used rather than TimeOut, so an unset timeout yields "Connection Timeout=0" rather
			// than 5.
			if(!m_useDotNetConnectionPool)
				m_poolingOptions = "Pooling=false";
			else
                m_poolingOptions = string.Format("Connection Timeout={0};Pooling=True;Min Pool Size={1};Max Pool Size={2}", m_timeOut, m_initConns, m_maxConns);
		}

		/// <summary>
		/// Looks for a companion entry named key plus "_encrypted", for example "portNo_encrypted".
		/// When one exists, it pops that entry and stores its decoded value under the plain key.
		/// </summary>
		private void replaceEncryptedProperty(IStringDictionary dic, string key) {
			string encryptedText = OZDictionary.Pop(dic, key + "_encrypted");
			if (encryptedText != null) {
				string user, pass;
				// Auth.Decode returns two parts. Only the pass part becomes the property value,
				// and the user part is discarded.
				Auth.Decode(encryptedText, out user, out pass);
				// Overwrites any plain value already stored under the key, so the encrypted form
				// wins when both are present.
				dic[key] = pass;
			}
		}

		/// <summary>
		/// Builds a fresh attribute list from the stream and runs it through Initialize.
		/// UseDotNetConnectionPool and IsBuiltinDB are not touched, so they keep whatever this
		/// instance already held.
		/// </summary>
		public void Read(OZDataStream @in) {
			OZAttributeList lst = new OZAttributeList();
			OZDictionary.Read(lst, @in);
			Initialize(lst);
		}

		/// <summary>
		/// Serialises the fields under the same keys Initialize pops. User, driver and url have no
		/// named entry here; they travel through m_items, because Initialize leaves them in the
		/// dictionary. UseDotNetConnectionPool and IsBuiltinDB are not written.
		/// </summary>
		public void Write(OZDataStream @out) {
			OZAttributeList lst = new OZAttributeList();
			lst["alias"] = m_alias;
			lst["vendor"] = m_vendor;
			lst["key"] = m_key;
			lst["maxconns"] = m_maxConns.ToString();
			// The raw field is written, so an unset timeout travels as "0" and the reading side's
			// TimeOut applies the default again.
			lst["timeout"] = m_timeOut.ToString();
			lst["initconns"] = m_initConns.ToString();
			lst["initSqls"] = m_initSqls;
			lst["closeSqls"] = m_closeSqls;
			lst["sessionQuery"] = m_sessionQuery;
			lst["testQueryString"] = m_testQuery;
			lst["doConnectionCheck"] = m_doConnectionCheck.ToString();
			lst["encodecharset"] = m_encode;
			lst["decodecharset"] = m_decode;
			lst["fetchrow"] = m_fetchRow.ToString();			
			lst["assembly"] = m_assembly;
			lst["doConnectionCheckMinTime"] = m_doConnectionCheckMinTime.ToString();
			lst["doConnectionCheckMaxTime"] = m_doConnectionCheckMaxTime.ToString();
			lst["querytimeout"] = m_querytimeout.ToString();
			lst["ignoreQueryError"] = m_ignoreQueryError.ToString();
			// Items are copied after the named keys, so an item sharing a key with a named entry
			// replaces that entry in the output.
			if (m_items != null) {
				foreach (StringDictionaryEntry ent in m_items) {
					lst[ent.Key]	= ent.Value;
				}
			}
			OZDictionary.Write(lst, @out);
		}

		/// <summary>Pool을 초기화 한다. </summary>
		internal void Initialize(IStringDictionary dic) {
			// Only alias and vendor have a fallback: a missing entry keeps the current value. The
			// other popped keys take whatever Pop returns for an absent entry.
			m_alias = OZDictionary.Pop(dic, "alias", m_alias);
			m_vendor = OZDictionary.Pop(dic, "vendor", m_vendor);
			m_key = OZDictionary.Pop(dic, "key");
			m_maxConns = OZString.ParseInt(OZDictionary.Pop(dic, "maxconns"));
			m_timeOut = OZString.ParseInt(OZDictionary.Pop(dic, "timeout"));
			m_initConns = OZString.ParseInt(OZDictionary.Pop(dic, "initconns"));
			m_initSqls = OZDictionary.Pop(dic, "initSqls");
			m_closeSqls = OZDictionary.Pop(dic, "closeSqls");
			m_sessionQuery = OZDictionary.Pop(dic, "sessionQuery");
			m_testQuery = OZDictionary.Pop(dic, "testQueryString");
			m_doConnectionCheck = OZString.ParseBool(OZDictionary.Pop(dic, "doConnectionCheck"));
			m_assembly = OZDictionary.Pop(dic, "assembly");
			// User, driver and url are read with the indexer instead of Pop. They remain in the
			// dictionary, so they show up later in Items, Write and ToString.
			m_user = dic["user"];
			m_connectionClass = dic["driver"];
			m_url = dic["url"];
			// Items refers to the same dictionary object, not a copy. The pops after this line
			// also act on Items, which ends up holding only the keys Initialize does not consume,
			// plus user, driver, url and password.
			m_items = dic;
			m_encode = OZDictionary.Pop(dic, "encodecharset");
			m_decode = OZDictionary.Pop(dic, "decodecharset");
			// Numeric settings go through OZString.ParseInt, just like maxconns, timeout and
			// initconns above.
			m_fetchRow = OZString.ParseInt(OZDictionary.Pop(dic, "fetchrow"));
			m_doConnectionCheckMinTime = OZString.ParseInt(OZDictionary.Pop(dic, "doConnectionCheckMinTime"));
			m_doConnectionCheckMaxTime = OZString.ParseInt(OZDictionary.Pop(dic, "doConnectionCheckMaxTime"));
			m_querytimeout = OZString.ParseInt(OZDictionary.Pop(dic, "querytimeout"));
			m_ignoreQueryError = OZString.ParseBool(OZDictionary.Pop(dic, "ignoreQueryError"));
		}

        /// <summary>
        /// Produces one "key : value" line per field, followed by one line per extra item. It
        /// prints the raw m_timeOut, so an unset timeout shows 0 rather than the default.
        /// </summary>
        public override string ToString()
        {
                   System.IO.StringWriter wr = new System.IO.StringWriter();

				   wr.WriteLine("{0} : {1}", "alias", m_alias);
                   wr.WriteLine("{0} : {1}", "vendor", m_vendor);          
				   wr.WriteLine("{0} : {1}", "maxconns", m_maxConns);
				   wr.WriteLine("{0} : {1}", "timeout", m_timeOut);
				   wr.WriteLine("{0} : {1}", "initconns", m_initConns);
				   wr.WriteLine("{0} : {1}", "initSqls", m_initSqls);
				   wr.WriteLine("{0} : {1}", "closeSqls", m_closeSqls);
				   wr.WriteLine("{0} : {1}", "sessionQuery", m_sessionQuery);
				   wr.WriteLine("{0} : {1}", "testQueryString", m_testQuery);
				   wr.WriteLine("{0} : {1}", "doConnectionCheck", m_doConnectionCheck);
				   wr.WriteLine("{0} : {1}", "encodecharset", m_encode);
				   wr.WriteLine("{0} : {1}", "decodecharset", m_decode);
				   wr.WriteLine("{0} : {1}", "fetchrow", m_fetchRow);
				   wr.WriteLine("{0} : {1}", "doConnectionCheckMinTime", m_doConnectionCheckMinTime);
				   wr.WriteLine("{0} : {1}", "doConnectionCheckMaxTime", m_doConnectionCheckMaxTime);
				   wr.WriteLine("{0} : {1}", "querytimeout", m_querytimeout);
				   wr.WriteLine("{0} : {1}", "ignoreQueryError", m_ignoreQueryError);

				   if (m_items != null) {
					   foreach (StringDictionaryEntry ent in m_items) {
						   // The key match ignores case, so "Password" or "PASSWORD" is shown as
						   // "****" too. Every other item, including user and url, is printed as
						   // stored.
						   wr.WriteLine("{0} : {1}", ent.Key, string.Compare(ent.Key, "password", true) == 0 ? "****" : ent.Value);
					   }
				   }
				   return wr.ToString();
        }

		/// <summary>
		/// A shared instance holding the default field values. Its setters are public, so a change
		/// made through Null is seen by every place that uses it.
		/// </summary>
		internal static readonly ConnectionPoolInfo Null = new ConnectionPoolInfo();

		/// <summary>
		/// Returns null for a null collection rather than an empty array. Every element must be a
		/// ConnectionPoolInfo, or the copy into the typed array fails.
		/// </summary>
		internal static ConnectionPoolInfo[] ToArray(System.Collections.ICollection col)
		{
			if(col == null)
				return null;

			ConnectionPoolInfo[] retVal = new ConnectionPoolInfo[col.Count];
				// The array is sized from col.Count, so it holds exactly the collection's elements
				// in its enumeration order.
				col.CopyTo(retVal, 0);

				return retVal;
		}
	}
}

namespace oz.dm.meta {

/// <summary>
/// Collects the multi data sets that share one group name and keeps them sorted by their Index. The
/// first element after sorting acts as the host, and it also supplies the current data reader for
/// the whole group.
/// </summary>
public class OZMultiDataSetGroup {
    private string _name;
    private bool _isActivated = false;
    private System.Collections.ArrayList _dataSets;
    internal string Name {
        get { return _name; }
    }
    /// <summary>
    /// 읽어나갈 때마다 획득한다. 리셋이 필요없다.
    /// </summary>
    internal bool IsActivated {
        get { return _isActivated; }
        set { _isActivated = value; }
    }
    /// <summary>
    /// The list starts empty. HostDataSet and CurrentDataReader index position 0, so they throw
    /// until at least one data set has been added.
    /// </summary>
    internal OZMultiDataSetGroup(string groupName) {
        _name = groupName;
        _dataSets = new System.Collections.ArrayList();
    }
    internal void Add(OZMultiDataSet dataSet) {
        _dataSets.Add(dataSet);
        // The list is re-sorted after every Add, so insertion order does not matter: adding Index
        // 2 and then Index 0 leaves [0, 2]. ArrayList.Sort is not stable, so two entries with
        // equal Index may swap places.
        _dataSets.Sort(new OZMultiDataSetComparer());
    }
    internal OZDataSet HostDataSet {
        // Uses "as", so this returns null instead of throwing when the first entry is not an
        // OZDataSet.
        get { return (_dataSets[0] as OZDataSet); }
    }
    internal System.Data.IDataReader CurrentDataReader {
        get {
            // A direct cast is used here, so a first entry that is not an OZMultiDataSet throws
            // InvalidCastException.
            OZMultiDataSet multiDataSet = (OZMultiDataSet)_dataSets[0];
            return multiDataSet.CurrentDataReader;
        }
    }
    /// <summary>
    /// Compares a zero-based position with the count: with three data sets, index 2 is last and
    /// index 1 is not.
    /// </summary>
    internal bool IsLastDataSet(int index) { return (index+1 == _dataSets.Count); }
    /// <summary>
    /// Hands out the live list itself. Anything added through it skips the sort that Add performs,
    /// which would break the index order that HostDataSet relies on.
    /// </summary>
    internal System.Collections.IList DataSets { get { return _dataSets; } }
    
    class OZMultiDataSetComparer : System.Collections.IComparer {
        /// <summary>
        /// Orders ascending by Index. If either argument is not an OZMultiDataSet, it reports the
        /// two as equal, so such entries are not moved relative to each other.
        /// </summary>
        public int Compare(object x, object y) {
            OZMultiDataSet xa = x as OZMultiDataSet;
            OZMultiDataSet yb = y as OZMultiDataSet;
            if (xa == null || yb == null) { return 0; }
            return xa.Index.CompareTo(yb.Index);
        }
    }
}

}
namespace oz.dm.constant {

    /// <summary>
    /// String constants used as keys and markers in data module settings. Every member is const, so
    /// the class carries no state.
    /// </summary>
    internal sealed class OZDataModuleConstant {
        public const string KEY_001 = "xdlQ";
        public const string KEY_002 = "xelQ";
        public const string KEY_003 = "xflQ";
        public const string KEY_004 = "xglQ";
        public const string KEY_005 = "xhlQ";
        public const string KEY_006 = "xilQ";
        public const string KEY_007 = "xjlQ";
        public const string KEY_008 = "xklQ";
        public const string KEY_009 = "xllQ";
        public const string KEY_010 = "xmlQ";
        public const string HAS_FIELD_TYPE = "HASFIELDTYPE";
        /// <summary>
        /// Both spellings are defined, as two distinct keys with different string values.
        /// </summary>
        public const string FIELD_DELIMETER = "FIELDDELIMETER";
        public const string FIELD_DELIMITER = "FIELDDELIMITER";
        public const string KEY_011 = "xqlQ";
        public const string KEY_012 = "xrlQ";
        public const string KEY_013 = "xslQ";
        public const string ERROR_RETRY_COUNT = "ERRORRETRYCOUNT";
        public const string HAS_DOUBLE_QUOTES = "HASDOUBLEQUOTES";
        public const string DSN = "dsn";
        /// <summary>
        /// SERVER_ADDRESS, PORT_NO and DB_NAME hold the same strings that ConnectionPoolInfo passes
        /// to replaceEncryptedProperty.
        /// </summary>
        public const string SERVER_ADDRESS = "serverAddress";
        public const string PORT_NO = "portNo";
        public const string KEY_014 = "xylQ";
        public const string KEY_015 = "xbcQ";
        public const string KEY_016 = "xzlQ";
        public const string KEY_017 = "xAlQ";
        public const string KEY_018 = "xBlQ";
        public const string KEY_019 = "xClQ";
        public const string KEY_020 = "xDlQ";
        public const string KEY_021 = "xElQ";
        public const string SID = "sid";
        public const string KEY_022 = "xGlQ";
        public const string DB_NAME = "dbName";
        public const string KEY_023 = "xIlQ";
        /// <summary>
        /// DRIVER and URL match the keys Initialize reads with the indexer, which leaves those
        /// entries in Items.
        /// </summary>
        public const string DRIVER = "driver";
        public const string URL = "url";
        public const string KEY_024 = "xLlQ";
        public const string KEY_025 = "xMlQ";
        public const string KEY_026 = "xNlQ";
        public const string KEY_027 = "xOlQ";
        public const string KEY_028 = "xPlQ";
        public const string KEY_029 = "xQlQ";
        public const string KEY_030 = "xRlQ";
        public const string KEY_031 = "xSlQ";
        public const string KEY_032 = "xTlQ";
        public const string KEY_033 = "xUlQ";
        public const string MASTER_SET = "MASTERSET";
        public const string MAX_ROW = "MAXROW";
        public const string SDM_TYPE = "SDMTYPE";
        public const string KEY_034 = "xYlQ";
        public const string KEY_035 = "xZlQ";
        public const string LOADS_FIELD_INFO_DYNAMICALLY = "LOADSFIELDINFODYNAMICALLY";
        public const string KEY_036 = "x2lQ";
        public const string INSERT_ROW_QUERY = "INSERT_ROW_QUERY";
        public const string DELETE_ROW_QUERY = "DELETE_ROW_QUERY";
        public const string UPDATE_ROW_QUERY = "UPDATE_ROW_QUERY";
        public const string KEY_037 = "x6lQ";
        public const string KEY_038 = "x7lQ";
        public const string KEY_039 = "x8lQ";
        public const string KEY_040 = "x9lQ";
        public const string KEY_041 = "xamQ";
        public const string KEY_042 = "xbmQ";
        public const string CONCURRENT_FETCH_SIZE = "CONCURRENTFETCHSIZE";
        public const string CONCURRENT_FIRST_ROW = "CONCURRENTFIRSTROW";
        public const string KEY_043 = "xemQ";
        public const string KEY_044 = "xfmQ";
        public const string DATASET_NODE_NAME = "DATASETNODENAME";
        public const string RECORD_NODE_NAME = "RECORDNODENAME";
        public const string KEY_045 = "ximQ";
        public const string KEY_046 = "xjmQ";
        public const string KEY_047 = "xkmQ";
        public const string NS = "NS";
        public const string KEY_048 = "xmmQ";
        public const string KEY_049 = "xnmQ";
        public const string KEY_050 = "xomQ";
        public const string KEY_051 = "xpmQ";
        public const string KEY_052 = "xqmQ";
        public const string KEY_053 = "xrmQ";
        public const string KEY_054 = "xsmQ";
        public const string KEY_055 = "xtmQ";
        public const string KEY_056 = "xumQ";
        public const string KEY_057 = "xvmQ";
        public const string KEY_058 = "xwmQ";
        public const string KEY_059 = "xxmQ";
        public const string KEY_060 = "xymQ";
        public const string KEY_061 = "xzmQ";
        public const string KEY_062 = "xAmQ";
        public const string KEY_063 = "xBmQ";
        public const string KEY_064 = "xCmQ";
        public const string FLIST = "FLIST";
        public const string KEY_065 = "xEmQ";
        public const string KEY_066 = "xFmQ";
        public const string FTYPE_NAME = "FTYPENAME";
        public const string KEY_067 = "xHmQ";
        public const string KEY_068 = "xImQ";
        public const string KEY_069 = "xJmQ";
        public const string KEY_070 = "xKmQ";
        public const string KEY_071 = "xLmQ";
        public const string KEY_072 = "xMmQ";
        internal const string CIPHER_KEY = "CHANGEME";
        public const string KEY_073 = "xOmQ";
        public const string KEY_074 = "xPmQ";
        public const string DATA_SOURCE_NAME = "DATASOURCENAME";
        public const string DB_SERVER_IP = "DBSERVERIP";
        public const string DB_SERVER_PORT = "DBSERVERPORT";
        public const string SERVER_NAME = "SERVERNAME";
        public const string DBNAME = "DBNAME";
        public const string JDBC_NAME = "JDBCNAME";
        public const string JDBC_URL = "JDBCURL";
        public const string KEY_075 = "xXmQ";
        public const string KEY_076 = "xYmQ";
        public const string KEY_077 = "xZmQ";
        public const string KEY_078 = "x1mQ";
        public const string KEY_079 = "x2mQ";
        public const string KEY_080 = "x3mQ";
        public const string KEY_081 = "x4mQ";
        public const string DAC_DELEGATE_LIB = "DAC_DELEGATE_LIB";
        public const string KEY_082 = "x6mQ";
        public const string MULTI_SET_NAME = "MULTISETNAME";
        public const string MULTI_INDEX = "MULTIINDEX";
        public const string LINE_DELIMITER = "LINEDELIMITER";
        public const string KEY_083 = "xanQ";
        public const string KEY_084 = "xbnQ";
        public const string KEY_085 = "xcnQ";
        public const string KEY_086 = "xdnQ";
        public const string IS_NOT = "ISNOT";
        public const string KEY_087 = "xfnQ";
        public const string KEY_088 = "xgnQ";
        public const string KEY_089 = "xhnQ";
        public const string FLUSH_ON_START = "FLUSHONSTART";
        public const string FLUSH_ON_END = "FLUSHONEND";
        public const string KEY_090 = "xknQ";
        public const string KEY_091 = "xlnQ";
        public const string KEY_092 = "xmnQ";
        /// <summary>
        /// A multi-character marker, so splitting on it needs a string separator rather than a
        /// single char.
        /// </summary>
        public const string VALUE_SEPARATOR = "^|OZ|^";
        public const string DAC_SETENABLE = "DAC_SETENABLE";
        public const string KEY_093 = "xpnQ";
        public const string KEY_094 = "xqnQ";
        public const string KEY_095 = "xrnQ";
        public const string KEY_096 = "xsnQ";
        public const string KEY_097 = "xtnQ";
        public const string KEY_098 = "xunQ";
        public const string KEY_099 = "xvnQ";
        public const string KEY_100 = "xwnQ";
        public const string ALLOW_DATA_SERVICE = "ALLOWDATASERVICE";
        public const string KEY_101 = "xynQ";
        public const string KEY_102 = "xznQ";

        /// <summary>
        /// The constructor is public, but an instance carries nothing, since every member is a
        /// constant.
        /// </summary>
        public OZDataModuleConstant() {}

    }
}
