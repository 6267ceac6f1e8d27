/*
 * Wraps a relational database as a data store: it takes its settings from an attribute list, gets
 * connections through the module's connection manager, and hands connection, command and
 * transaction to data sets. The attribute setter must run first, since it fills the vendor info
 * and key items that connecting depends on. Init then opens either one connection or a queue of
 * shared connections and runs pre-queries. InitDataAction creates the command and transaction, and
 * Commit or Rollback end that transaction. Dispose runs post-queries on each connection and
 * returns it to the manager.
 */
using System;
using System.Collections;
using System.Data;

using oz.framework.cp;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js;
using oz.script.js.builtin.db;
using oz.uds;
using oz.util;
using OZModuleContext = zWjZ;
using OZDBQuery = oz.dm.meta.OZPreQuery;
using OZStringDictionary = oz.util.HashStringDictionary;
using BareServerConnectionManager = oz.server.PreviewConnectionManager;

namespace oz.dm.meta
{
    public sealed class OZRDBStore : OZDataStore
    {
        /// <summary>
        /// Pool alias name. Read through Alias, which applies ReplaceParameters on each read.
        /// </summary>
        private string m_alias;
        private bool   m_useAlias;
        private string m_aliasFileName;
        private string m_userName;
        private string m_password;
        private string m_encodeCharSet;
        private string m_decodeCharSet;
        /// <summary>
        /// Can be overridden in Init by a positive fetch-row value from the pool info.
        /// </summary>
        private int    m_fetchRow;
        private bool   m_autoCommit;
        /// <summary>
        /// Set by getConnection to the formatted vendor key or to the resolved alias. Init and
        /// freeConnection reuse it, so it must be set before either of them looks up or frees a
        /// connection.
        /// </summary>
        private string m_key;

        /// <summary>
        /// In shared-pool mode this is the last connection created, and that connection is also in
        /// the queue.
        /// </summary>
        private OZConnection m_connection;
        private IDbCommand m_command;
        private IDbTransaction m_transaction;
        /// <summary>
        /// Holds one session ID, or in shared-pool mode the joined list of every pooled
        /// connection's ID.
        /// </summary>
        private string m_sessionIDs;
        /// <summary>
        /// Stays null unless Init chose shared mode, and GetConnection, ReleaseConnection and
        /// Dispose all branch on that null.
        /// </summary>
        private Queue m_sharedConnectionPool;

        private VendorInfo m_vendorInfo;

        private ArrayList m_preQueries  = new ArrayList();
        private ArrayList m_postQueries = new ArrayList();
        private bool      m_useParam;
        private int       m_queryTimeout;
        private bool      m_ignoreQueryError;

        //for only script
        private IStringDictionary m_items;

        private string m_vendorName;

        public override string DBSessionID
        {
            get { return m_sessionIDs; }
        }

        /// <summary>
        /// A USERNAME item that is not empty wins. Otherwise the connection's user name is used,
        /// which needs m_connection to be set.
        /// </summary>
        public string UserName
        {
            get {
                string userName = m_items["USERNAME"];
                if (!OZString.IsNullOrEmpty(userName))
                    return userName;
                else
                    return m_connection.UserName;
            }
        }

        public OZRDBStore()
        {
        }

        public OZRDBStore(string vendorName)
            : this()
        {
            m_vendorName = vendorName;
        }

        [JScriptProperty("Alias")]
        public bool UseAlias
        {
            get {return m_useAlias;}
            set {m_useAlias = value;}
        }

        [JScriptProperty("ConnectionPoolAlias")]
        public string Alias
        {
            // Parameters are replaced on every read, so the stored value can keep unresolved
            // placeholders.
            get {return ReplaceParameters(m_alias);}
            set {m_alias = value;}
        }

        [JScriptProperty("VendorName")]
        public string Vendor
        {
            get {return m_vendorName;}
            set {m_vendorName = value;}
        }
        
        [JScriptProperty("EncodeCharSet")]
        public string EncodeSet
        {
            get {return m_encodeCharSet;}
            set {m_encodeCharSet = value;}
        }

        [JScriptProperty("DecodeCharSet")]
        public string DecodeSet
        {
            get {return m_decodeCharSet;}
            set {m_decodeCharSet = value;}
        }

        [JScriptProperty("AutoCommit")]
        public bool AutoCommit
        {
            get {return m_autoCommit;}
            set {m_autoCommit = value;}
        }

        public int FetchRow
        {
            get {return m_fetchRow;}
            set {m_fetchRow = value;}
        }

