/*
 * Binds a data set to a user-written data store object and runs select, insert, delete and update
 * commands through it, timing each command for the usage logger. GetDataReader picks how to reach
 * the store by its type: an abstract store class, a store interface, or a method marked with
 * GetDataAttribute. It keeps what the store returned in fields, and ReleaseDataReader later hands
 * those same fields back through the matching release path. Each command calls startQuery first
 * and endQuery in a finally block, and endQuery passes this object to the manager's TraceUDLUsage,
 * which can then read the command, its state and its timing through the log-target properties at
 * the end of the class.
 */
using System;
using System.Data;
using oz.udl;
using System.Reflection;
using oz.dm.meta;
using oz.util;
using System.Collections;
using oz.framework.dac;
using System.Web;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.uds;
using DMClassID = oz.dm.meta.OZClassID;
using IUDLManager = UDLConfig;
using LogMessageFactory = zikZ;
using MetaPool = zWjZ;
using ReflectionUtil = oz.dms.ReflectionUtility;
using DataTableReaderWithColumnAddedAtLast = System.Data.DataTableReader;

internal class UDLDataSet : OZDataReaderDataSet, IUDSLogTarget, IDMLogTarget, IUserDefinedLogTarget
{
    private IDataReader  mDataReader;
    private DataTable    mDataTable;
    /// <summary>
    /// The store object cast from m_dataStore in GetDataReader; ReleaseDataReader tests its type
    /// again so that release takes the same path as the fetch.
    /// </summary>
    private object       mUDSImplementation;
    /// <summary>
    /// Raw return value of a GetDataAttribute method, kept so the ReleaseDataAttribute method gets
    /// back the exact object it produced.
    /// </summary>
    private object       mRetVal;
    private string       mExecuteCommand;
    /// <summary>
    /// Null means success; a failed command stores "false:" followed by the exception message,
    /// which is read through CommandState.
    /// </summary>
    private string       mCommandExecuteState;
    private IUDLManager  mUDLManager;
    private string       mODISource = string.Empty;
    private QueryType    mQueryType;
    /// <summary>
    /// After startQuery this holds the start time as a file time (100-nanosecond units); after
    /// endQuery it holds the elapsed count in the same units, so 1.5 seconds becomes 15,000,000.
    /// </summary>
    private long         mExecuteTime;

    public UDLDataSet()
    {
        // The manager is fetched once at construction and shared by every command this set runs.
        mUDLManager = MetaPool.UDLManager;
    }

    public override IDataReader GetDataReader()
    {
        string sql = GetExecutableQuery();

        // Unlike the row actions, the select always calls startQuery, so the debug line after
        // success has a start time for ExecuteTime even when the usage logger is off.
        startQuery(sql, QueryType.Select);

        m_query = sql;  // DMLog를 위한 query저장.

        mUDSImplementation = ((OZUserDataStore) m_dataStore).Implementation;

        if (mUDSImplementation == null)
            throw SecureLevelFactory.GetOZBindException(
                "[OZ Internal Error : OZUDS.GetDataReader] User Data Store object is null.");

        if (log.IsDebugEnabled)
            log.Debug(DataModule.ODIFileName + ", " + Name, "Query to excecute :" + sql);

        try
        {
            try
            {
                // The checks run in this order, so an object that derives from an abstract store
                // class and also implements one of the interfaces is served through the abstract
                // class.
                if (mUDSImplementation is OZUserDataReaderStore)
                {
                    log.Debug("Getting result set through abstract class. ");
                    mDataReader = ((OZUserDataReaderStore) mUDSImplementation).GetDataReader(sql);
                }
                else if (mUDSImplementation is OZUserDataTableStore)
                {
                    log.Debug("Getting result set through abstract class. ");
                    mDataTable = ((OZUserDataTableStore) mUDSImplementation).GetDataTable(sql);
                }
                else if (mUDSImplementation is IDataReaderStore)
                {
                    log.Debug("Getting result set through interface. ");
                    mDataReader = ((IDataReaderStore) mUDSImplementation).GetDataReader(sql);
                }
                else if (mUDSImplementation is IDataTableStore)
                {
                    log.Debug("Getting result set through interface. ");
                    mDataTable = ((IDataTableStore) mUDSImplementation).GetDataTable(sql);
                }
                else if (ReflectionUtil.GetAttribute(mUDSImplementation, typeof (GetDataAttribute), out MethodInfo method))
                {
                    log.Debug("Getting result set through method with attribute; " + method.Name);
                    mRetVal = method.Invoke(mUDSImplementation, new object[] {sql});
                    mDataReader = mRetVal as IDataReader;
                    mDataTable = mRetVal as DataTable;
                }

                // A table result is wrapped in a DataTableReader so callers always get an
                // IDataReader, while mDataTable is still kept for the table release call.
                if (mDataTable != null)
                    mDataReader = new DataTableReaderWithColumnAddedAtLast(mDataTable);

                // Also reached when the object matches none of the checks above.
                if (mDataReader == null)
                    throw new DataException("Returned object is null. ");
            }
            catch (Exception e)
            {
                string strExtraDesc = "Failed to get result set. ";
                // Exceptions thrown by a method run through MethodInfo.Invoke arrive wrapped in
                // TargetInvocationException, so the inner message is appended to carry the real
                // cause.
                var inner = e.InnerException;

                if (inner != null)
                    strExtraDesc += " : " + inner.Message;

                log.Error(LogMessageFactory.CreateMessage(OZErrorCode.MDUL_DM_UDS_CREATE_UDS_RESULTSET, strExtraDesc,
                                             DataModule.ODIFileName, Name, sql), e);

                // The failure is recorded before rethrowing so that endQuery in the finally block
                // reports it.
                if (mUDLManager.IsUDLLoggerActivated)
                    mCommandExecuteState = "false:" + e.Message;

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_UDS_CREATE_UDS_RESULTSET, Name,
                                                            strExtraDesc + e.Message, e);
            }
        }
        finally
        {
            // Runs after the inner catch has set the failure state, so the logger sees successful
            // and failed commands alike.
            if (mUDLManager.IsUDLLoggerActivated)
                endQuery();
        }

