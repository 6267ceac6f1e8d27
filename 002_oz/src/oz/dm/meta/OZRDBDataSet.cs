/*
 * Runs a data set's query against a relational store and hands back the results as a data reader.
 * It also runs insert, update and delete actions, either through prebuilt parameterized commands
 * or as raw statements. GetDataReader calls setupQuery, which takes a connection from the store,
 * builds a command with the timeout and any open transaction, and fills in either a prepared query
 * with values or the executable query text. The reader is then opened, and ReleaseDataReader later
 * returns the connection to the store. When usage logging is active, startQuery and endQuery
 * record the query text, type, error state, bound values and elapsed time, which the properties at
 * the end expose.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;

using oz.util;

using oz.dm;
using oz.framework;
using oz.framework.log;
using oz.framework.db;
using oz.framework.dac;
using oz.framework.errorcode;

using oz.framework.policy;
using oz.framework.license;

using oz.script.js;

using oz.uds.dr;
using oz.udl;
using System.Web;
using oz.dm.binding;
using zngZ = UDLConfig;
using zLcZ = oz.dm.meta.OZClassID;


namespace oz.dm.meta
{
    /// <summary>
    ///   <para>Defines an <see cref="OZDataSet"/> that will process a specified query to its target database server.</para>
    ///   <para>The <see cref="OZDataSet"/> has meaning (relation) between <see cref="OZDataField"/> and 
    /// a particular column in the database server's table, and also has a <see cref="OZDataStore"/> mapping object
    /// to specify which database system.</para>
    /// </summary>
    public class OZRDBDataSet : OZDataReaderDataSet, IRDBLogTarget, IDMLogTarget, IUserDefinedLogTarget 
    {
        #region Fields
        /// <summary>
        /// The data store cast to a relational store in EndLoading; null before that, which is why
        /// the attribute setter checks it.
        /// </summary>
        protected OZRDBStore m_dbStore;
        private bool m_isPrepared;
        /// <summary>
        /// Taken in setupQuery and held while the reader is read; handed back and cleared in
        /// ReleaseDataReader.
        /// </summary>
        private OZConnection m_sharedConnection;
        /// <summary>
        /// Last command built by setupQuery; every built command is also pushed on cmdList so
        /// Dispose can finalize them all.
        /// </summary>
        private IDbCommand m_cmd;
        /// <summary>
        /// Fetch size from JDBCFETCHROW; only positive values are copied to the store, so zero or
        /// less keeps the store's own setting.
        /// </summary>
        private int fetchRow;
        /// <summary>
        /// Zero means the store's timeout applies; see QueryTimeout.
        /// </summary>
        private int queryTimeout;
        private bool ignorequeryerror;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets whether the query is run as a prepared statement.
        /// </summary>
        [JScriptPropertyAttribute("UseCompiledSQL")]
        public bool UsePrepared
        {
            get { return m_isPrepared; }
            set { m_isPrepared = value; }
        }

        /// <summary>
        ///   <para> Gets an integer value indicating how many records is to be fetched at a time.</para>
        /// </summary>
        [JScriptPropertyAttribute("JDBCFetchRow")]
        public int JDBCFetchRow { 
            get { return m_dbStore.FetchRow; } 
            set { m_dbStore.FetchRow = value; }
        }

        /// <summary>
        /// Gets an integer value indicating how many seconds the wait time of the executuion after sending query to DBMS.
        /// </summary>
        [JScriptPropertyAttribute("QueryTimeout")]
        public int QueryTimeout { 
            get {
                // A data-set value of 0 defers to the store. For example, 0 here with a store
                // timeout of 30 gives 30, while 15 here gives 15 whatever the store says.
                if (queryTimeout == 0)
                    return m_dbStore.QueryTimeout;
                else
                    return queryTimeout;
            }
            set { queryTimeout = value; }
        }

        /// <summary>
        /// if error occurred during query, ZBind will ignore the error and return an empty result.
        /// </summary>
        [JScriptPropertyAttribute("IgnoreQueryError")]
        public bool IgnoreQueryError
        {
            get
            {
                // The data-set flag can only switch ignoring on. When it is false the store's
                // setting decides, so true at either level makes query errors be ignored.
                if (!ignorequeryerror)
                {
                    return m_dbStore.IgnoreQueryError;
                }
                else
                {
                    return ignorequeryerror;
                }
            }
            set { ignorequeryerror = value; }
        }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                // attributes
                m_isPrepared = OZString.ParseBool(value["PREPARED"]);
                fetchRow = OZString.ParseInt(value["JDBCFETCHROW"]);
                // The store may not be known yet; fetchRow is kept and applied again in EndLoading
                // and setupQuery.
                if (m_dbStore != null && fetchRow > 0) m_dbStore.FetchRow = fetchRow;
                queryTimeout = OZString.ParseInt(value["QUERYTIMEOUT"], 0);
                ignorequeryerror = OZString.ParseBool(value["IGNOREQUERYERROR"], false);
            }
        }

        /// <summary>
        /// On a bare server, a distributed request also writes the current query text into
        /// QUERYSTRING before the list is returned. Otherwise the list is returned unchanged.
        /// </summary>
        internal OZAttributeList getAttribute(bool distribute)
        {
            if (OZSystem.IsBareServer)
            {
                if (distribute)
                {
                    Attribute["QUERYSTRING"] = m_query;
                }
            }
            return Attribute;
        }

        internal override void EndLoading()
        {
            base.EndLoading();
            m_dbStore = m_dataStore as OZRDBStore;
            // Applies the fetch size now that the store is known, since the attribute setter may
            // have run while it was unset.
            if (fetchRow > 0) m_dbStore.FetchRow = fetchRow;
        }
        #endregion

        #region Internal Use Methods

        /// <summary>
        /// Prepares m_cmd for one execution and returns the query text before encoding conversion,
        /// so logs and usage tracking see the readable form while the command runs the converted
        /// text. The connection taken here stays in use until ReleaseDataReader.
        /// </summary>
        protected virtual string setupQuery()
        {
            m_sharedConnection = m_dbStore.GetConnection();
            System.Data.IDbConnection connection = m_sharedConnection.Connection;
            m_cmd = OZData.CreateCommand(connection, QueryTimeout);
            cmdList.Push(m_cmd);

            OZComponent.log.Debug("Statement query timeout : " + QueryTimeout);

            if (fetchRow > 0) { 
                m_dbStore.FetchRow = fetchRow;
            }
            // A command on a connection with a pending transaction has to be enlisted in it, so
            // the transaction is attached here.
            if(m_sharedConnection.Transaction != null)
            {
                m_cmd.Transaction = m_sharedConnection.Transaction;
            }
                
            if(m_isPrepared)
            {

                // With scripting on, the parameter handler is created on first use and reloaded
                // from GetExecutableQuery(true) on every run. Without scripting, the m_parser
                // already set is used.
                if(UseScript)
                {
                    if (m_parser == null) m_parser = new oz.dm.meta.param.ParameterHandler(Name);
                    m_parser.Setup(DataModule, GetExecutableQuery(true));
                }
                // Sets the vendor-specific parameterized command text and parameters, then binds
                // the current input values.
                m_parser.SetupPreparedQuery(m_cmd, m_dbStore.VendorInfo);
                m_parser.SetPreparedValue(m_cmd, inValues);
                // Values are joined only for debug output; for example, two parameters 10 and "A"
                // log as "10;A;".
                if(OZComponent.log.IsDebugEnabled)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach(IDbDataParameter param in m_cmd.Parameters)
                    {
                        sb.Append(param.Value).Append(';');
                    }
                    OZComponent.log.Debug(Name, "Prepared query values : " + sb.ToString());
                }
            } else
            {
                m_cmd.CommandText = GetExecutableQuery();
            }

            string origin = m_cmd.CommandText;
            m_cmd.CommandText = m_dbStore.ConvertToDBMSEncoding(m_cmd.CommandText);
            return origin;
        }

        /// <summary>
        /// The ExecuteTime text measures from the start recorded by startQuery, which GetDataReader
        /// calls before this.
        /// </summary>
        protected virtual IDataReader executeReader()
        {
            IDataReader rs = m_cmd.ExecuteReader();
            if (OZComponent.log.IsDebugEnabled)
            {
                if (m_isPrepared)
                {
                    OZComponent.log.Debug(DataModule.ODIFileName + ", " + Name + ExecuteTime, " Success to execute prepared query");
                }
                else
                {
                    OZComponent.log.Debug(DataModule.ODIFileName + ", " + Name + ExecuteTime, " Success to execute query");
                }
            }
            return rs;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// dynamically calls an appropriate JDBC driver to fetch data and get it back to the caller as an <see cref="Iterator"/>.
        /// </summary>
        /// <remarks>
        /// This method is called from <see cref="OZDataSet.FireIterator"/> method dynamically.</remarks>
        public override IDataReader GetDataReader()
        {
            string origin = setupQuery();
            // Tracking starts before execution so endQuery in the finally block covers the whole
            // run; the unconverted text is what gets recorded.
            startQuery(origin, QueryType.Select, false);

            if (OZComponent.log.IsDebugEnabled)
            {
                OZComponent.log.Debug(DataModule.ODIFileName + ", " + Name, "Query to run : " + origin);
            }

            try
            {
                VendorInfo vendorInfo = m_dbStore.VendorInfo;
                // Each vendor command property is set by name through reflection on the concrete
                // command type. A failure is only logged; properties after the failing one are
                // skipped, and the query still runs.
                if (vendorInfo.HasCommandProperties) { // handles driver specific settings like preparedstatement
                    Type t = m_cmd.GetType();

                    if (OZComponent.log.IsDebugEnabled)
                    {
                        OZComponent.log.Debug(DataModule.ODIFileName + ", " + Name, "Trying to set up custom property. Target object is " + t.FullName);
                    }
				
                    try
                    {
                        foreach (string name in vendorInfo.CommandPropertyNames)
                        {
                            object value = vendorInfo.GetCommandPropertyValue(name);
                            if (OZComponent.log.IsDebugEnabled)
                                OZComponent.log.Debug(DataModule.ODIFileName + ", " + Name, "Setting custom property; Name:" + name + ", Value:" + value);
                            t.InvokeMember(name, System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, m_cmd, new object[] { value });
                        }
                    }
                    catch (Exception e)
                    {
                        String errorMessage = "Failed to setup command object. ";
                        OZComponent.log.Error(zikZ.CreateMessage(OZErrorCode.MDUL_DM_RDB_CREATE_STATEMENT, DataModule.ODIFileName, Name, errorMessage), e);
                    }
                }

                return executeReader();
            }
            catch (Exception e)
            {
                string msg = "Failed to execute query.";
                if (udlMngr.IsUDLLoggerActivated)
                {
                    _queryState = e.Message;
                }
                log.Error(zikZ.CreateMessage(OZErrorCode.MDUL_DM_RDB_EXECUTE_QUERY, msg, DataModule.ODIFileName, Name, origin), e);
                // An empty reader with the data fields' columns replaces the exception only when
                // errors are ignored and IsQDExecute is false.
                if (!DataModule.IsQDExecute && IgnoreQueryError)
                {
                    return GetArrResultSet();
                }

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_RDB_EXECUTE_QUERY, Name, msg, e);                
            }
            finally
            {
                // endQuery runs on success and failure alike, so elapsed time and any error text
                // in _queryState are reported once per execution.
                if (udlMngr.IsUDLLoggerActivated)
                {
                    endQuery();
                }
            }
        }

        /// <summary>
        /// called after all data transmission has been done.
        /// </summary>
        public override void ReleaseDataReader(ref IDataReader reader)
        {
            // Returns the connection to the store before closing the reader; failures are logged
            // as warnings rather than thrown.
            try 
            {
                if (m_sharedConnection != null)
                {
                    m_dbStore.ReleaseConnection(m_sharedConnection);
                }
                m_sharedConnection = null;

                OZData.Finalize(ref reader, true);
            } 
            catch (Exception e) 
            {
                log.Warn(DataModule.ODIFileName + ", " + Name, "Failed to close data reader", e);
            }
        }

        protected override string[] getColumnNames(DataTable schemaTable)
        {
            return OZData.ExtractColumnNames(schemaTable);
        }

        #endregion
        #region Others
        private Stack cmdList = new Stack();

        internal override zLcZ ClassID
        {
            get { return zLcZ.RDBDataSet; }
        }

        /// <summary>
        /// Finalizes every command pushed by setupQuery, then m_cmd, which is also the last one
        /// pushed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            while (cmdList.Count > 0)
            {
                System.Data.IDbCommand c = (System.Data.IDbCommand) cmdList.Pop();
                OZData.Finalize(ref c);
            }
            OZData.Finalize(ref m_cmd);
            inValues = null;
        }
        #endregion

        #region DAC

        /// <summary>
        /// The three command-based overloads record the command text as a prepared query, then bind
        /// the row values in fireDataAction.
        /// </summary>
        public override string InsertRow(OZDACData[] data)
        {
            if (udlMngr.IsUDLLoggerActivated)
            {
                startQuery(InsertCommand.CommandText, QueryType.Insert, true);
            }
            return fireDataAction(InsertCommand, data);
        }
        public override string DeleteRow(OZDACData[] data)
        {
            if (udlMngr.IsUDLLoggerActivated)
            {
                startQuery(DeleteCommand.CommandText, QueryType.Delete, true);
            }
            return fireDataAction(DeleteCommand, data);
        }
        public override string UpdateRow(OZDACData[] data)
        {
            if (udlMngr.IsUDLLoggerActivated)
            {
                startQuery(UpdateCommand.CommandText, QueryType.Update, true);
            }
            return fireDataAction(UpdateCommand, data);
        }

        /// <summary>
        /// The statement overloads run the given text as is; dac and parameters are not used here,
        /// and usage is recorded as not prepared.
        /// </summary>
        public override string InsertRow(string stmt, OZDACItem dac, Hashtable parameters)
        {
            if (udlMngr.IsUDLLoggerActivated)
            {
                startQuery(stmt, QueryType.Insert, false);
            }
            return fireDataAction(stmt);
        }

        public override string DeleteRow(string stmt, OZDACItem dac, Hashtable parameters)
        {
            if (udlMngr.IsUDLLoggerActivated)
            {
                startQuery(stmt, QueryType.Delete, false);
            }
            return fireDataAction(stmt);
        }

        public override string UpdateRow(string stmt, OZDACItem dac, Hashtable parameters)
        {
            if (udlMngr.IsUDLLoggerActivated)
            {
                startQuery(stmt, QueryType.Update, false);
            }
            return fireDataAction(stmt);
        }

        /// <summary>
        /// Binds data[i] to the command's i-th parameter by position, so data must list values in
        /// parameter order and have no more entries than the command has parameters.
        /// </summary>
        private string fireDataAction(IDbCommand command, OZDACData[] data)
        {
            if (OZComponent.log.IsDebugEnabled) m_builder.Remove(0, m_builder.Length);

            IDbDataParameter param;
            ArrayList arrParam = new ArrayList();
            object v;

            try
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (OZComponent.log.IsDebugEnabled) m_builder.Append("[" + data[i].ToString() + "]");
                    param = (IDbDataParameter)((IList)command.Parameters)[i];

                    v = data[i].FieldData;
                    // A non-DateTime value for a DateTime parameter is parsed from its text form.
                    if (DbType.DateTime == param.DbType && ! (v is DateTime))
                    {
                        param.Value = OZData.ParseDate( v.ToString());
                    }
                    else
                    {
                        param.Value = v;
                        if (DbType.String == param.DbType)
                        {
                            // String parameters grow to fit longer values. For example, a
                            // 6000-character value on a size-4000 parameter sets Size to 6000 and
                            // records the parameter for the finally block.
                            int length = OZString.GetLength(v as String);
                            if (length > param.Size)
                            {
                                param.Size = length;
                                arrParam.Add(param);
                            }
                        }
                    }

                    if (udlMngr.IsUDLLoggerActivated)
                    {
                        _prepareParams.Add(v);
                    }
                }

                if (OZComponent.log.IsDebugEnabled) OZComponent.log.Debug("exeucte data action query: " + m_builder.ToString());
                // Returns the affected row count as text, for example "1" for one changed row.
                string result = command.ExecuteNonQuery().ToString();
                if (OZComponent.log.IsDebugEnabled)
                {
                    OZComponent.log.Debug("Data action result : " + result);
                }

                return result;
            }
            catch (Exception e)
            {
                string msg = "Failed to execute data action :" + e.Message;
                if (udlMngr.IsUDLLoggerActivated)
                {
                    _queryState = e.Message;
                }
                OZComponent.log.Error(msg, e);
                throw SecureLevelFactory.GetOZBindException(Name, msg, e);
            }
            finally
            {
                if (udlMngr.IsUDLLoggerActivated)
                {
                    endQuery();
                }
                // Parameters enlarged above are set to 4000 whether or not the command succeeded,
                // so the reused command does not keep an oversized length.
                foreach (IDbDataParameter p in arrParam)
                {
                    p.Size = 4000;
                }
            }
        }

        /// <summary>
        /// Runs raw SQL through the store's shared DAC command, replacing its text on each call.
        /// </summary>
        private string fireDataAction(string query)
        {
            try
            {
                if (OZComponent.log.IsDebugEnabled)
                {
                    OZComponent.log.Debug("Execute data action query : " + query);
                }

                m_dbStore.DACCommand.CommandText = query;
                return m_dbStore.DACCommand.ExecuteNonQuery().ToString();
            }
            catch (Exception e)
            {
                String msg = e.Message + ":" + query;
                if (udlMngr.IsUDLLoggerActivated)
                {
                    _queryState = e.Message;
                }
                OZComponent.log.Error(msg);
                throw SecureLevelFactory.GetOZBindException(msg);
            }
            finally
            {
                if (udlMngr.IsUDLLoggerActivated)
                {
                    endQuery();
                }
            }
        
        }
        #endregion

        #region udl2

        private string ExecuteTime
        {
            get
            {
                return ", " + (int)(System.DateTime.Now - System.DateTime.FromFileTime(_queryExeTime)).TotalMilliseconds + "msec";
            }
        }


        /// <summary>
        /// Resets the per-query usage record and stores the start as a file time.
        /// </summary>
        private void startQuery(string query, QueryType queryType, bool prepared)
        {
            _query = query;
            _queryState = null;
            _queryType = queryType;
            _queryExeTime = System.DateTime.Now.ToFileTime();
            _isPrepared = prepared;
            // Only prepared executions get a new list for bound values.
            if (prepared)
                _prepareParams = new ArrayList();
        }

        private void endQuery()
        {
            // From here _queryExeTime holds the duration in 100-nanosecond file-time ticks rather
            // than a start time; for example, 0.25 seconds becomes 2,500,000.
            _queryExeTime = System.DateTime.Now.ToFileTime() - _queryExeTime;

            udlMngr.TraceUDLUsage(this);
        }


        private long _queryExeTime;
        private zngZ udlMngr = zWjZ.UDLManager;
        /// <summary>
        /// Builds an empty reader whose columns match the data fields' names and mapped .NET types;
        /// it is returned when a query error is ignored.
        /// </summary>
        public IDataReader GetArrResultSet()
        {
            string[] columnNames = _dataFields.Names;
            Type[] fieldTypes = new Type[columnNames.Length];

            for(int i = 0; i < columnNames.Length; i++)
            {
                fieldTypes[i] = DataTypeConvert.ToType(_dataFields[columnNames[i]].FieldType);
            }

            return new ArrayDataReader(columnNames, fieldTypes, new string[0,0] {});
         
        }
        #endregion

        #region udl
        private string _query;
        private string _queryState ;
        private oz.udl.QueryType _queryType;
        private bool _isPrepared;
        private IList _prepareParams;
        public string Alias { get { return m_dbStore.Key; } }
        public string Query { get { return _query; } }
        /// <summary>
        /// "True" when no error was recorded, otherwise the error message.
        /// </summary>
        public string QueryState { get { return _queryState == null ? true.ToString() : _queryState; } }
        /// <summary>
        /// Holds a start file time during execution and the elapsed ticks after endQuery.
        /// </summary>
        public long QueryExecutionTime { get { return _queryExeTime; } }
        public IList PreparedQueryValues { get { return _prepareParams; } }
        public bool IsPrepared { get { return _isPrepared; } }
        public QueryType QueryType { get { return _queryType; } }
        public string ODIName { get { return DataModule.ODIFileName; } }
        public string DataSetName { get { return Name; } }
        public string DataStoreName { get { return DataStore.Name; } }
        public IDictionary Parameters { get { return DataModule.ParameterSet.ToHashtable(); } }
        public string IPAddress { get { return DataModule.IPAddress; } }
        /// <summary>
        /// Null when there is no current HTTP context.
        /// </summary>
        public HttpRequest HttpRequest { get { return DataModule.CurrentHttpContext == null? null : DataModule.CurrentHttpContext.Request; } }
        public HttpContext HttpContext { get { return DataModule.CurrentHttpContext; } }
        public string UserID { get { return DataModule.UserID; } }
        public string ProcessorID { get { return DataModule.ProcessorID; } }
        #endregion
    }
}