        public int QueryTimeout
        {
            get {return m_queryTimeout;}
            set {m_queryTimeout = value;}
        }

        public bool IgnoreQueryError
        {
            get {return m_ignoreQueryError;}
            set {m_ignoreQueryError = value;}
        }

        internal string Key
        {
            get {return m_key;}
        }
        
        public IDbConnection Connection
        {
            get {
                // Throws a bind exception both before Init and after Dispose, because m_connection
                // is null then.
                if (m_connection == null || m_connection.Connection == null)
                    throw SecureLevelFactory.GetOZBindException("There's no connection");
                return m_connection.Connection;
            }
        }

        [JScriptProperty("UseParam")]
        public bool UseParam
        {
            get {return m_useParam;}
            set {m_useParam = value;}
        }

        [JScriptMethod("GetConnection")]
        public OZJSConnection GetOZJSConnection()
        {
            // The wrapper is built from the store's main connection, not from one taken out of the
            // shared queue.
            return new OZJSConnection(m_connection, this.QueryTimeout);
        }

        [JScriptMethod("GetConnectionKey")]
        public string GetKey()
        {
            // Vendor info turns the current items into a key string, and parameters in the result
            // are then replaced. Changing an item through SetItemValue changes the key for
            // connections opened afterwards.
            return ReplaceParameters(m_vendorInfo.FormatKey(m_items));
        }

        public int ItemCount
        {
            [JScriptMethod("GetConnectionKeyItemCount")]
            get {
                return m_items.Count;
            }
        }

        public string[] ItemKeys
        {
            [JScriptMethod("GetConnectionKeyItemNames")]
            get {
                return OZCollection.ToStringArray(m_items.Keys);
            }
        }

        [JScriptMethod("GetConnectionKeyItemValue")]
        public string GetItemValue(string key)
        {
            return m_items[key];
        }

        [JScriptMethod("SetConnectionKeyItem")]
        public void SetItemValue(string key, string value)
        {
            // Adds the key if it is missing and overwrites it if present. The change takes effect
            // on the next getConnection call.
            m_items[key] = value;
        }

        public string ConvertToClientEncoding(string src)
        {
            string asciiStr;
            try {
                // Converts from the DBMS charset (encode) to the client charset (decode).
                // ConvertToDBMSEncoding passes the same two in the opposite order.
                return OZString.Encode(src, m_encodeCharSet, m_decodeCharSet);
            }
            catch (NotSupportedException e) {
                asciiStr = "Encode/Decode Error";
                log.Error(asciiStr, e);
                // An unsupported charset does not throw: the caller receives this fixed text in
                // place of the converted string.
                return asciiStr;
            }
        }

        public string ConvertToDBMSEncoding(string src)
        {
            string asciiStr;

            try {
                return OZString.Encode(src, m_decodeCharSet, m_encodeCharSet);
            }
            catch (NotSupportedException e) {
                asciiStr = "Encode/Decode Error";
                log.Error(asciiStr, e);
                return asciiStr;
            }
        }

        internal void AddPreQuery(OZDBQuery query)
        {
            m_preQueries.Add(query);
        }

        internal void AddPostQuery(OZDBQuery query)
        {
            m_postQueries.Add(query);
        }

        internal IStringDictionary Items
        {
            get
            {
                return m_items;
            }
        }

        protected override void prepareDelegateInitialization()
        {
            // Delegates get a UDS wrapper around the store's connection. A delegate that
            // implements IRDBDelegate gets it through a property; any other delegate gets it
            // through an invoke marked with ConnectionAttribute.
            IDbConnection conn = new OZUDSConnection(m_connection);
            if (Delegate.Implementation is oz.udd.IRDBDelegate)
            {
                ((oz.udd.IRDBDelegate)Delegate.Implementation).Connection = conn;
            }
            else
            {
                Delegate.Invoke(typeof(oz.udd.ConnectionAttribute), conn);
            }
        }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                // These renames run before m_items is filled below, so a vendor item name is
                // looked up under the key as it stands after the rename.
                value.ReplaceIfExists("DBSERVERPORT", "portNo");
                value.ReplaceIfExists("DBSERVERIP", "serverAddress");
                value.ReplaceIfExists("DBNAME", "dbName");
                value.ReplaceIfExists("SERVERNAME", "sid");
                value.ReplaceIfExists("DATASOURCENAME", "dsn");
                value.ReplaceIfExists("JDBCNAME", "driver");
                value.ReplaceIfExists("JDBCURL", "url");