        if (log.IsDebugEnabled)
            log.Debug(DataModule.ODIFileName + ", " + Name + ExecuteTime, "Success to execute command.");

        return mDataReader;
    } // end function: GetDataReader()

    public override void ReleaseDataReader(ref IDataReader reader)
    {
        // Uses the same type checks in the same order as GetDataReader and passes the fields that
        // method filled, not the reader argument; the reader argument is finalized directly only
        // when no path matches.
        if (mUDSImplementation is OZUserDataReaderStore) 
            ((OZUserDataReaderStore)mUDSImplementation).FreeDataReader(mDataReader);
        else if (mUDSImplementation is OZUserDataTableStore)
            ((OZUserDataTableStore)mUDSImplementation).FreeDataTable(mDataTable);
        else if (mUDSImplementation is IDataReaderStore)
            ((IDataReaderStore) mUDSImplementation).Release(mDataReader);
        else if (mUDSImplementation is IDataTableStore)
            ((IDataTableStore) mUDSImplementation).Release(mDataTable);
        else if (ReflectionUtil.GetAttribute(mUDSImplementation, typeof (ReleaseDataAttribute), out MethodInfo method))
            method.Invoke(mUDSImplementation, new[] {mRetVal});
        else
            OZData.Finalize(ref reader);
    } // end function: ReleaseDataReader

    protected override string[] getColumnNames(DataTable schemaTable)
    {
        // Ignores the schema table and reports the set's configured field names, so column names
        // come from the data set definition, not from what the store returned.
        return this.DataFieldNames;
    } //end function : getColumnNames
    
    #region IDMLogTarget Members

    internal override DMClassID ClassID
    {
        get { return DMClassID.UDLDataSet; }
    }

    #endregion

    public override string InsertRow(string sql, OZDACItem item, Hashtable parameters)
    {
        try
        {
            // Timing starts only when the usage logger is active, matching the guard on endQuery
            // in the finally block.
            if (mUDLManager.IsUDLLoggerActivated)
                startQuery(sql, QueryType.Insert);

            OZUserDataStore dataStore = (OZUserDataStore) m_dataStore;

            if (log.IsDebugEnabled)
                log.Debug("Execute insert row data action query : " + sql);

            // A store with a DataActionInterface is called directly; otherwise its InsertMethod is
            // invoked by reflection with the same four arguments, and a non-string return becomes
            // null through the as-cast. Insert passes item.Source as the row value.
            return dataStore.DataActionInterface != null
                       ? dataStore.DataActionInterface.InsertRow(sql, item.Source, item.ExtraArgument, parameters)
                       : dataStore.InsertMethod.Invoke(dataStore.Implementation,
                                                       new object[] {sql, item.Source, item.ExtraArgument, parameters
                                                       }) as string;
        }
        catch (Exception e)
        {
            if (mUDLManager.IsUDLLoggerActivated)
                mCommandExecuteState = "false:" + e.Message;

            // Any failure, including a null InsertMethod, is wrapped as a bind exception with
            // MDUL_DM_UDS.
            throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_UDS, Name, e.Message, e);
        }
        finally
        {
            if (mUDLManager.IsUDLLoggerActivated)
                endQuery();
        }
    }

    public override string DeleteRow(string sql, OZDACItem item, Hashtable parameters)
    {
        try
        {
            if (mUDLManager.IsUDLLoggerActivated)
                startQuery(sql, QueryType.Delete);

            OZUserDataStore dataStore = (OZUserDataStore) m_dataStore;

            if (log.IsDebugEnabled)
                log.Debug("Execute delete row data action query : " + sql);

            // Delete passes item.Destination where insert passes item.Source.
            return dataStore.DataActionInterface != null
                       ? dataStore.DataActionInterface.DeleteRow(sql, item.Destination, item.ExtraArgument, parameters)
                       : dataStore.DeleteMethod.Invoke(dataStore.Implementation,
                                                       new object[]
                                                           {
                                                               sql, item.Destination, item.ExtraArgument, parameters
                                                           }) as string;
        }
        catch (Exception e)
        {
            if (mUDLManager.IsUDLLoggerActivated)
                mCommandExecuteState = "false:" + e.Message;

            throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_UDS, Name, e.Message, e);
        }
        finally
        {
            if (mUDLManager.IsUDLLoggerActivated)
                endQuery();
        }
    }

    public override string UpdateRow(string sql, OZDACItem item, Hashtable parameters)
    {
        try
        {
            if (mUDLManager.IsUDLLoggerActivated)
                startQuery(sql, QueryType.Update);

            OZUserDataStore dataStore = (OZUserDataStore) m_dataStore;

            if (log.IsDebugEnabled)
                log.Debug("Execute update row data action query : " + sql);

            // Update passes both values, Destination before Source, in the same order to either
            // path.
            return dataStore.DataActionInterface != null
                       ? dataStore.DataActionInterface.UpdateRow(sql, item.Destination, item.Source, item.ExtraArgument,
                                                                 parameters)
                       : dataStore.UpdateMethod.Invoke(dataStore.Implementation,
                                                       new object[]
                                                           {
                                                               sql, item.Destination, item.Source, item.ExtraArgument,
                                                               parameters
                                                           }) as string;
        }
        catch (Exception e)
        {
            if (mUDLManager.IsUDLLoggerActivated)
                mCommandExecuteState = "false:" + e.Message;

            throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_UDS, Name, e.Message, e);
        }
        finally
        {
            if (mUDLManager.IsUDLLoggerActivated)
                endQuery();
        }
    }

    #region IUDSLogTarget Members

    private string ExecuteTime
    {
        // Subtracts mExecuteTime, read as a file time, from the current time and formats the whole
        // milliseconds, as in ", 125msec".
        get { return ", " + (int) (DateTime.Now - DateTime.FromFileTime(mExecuteTime)).TotalMilliseconds + "msec"; }
    }

    private void startQuery(string executeCommand, QueryType queryType)
    {
        mExecuteCommand = executeCommand;
        // Cleared so that each command starts out successful until a catch block records a
        // failure.
        mCommandExecuteState = null;
        mQueryType = queryType;
        mExecuteTime = DateTime.Now.ToFileTime();
    }

    private void endQuery()
    {
        // Turns the stored start time into the elapsed time before the manager reads it through
        // CommandExecuteTime.
        mExecuteTime = DateTime.Now.ToFileTime() - mExecuteTime;
        mUDLManager.TraceUDLUsage(this);
    }

    public string ExecuteCommand 
    {
        get 
        {
            return this.mExecuteCommand;
        }
    }

    /// <summary>
    /// Gives "True" (the bool's ToString) when no failure was recorded, otherwise the "false:..."
    /// text set in a catch block.
    /// </summary>
    public string CommandState
    {
        get
        {
            // error message 가 없다면 무조건 통과
            return this.mCommandExecuteState ?? (true).ToString();
        }
    }

    public QueryType QueryType 
    {
        get { return mQueryType; }
    }

    public long CommandExecuteTime 
    {
        get { return mExecuteTime; }
    }

    public string ODIName
    {
        get { return DataModule.ODIFileName; }
    }

    public string DataSetName
    {
        get 
        { 
            return this.Name; 
        }
    }

    public string DataStoreName
    {
        get 
        { 
            return this.DataStore.Name; 
        }
    }

    public IDictionary Parameters
    {
        get 
        { 
            // Builds a new Hashtable from the module's parameter set on each read.
            return this.DataModule.ParameterSet.ToHashtable();
        }
    }

    public string IPAddress 
    {
        get
        { 
            return this.DataModule.IPAddress;
        }
    }

    public HttpRequest HttpRequest 
    {
        get
        {
            // Null when the module has no current HTTP context.
            return this.DataModule.CurrentHttpContext == null ? null : this.DataModule.CurrentHttpContext.Request;
        }
    }

    public HttpContext HttpContext 
    {
        get
        {
            return this.DataModule.CurrentHttpContext;
        }
    }

    public string UserID 
    {
        get
        {
            return this.DataModule.UserID;
        }
    }

    public string ProcessorID 
    {
        get
        {
            return this.DataModule.ProcessorID;
        }
    }


    #endregion

} // end class: UDLDataSet