                m_userName         = value["USERNAME"];
                m_password         = value["PASSWORD"];
                // A vendor name given to the constructor takes precedence over the VENDOR
                // attribute.
                if (OZString.IsNullOrEmpty(m_vendorName))
                    m_vendorName = value["VENDOR"];
                // Vendor info is fetched here, because the m_items loop below iterates its item
                // list.
                m_vendorInfo = OZModuleContext.VendorManager.GetVendorInfo(Vendor, true);
                m_encodeCharSet    = value["ENCODECHARSET"];
                m_decodeCharSet    = value["DECODECHARSET"];
                m_alias            = value["POOLALIAS"];
                m_aliasFileName    = value["ALIASFILENAME"];
                m_useAlias         = OZString.ParseBool(value["USEALIAS"]);
                m_autoCommit       = OZString.ParseBool(value["AUTOCOMMIT"]);

                m_items = new OZStringDictionary();
                foreach (string key in m_vendorInfo.Items)
                {
                    m_items[key] = value[key];
                }
                // The lower-case user and password items are added only when the attributes
                // contain those keys.
                if (value.ContainsKey("USERNAME"))
                    m_items["user"] = value["USERNAME"];
                if (value.ContainsKey("PASSWORD"))
                    m_items["password"] = value["PASSWORD"];

                m_useParam         = OZString.ParseBool(value["USEPARAM"]);
            }
        }

        public override void Init()
        {
            // One connection is used when the module requires a single connection or when the
            // vendor allows multiple active result sets. Otherwise there is one pooled connection
            // per level of relation depth.
            if (DataModule.RequiresSingleConnection || m_vendorInfo.AllowMultipleActiveResultSets)
            {
                m_connection   = getConnection();
                m_sessionIDs   = m_connection.SessionID;
            }
            else
            {
                ArrayList idList = new ArrayList();
                m_sharedConnectionPool = new Queue();
                // Example: if the store's data sets reach depths 1 and 3, this loop opens three
                // connections and queues all of them.
                for (int i = getMaxRelationDepth(); i > 0; i--){
                    m_connection = getConnection();
                    idList.Add(m_connection.SessionID);
                    m_sharedConnectionPool.Enqueue(m_connection);
                }
                m_sessionIDs = OZString.ToString(idList);
                if (log.IsDebugEnabled)
                    log.Debug(Name, "Created shared connection pool. total count is " + m_sharedConnectionPool.Count);
            }

            ConnectionPoolInfo cpInfo = null;
            // Pool settings are always read. Pool charsets are considered only when the store's
            // charsets are unset or equal.
            if (!m_useAlias)
            {
                cpInfo = m_module.ConnectionManager.GetConnectionPoolInfo(
                    ReplaceParameters(m_key), m_useAlias);
            }
            else
            {
                cpInfo = m_module.ConnectionManager.GetConnectionPoolInfo(
                    ReplaceParameters(m_alias), m_useAlias);
            }
            // Example: store encode null, pool encode X, decode Y: the store takes X and Y. Store
            // encode A and decode A: it also takes the pool's values. Store encode A and decode B:
            // the store keeps its own.
            if (cpInfo != null && (m_encodeCharSet == null || m_encodeCharSet.Equals(m_decodeCharSet)))
            {
                string cpEncode = cpInfo.Encode;
                string cpDecode = cpInfo.Decode;
                // Both charsets are replaced only when the pool gives an encode value, so a pool
                // with only a decode value changes nothing.
                if (cpEncode!=null)
                {
                    m_encodeCharSet = cpEncode;
                    m_decodeCharSet = cpDecode;
                }
            }

            if (cpInfo != null)
            {
                string key = cpInfo.Alias;
                Hashtable conns = DataModule.DBConns;
                // Counts the stores that use each pool alias in this module. Example: the first
                // store on an alias records 1, and the next store on the same alias records 2.
                if (conns == null)
                {
                    conns = new Hashtable();
                    conns.Add(key, 1);
                }
                else
                {
                    int count = 0;
                    if (conns.ContainsKey(key))
                    {
                        count = (int)conns[key];
                    }
                    conns[key] = count + 1;
                }
                DataModule.DBConns = conns;

                //Connection    fetch row, query timeout  override
                if (cpInfo.FetchRow > 0)
                    this.FetchRow = cpInfo.FetchRow;
                if (cpInfo.QueryTimeout > 0)
                    this.QueryTimeout = cpInfo.QueryTimeout;
                if (cpInfo.IgnoreQueryError)
                    this.IgnoreQueryError = true;
            }

            foreach (OZDBQuery query in m_preQueries)
            {
                // Pre-queries run on m_connection only. In shared-pool mode that is the last
                // connection created.
                query.Execute(m_connection.Connection);
            }
        }

        internal override void InitDataAction()
        {
            // Must run after Init, since it uses m_connection. The command gets the store's query
            // timeout, which Init may have changed.
            m_command = OZData.CreateCommand(m_connection.Connection, this.QueryTimeout);
            if (!m_autoCommit)
            {
                // When auto-commit is off, the command is tied to a new transaction on the main
                // connection, which Commit or Rollback later ends.
                m_transaction = m_connection.Connection.BeginTransaction();
                m_command.Transaction = m_transaction;
                m_command.Connection = m_connection.Connection;
            }
        }

        int getMaxRelationDepth()
        {
            OZDataSetCollection modelDataSets = DataModule.DataSets;
            // Starts at 1, so shared mode always opens at least one connection, even when no data
            // set has this store as parent.
            int maxRelationDepth = 1;
            for (int i = modelDataSets.Count - 1; i >= 0; i--)
            {
                // Only data sets whose parent is this store count toward the depth.
                if (modelDataSets[i].Parent == this)
                {
                    maxRelationDepth = Math.Max(maxRelationDepth, DataModule.GetDepth(modelDataSets[i]));
                }
            }
            return maxRelationDepth;
        }

        public OZConnection GetConnection()
        {
            if (m_sharedConnectionPool == null)
            {
                // In single mode every caller gets the same connection.
                return m_connection;
            }
            else
            {
                if (log.IsDebugEnabled)
                    log.Debug(Name, "Getting shared connection");
                // Queue.Dequeue throws InvalidOperationException when every pooled connection is
                // already out. Callers hand connections back through ReleaseConnection.
                OZConnection conn = (OZConnection)m_sharedConnectionPool.Dequeue();
                if (conn == null) log.Debug("Connection is " + conn);
                return conn;
            }
        }

        private OZConnection getConnection()
        {
            OZConnection connection = null;

            //for bare server
            if (OZSystem.IsBareServer)
            {
                string pwd = m_items["password"];
                if (pwd == null)
                    pwd = string.Empty;
                if (!m_useParam && pwd.IndexOf("encripted_") >= 0)
                {
                    pwd = Auth.Decode(m_password.Substring(m_password.IndexOf("encripted_") + 10));
                }
                pwd = ReplaceParameters(pwd);
                m_items["password"] = pwd;
                // In bare-server mode the module's connection manager is replaced with one built
                // from this store's items, after the password item has been resolved.
                m_module.ConnectionManager = new BareServerConnectionManager(this.GetConnectionInfo());
            }

            try
            {
                if (!m_useAlias)
                {
                    // With UseParam off, a password containing the "encripted_" marker is replaced
                    // by Auth.Decode of the text after that marker, which is 10 characters long.
                    if (!m_useParam && m_password.IndexOf("encripted_") >= 0)
                    {
                        m_password = Auth.Decode(m_password.Substring(m_password.IndexOf("encripted_") + 10));
                    }
                    m_key = GetKey();
                    // Both the key and the password have parameters replaced before the manager is
                    // asked for a connection.
                    connection = m_module.ConnectionManager.GetConnection(ReplaceParameters(m_key), ReplaceParameters(m_password));
                }
                else if (!OZString.IsNullOrEmpty(m_alias))
                {
                    m_key = ReplaceParameters(m_alias);
                    if (m_aliasFileName != null)
                    {
                        // If an alias file is given, its path is made absolute after parameter
                        // replacement. Otherwise only the alias name is passed.
                        connection = m_module.ConnectionManager.GetConnectionByAlias(m_key, OZString.GetAbsolutePathConvert(ReplaceParameters(m_aliasFileName)));
                    }
                    else
                    {
                        connection = m_module.ConnectionManager.GetConnectionByAlias(m_key);
                    }
                }
                else
                {
                    // Reached when UseAlias is true but the alias is null or empty.
                    throw SecureLevelFactory.GetOZBindException("There is no such an alias name [" + m_alias + "]");
                }
            }
            catch (OZCPException) { throw; }
            catch (System.IO.IOException e)
            {
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_RDB_CONNECTION_BY_ALIAS, Name, e.Message);
            }
            catch (DataException e) {
                string asciiStr = "Failed to get a database connection. ";
                log.Error(asciiStr, e);
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_RDB_CONNECTION_NOR, 
                    Name, asciiStr + e.Message, e);
            }
            catch (Exception e) {
                string asciiStr = "Failed to get a database connection. ";
                log.Error(asciiStr, e);
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_RDB_CONNECTION_ETC, 
                    Name, e.Message, e);
            }

            // A manager that returns null without throwing is reported as a missing pool entry
            // under the current key.
            if (connection == null) {
                string asciiStr = "Cannot find the connection '"+m_key+"' in the connection pool";
                log.Error(asciiStr);
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_RDB_CONNECTION_BY_ALIAS, Name, asciiStr);
            }

            // Pre-queries and post-queries are initialized each time a connection is obtained, so
            // in shared mode they are initialized once per pooled connection.
            foreach (OZDBQuery query in m_preQueries)
            {
                query.Init();
            }

            foreach (OZDBQuery query in m_postQueries)
            {
                query.Init();
            }

            return connection;
        }


        public override void Dispose()
        {
            // Returns early if Init never created a connection.
            if (m_connection == null && m_sharedConnectionPool == null) return;
            OZData.Finalize(ref m_command);
            if (m_sharedConnectionPool == null)
            {
                freeConnection(m_connection);
            }
            else
            {
                if (log.IsDebugEnabled)
                    log.Debug(Name, "Releasing shared connection pool");
                // Only the connections currently in the queue are freed here.
                foreach (OZConnection connection in m_sharedConnectionPool)
                {
                    freeConnection(connection);
                }
            }
            // The transaction reference is dropped without being committed or rolled back here.
            m_transaction = null;
            m_connection = null;
        }

        public void ReleaseConnection(OZConnection connection)
        {
            // In single mode this does nothing. In shared mode the connection goes back into the
            // queue for the next GetConnection call.
            if (m_sharedConnectionPool == null) return;
            if (log.IsDebugEnabled)
                log.Debug("Releasing shared connection");
            m_sharedConnectionPool.Enqueue(connection);
        }

        private void freeConnection(OZConnection connection)
        {
            if (connection != null) {
                try {
                    // A failing post-query is logged but does not stop the connection from being
                    // freed below.
                    foreach (OZDBQuery query in m_postQueries)
                    {
                        query.Execute(connection.Connection);
                    }
                } catch (Exception) {
                    log.Error("Failed to execute post query");
                }
                try {
                    // The free call is chosen by m_useAlias, matching how the connection was obtained.
                    if (m_useAlias) {
                        // Any error from freeing is ignored, so Dispose continues with the
                        // remaining pooled connections.
                        m_module.ConnectionManager.FreeConnectionByAlias(m_key, connection);
                    } else {
                        m_module.ConnectionManager.FreeConnection(m_key, connection);
                    }
                } catch (Exception) {
                }
            }
        }

        public override IDbConnection DACConnection
        {
            get {
                return Connection;
            }
        }

        public override IDbTransaction DACTransaction
        {
            get {
                return m_transaction;
            }
        }

        internal override IDbCommand DACCommand
        {
            get {
                return m_command;
            }
        }

        public override string Commit()
        {
            try {
                // With no active transaction this returns an empty string and does nothing else.
                // The reference is cleared in either case, even when the commit throws.
                if (m_transaction != null) m_transaction.Commit();
                return string.Empty;
            }
            catch (Exception e) {
                throw SecureLevelFactory.GetOZBindException(e.Message);
            }
            finally {
                m_transaction = null;
            }
        }

        public override void Rollback()
        {
            try {
                if (m_transaction != null)
                {
                    if (log.IsDebugEnabled)
                        log.Debug(Name, "Rolling back transaction");
                    m_transaction.Rollback();
                }
            }
            catch (Exception e) {
                throw SecureLevelFactory.GetOZBindException(e.Message);
            }
            finally
            {
                // The reference is cleared even when the rollback throws, so a second call does
                // nothing.
                m_transaction = null;
            }
        }

        internal VendorInfo VendorInfo
        {
            get {
                return m_vendorInfo;
            }
        }
        
        internal ConnectionPoolInfo GetConnectionInfo()
        {
            // Builds pool info from the current items and vendor name. The bare-server manager is
            // created from this in getConnection.
            ConnectionPoolInfo cpInfo = new ConnectionPoolInfo();
            cpInfo.Vendor = this.Vendor;
            cpInfo.Initialize(m_items);
            return cpInfo;
        }

        internal override OZClassID ClassID
        {
            get { return OZClassID.RDBStore; }
        }
    }
}
