/*
 * Serves design-time data requests against one data module parsed from an ODI stream. These
 * requests preview data sets, generate field metadata, check connections, list tables, procedures
 * and library types, and call a connector factory loaded by reflection. The constructor builds and
 * parameterizes the module, and most other methods reuse it: they point its ConnectionManager at a
 * new zvcZ built from the target store's connection info, then initialize store and set while
 * firing script events in a fixed order around the work. The multi-data-set methods walk every
 * result set, cursor output and scalar output of a group's host data set, name each result, bind
 * it through GetMultiDataSetPreviewEx and generate fields from the same reader. Binding settings,
 * parameters and outputSetNames persist on the instance, so earlier calls shape what later calls
 * see.
 */
using z1bZ = oz.server.ODILoader;
using zzcZ = oz.dm.DataModuleFactory;
using zpkZ = oz.dms.ReflectionUtility;
using zZbZ = oz.framework.cp.OZCPRequestException;
using zQbZ = oz.dm.meta.OZRDBMultiDataSet;
using zvcZ = oz.server.PreviewConnectionManager;
using zJcZ = OZFieldException;
namespace oz.framework.net
{
    using oz.dm;
    using oz.dm.meta;
    using oz.dm.mid;
    using oz.framework.db;
    using oz.framework.log;
    using oz.framework.service;
    using oz.script.js;
    using oz.udd;
    using oz.util;
    using System;
    using System.Collections;
    using System.Data;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Runtime.CompilerServices;
    using com.jaltalin.db;

    /// <summary>
    /// Holds one data module for its whole life. The methods are not independent: each overwrites
    /// shared settings on that module, such as ConnectionManager, parameters and binding modes, and
    /// nothing here synchronizes access to it.
    /// </summary>
    internal class DataFactory
    {
        /// <summary>
        /// The module parsed in the constructor. Every method except AnalyzeLibrary reads or
        /// changes it, so it carries state from one call to the next.
        /// </summary>
        private OZDataModule dataModule;
        /// <summary>
        /// Names already returned by isUseOutputSetName, each stored as both key and value. Entries
        /// are only ever added, never removed, so a name handed out once stays taken for the rest
        /// of this instance's life.
        /// </summary>
        private Hashtable outputSetNames = new Hashtable();
        /// <summary>
        /// One static logger shared by all instances. Every zZbZ thrown with a built message is
        /// logged here first.
        /// </summary>
        private static OZLog log = OZLogManager.GetLogger("DataFactory");

        /// <summary>
        /// Parses the ODI content into the data module and prepares its parameters. The order
        /// matters: ParameterSet is initialized, then its own fields are bound into it, and only
        /// then is it copied into the Parameters hashtable. The caller's address, user name and
        /// HTTP context are stored on the module afterwards.
        /// </summary>
        public DataFactory(Stream odiContent, string ipAddress, string userName, HttpContext context, object session)
        {
            // A parse failure propagates out of the constructor, so no instance exists with an
            // unparsed module.
            this.dataModule = z1bZ.ParseODI(odiContent, session, false);
            this.dataModule.ParameterSet.Init();
            this.dataModule.ParameterSet.BindFieldData(this.dataModule.ParameterSet.DataFields);
            this.dataModule.Parameters = this.dataModule.ParameterSet.ToHashtable();
            this.dataModule.IPAddress = ipAddress;
            this.dataModule.UserID = userName;
            this.dataModule.CurrentHttpContext = context;
        }
        /// <summary>
        /// Binds one data set for preview and returns the filled in-memory result together with the
        /// script log text produced while binding. isFinal is forwarded to GetQDDataModule;
        /// GetMultiDataSetPreview passes true only for the last set of a group.
        /// </summary>
        public oz.dm.mid.DataModule GetPreviewData(string dataSetName, int maxRow, OZFieldCollections boundFields, out string javaScriptLogs, bool isFinal)
        {
            // These settings are written onto the shared module and stay there after return. A
            // later GetDataModule call overrides BindingUnit again, while the other fields keep
            // these values.
            this.dataModule.BindingUnit = oz.dm.BindingUnit.Application;
            this.dataModule.FetchType = oz.dm.BindingType.Batch;
            this.dataModule.ClientDMType = oz.dm.DataModuleType.Memory;
            this.dataModule.ServerDMType = oz.dm.DataModuleType.MemoryCache;
            // GetDamoMetaInfo and GetTransactioSet set the identical fetch unit value.
            this.dataModule.FetchUnit = 0x17f;
            // Script output is captured in memory for this call. The writer stays attached to
            // ScriptModule after return, until another method attaches its own.
            StringWriter writer = new StringWriter();
            this.dataModule.ScriptModule.SetLogWriter(writer);
            oz.dm.meta.OZRDBStore dataStore = this.dataModule.GetDataSet(dataSetName).DataStore as oz.dm.meta.OZRDBStore;
            // A store that is not an OZRDBStore gets ConnectionPoolInfo.Null instead of real
            // connection info, so the preview connection manager is still created for it.
            ConnectionPoolInfo connectionInfo = (dataStore == null) ? ConnectionPoolInfo.Null : dataStore.GetConnectionInfo();
            // A new zvcZ is built per call, so each preview gets its own manager over the chosen
            // pool info.
            oz.dm.mid.DataModule data = this.dataModule.GetQDDataModule(new zvcZ(connectionInfo), dataSetName, maxRow, boundFields, isFinal);
            // Read after GetQDDataModule, so the string holds everything scripts wrote during
            // binding. If binding throws, no log text is returned.
            javaScriptLogs = writer.ToString();
            // Reset and then FillUp: the same pair ends every method here that returns a
            // DataModule.
            data.Address.Reset();
            data.FillUp();
            return data;
        }

        /// <summary>
        /// Tests a store by initializing it with the given parameters. It returns true whenever
        /// Init completes; a connection error surfaces as an exception, never as false. The using
        /// block disposes the store on every exit.
        /// </summary>
        public bool CheckConnection(string storeName, OZFieldCollections boundFields)
        {
            this.dataModule.SetParameters(boundFields);
            using (oz.dm.meta.OZDataStore store = this.dataModule.GetDataStore(storeName))
            {
                oz.dm.meta.OZRDBStore store2 = store as oz.dm.meta.OZRDBStore;
                ConnectionPoolInfo connectionInfo = (store2 == null) ? ConnectionPoolInfo.Null : store2.GetConnectionInfo();
                // ConnectionManager is replaced before Init, so Init never runs with the manager a
                // previous call left on the shared module.
                this.dataModule.ConnectionManager = new zvcZ(connectionInfo);
                store.Init();
                return true;
            }
        }

        /// <summary>
        /// Returns a data set's fields as currently held, without connecting or binding. GetFields,
        /// by contrast, regenerates them from a live reader.
        /// </summary>
        public OZFieldCollection GetGeneratedFields(string dataSetName)
        {
            OZDataSet set = this.dataModule.GetDataSet(dataSetName);
            return set.DataFields;
        }
        /// <summary>
        /// Same as the first overload, but looks the name up among transaction sets through
        /// GetTransactionSet.
        /// </summary>
        public OZFieldCollection GetGeneratedFields(string dataSetName, bool flag)
        {
            OZDataSet set = this.dataModule.GetTransactionSet(dataSetName);
            return set.DataFields;
        }
        /// <summary>
        /// Regenerates a data set's fields from a live reader and runs the full bind lifecycle.
        /// Scripts see the events in the order OnPreBind, OnStoreInitialize, OnStorePostInitialize,
        /// OnSetInitialize, OnSetFinalize, OnStoreFinalize, OnPostBind. Both the data set and its
        /// store are disposed on return, the store first because its using block is inner.
        /// </summary>
        public OZFieldCollection GetFields(string dataSetName)
        {
            using (oz.dm.meta.OZDataSet dataSet = this.dataModule[dataSetName])
            {
                oz.dm.meta.OZDataStore local1 = (dataSet != null) ? dataSet.DataStore : null;
                using (oz.dm.meta.OZDataStore store2 = local1)
                {
                    oz.dm.meta.OZRDBStore dataStore = dataSet.DataStore as oz.dm.meta.OZRDBStore;
                    ConnectionPoolInfo connectionInfo = (dataStore == null) ? ConnectionPoolInfo.Null : dataStore.GetConnectionInfo();
                    // Connection info comes from the set's own store, or is
                    // ConnectionPoolInfo.Null when that store is not an OZRDBStore.
                    this.dataModule.ConnectionManager = new zvcZ(connectionInfo);
                    // Module-level events receive the module, store events receive the store, and
                    // set events receive the data set, so handlers can tell the three apart by
                    // argument.
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnPreBind, this.dataModule);
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreInitialize, store2);
                    // Store init sits between its two store events, and set init sits between
                    // OnSetInitialize and field generation. GetMultiDataSetMeta uses the same
                    // order.
                    store2.Init();
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnStorePostInitialize, store2);
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetInitialize, dataSet);
                    dataSet.Init();
                    dataSet.GenerateFields(dataSet.GetDataReader());
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetFinalize, dataSet);
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreFinalize, store2);
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnPostBind, this.dataModule);
                    return dataSet.DataFields;
                }
            }
        }

        /// <summary>
        /// Lists the tables of an RDB store through its vendor handler and reports the vendor name.
        /// mi is never returned as null: a missing handler, a handler that fails to load, or a
        /// listing that throws or returns null all yield DBMetaInfo.Null. A store of another kind
        /// instead throws zZbZ before vendorName is set.
        /// </summary>
        public void GetTables(string storeName, OZFieldCollections boundFields, bool isCross, com.jaltalin.db.TableType[] tabTypes, out DBMetaInfo mi, out string vendorName)
        {
            
            this.dataModule.SetParameters(boundFields);
            using (oz.dm.meta.OZRDBStore store = this.dataModule.GetDataStore(storeName) as oz.dm.meta.OZRDBStore)
            {
                // The as-cast yields null for stores of any other kind; that is the case rejected
                // here.
                if (store == null)
                {
                    string str = "Illegal operation. Target store is not rdb store.";
                    log.Error(str);
                    throw new zZbZ(str);
                }
                this.dataModule.ConnectionManager = new zvcZ(store.GetConnectionInfo());
                store.Init();
                // vendorName is assigned right after Init, so it is set even when the handler
                // cannot load or the listing fails.
                vendorName = store.Vendor;
                VendorInfo info = zWjZ.VendorManager.GetVendorInfo(store.Vendor);
                IVendorHandler handler = null;
                // A handler load failure is logged and treated like a vendor without a handler, so
                // the method still returns DBMetaInfo.Null rather than throwing.
                try
                {
                    handler = info.LoadHandler();
                }
                catch (Exception exception)
                {
                    log.Error(exception.Message);
                }
                if (handler != null)
                {
                    try
                    {
                        // Partial listing needs both a type filter and a handler that implements
                        // IVendorHandlerEx. With null tabTypes or a plain IVendorHandler, every
                        // table is listed and isCross is not passed on.
                        if ((tabTypes != null) && (handler is IVendorHandlerEx))
                        {
                            mi = ((IVendorHandlerEx)handler).GetPartialTables(store.Connection, store.UserName, isCross, tabTypes);
                        }
                        else
                        {
                            mi = handler.GetAllTables(store.Connection, store.UserName);
                        }
                    }
                    catch (Exception exception2)
                    {
                        // The full exception goes to the log, while the caller only sees an empty
                        // result.
                        log.Error(exception2.Message, exception2);
                        mi = null;
                    }
                    // A handler that returns null is normalized to DBMetaInfo.Null, just like a
                    // thrown error.
                    if (mi == null)
                    {
                        mi = DBMetaInfo.Null;
                    }
                }
                else
                {
                    mi = DBMetaInfo.Null;
                }
            }
        }
        /// <summary>
        /// Fills tableInfo for one table through the store's vendor handler and marks it valid.
        /// Validity is set to true only after the handler call returns; when no handler loads,
        /// tableInfo is left exactly as passed in.
        /// </summary>
        public void GetTableInfo(string storeName, OZAttributeList parameters, ref bool isAvailable, string schema, ref OZTableInfo tableInfo)
        {
            using (oz.dm.meta.OZRDBStore store = this.dataModule.GetDataStore(storeName) as oz.dm.meta.OZRDBStore)
            {
                if (store == null)
                {
                    string str = "Illegal operation. Target store is not rdb store.";
                    log.Error(str);
                    throw new zZbZ(str);
                }
                // A non-RDB store has already been rejected, so GetConnectionInfo is called with
                // no Null fallback.
                this.dataModule.ConnectionManager = new zvcZ(store.GetConnectionInfo());
                store.Init();
                VendorInfo info = zWjZ.VendorManager.GetVendorInfo(store.Vendor);
                IVendorHandler handler = null;
                try
                {
                    handler = info.LoadHandler();
                }
                catch (Exception exception)
                {
                    log.Error(exception.Message);
                }
                if (handler != null)
                {
                    // Unlike in GetTables, an exception from the handler propagates here, and
                    // tableInfo.Validity is then left unset.
                    handler.GetTableInfo(store.Connection, store.EncodeSet, store.DecodeSet, isAvailable, schema, tableInfo);
                    tableInfo.Validity = true;
                }
            }
        }
        /// <summary>
        /// Delegates to a connector factory resolved by reflection on each call. The type
        /// oz.sap.net.OZSAPDataFactory is looked up case-insensitively in the assembly registered
        /// as OZSAPConnector, and the lookup throws if the type is absent. A fresh instance is
        /// created per call; it must derive from oz.framework.sap.SAPDataFactory, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public OZAttributeList GetFunctions(string storeName, string keyword)
        {
            System.Type type = zWjZ.AssemblyManager.Assemblies["OZSAPConnector"].Assembly.GetType("oz.sap.net.OZSAPDataFactory", true, true);
            oz.framework.sap.SAPDataFactory factory = (oz.framework.sap.SAPDataFactory)Activator.CreateInstance(type);
            return factory.GetFunctions(this.dataModule, storeName, keyword);
        }
        /// <summary>
        /// Same reflective lookup as GetFunctions. The out parameters are filled entirely by the
        /// factory.
        /// </summary>
        public void GetFunctionParameters(string storeName, string functionName, out OZAttributeList parameters, out OZFieldCollections fieldInfos, bool isTable)
        {
            System.Type type = zWjZ.AssemblyManager.Assemblies["OZSAPConnector"].Assembly.GetType("oz.sap.net.OZSAPDataFactory", true, true);
            oz.framework.sap.SAPDataFactory factory = (oz.framework.sap.SAPDataFactory)Activator.CreateInstance(type);
            factory.GetFunctionParameters(this.dataModule, storeName, functionName, out parameters, out fieldInfos, isTable);
        }

        /// <summary>
        /// Same reflective lookup again; returns the factory's parameter list for one table of a
        /// function.
        /// </summary>
        public OZAttributeList GetTableParameters(string storeName, string functionName, string tableName)
        {
            Type type = zWjZ.AssemblyManager.Assemblies["OZSAPConnector"].Assembly.GetType("oz.sap.net.OZSAPDataFactory", true, true);
            oz.framework.sap.SAPDataFactory factory = (oz.framework.sap.SAPDataFactory)Activator.CreateInstance(type);
            return factory.GetTableParameters(this.dataModule, storeName, functionName, tableName);
        }
        /// <summary>
        /// Binds the whole report as one batch using zWjZ.ConnectionManager rather than a preview
        /// manager built from a store, then resets and fills the result. Only BindingUnit changes
        /// here; fetch type and module types keep whatever earlier preview calls set.
        /// </summary>
        public oz.dm.mid.DataModule GetDataModule(OZAttributeList parameters)
        {
            this.dataModule.BindingUnit = oz.dm.BindingUnit.Report;
            oz.dm.mid.DataModule data = this.dataModule.GetBatchReport(zWjZ.ConnectionManager, parameters);
            data.Address.Reset();
            data.FillUp();
            return data;
        }
        /// <summary>
        /// Loads an assembly from disk and returns the full names of its types that either carry
        /// the delegate attribute for the library type (inherited attributes count) or are
        /// assignable to its delegate interface. Only SAPDelegate and RDBDelegate are accepted; any
        /// other type throws before the file is touched. The data module is not used.
        /// </summary>
        public string[] AnalyzeLibrary(oz.dm.LibraryType libType, string fullPath)
        {
            Type type = null;
            Type type2 = null;
            switch (libType)
            {
                case oz.dm.LibraryType.SAPDelegate:
                    type = typeof(ISAPDelegate);
                    type2 = typeof(SAPDelegateAttribute);
                    break;

                case oz.dm.LibraryType.RDBDelegate:
                    type = typeof(IRDBDelegate);
                    type2 = typeof(RDBDelegateAttribute);
                    break;

                default:
                    throw new zZbZ("Not supported library type; " + libType);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug("Start to analyze library; " + fullPath);
            }
            // A bad path or an invalid image throws here. If any type in the file cannot be
            // loaded, GetTypes throws ReflectionTypeLoadException and nothing is returned.
            Assembly assembly = Assembly.LoadFile(fullPath);
            ArrayList list = new ArrayList();
            foreach (Type type3 in assembly.GetTypes())
            {
                // Either test is enough. A class implementing IRDBDelegate without
                // RDBDelegateAttribute is still a candidate, and so is an attributed class that
                // implements nothing.
                if (!OZCollection.IsNullOrEmpty(type3.GetCustomAttributes(type2, true)) || type.IsAssignableFrom(type3))
                {
                    list.Add(type3.FullName);
                }
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(string.Concat(new object[] { "Candidate for ", libType, " are ", OZString.ToString(Environment.NewLine, list) }));
            }
            return OZCollection.ToStringArray(list);
        }
        /// <summary>
        /// Collects field metadata for every result produced by a group's host data set. Keys are
        /// the group name, an underscore and a running number from 1, so a host yielding two result
        /// sets under group G gives G_1 and G_2. Procedure hosts add one entry per selected cursor
        /// parameter, plus one more for scalar outputs gathered into a single row unless the reader
        /// was an ArrayListDataReader or OZJSResultSet. The finally block always runs the closing
        /// steps.
        /// </summary>
        internal OZFieldCollections GetMultiDataSetMeta(string groupName, OZFieldCollections boundFields)
        {
            string message;
            OZMultiDataSetGroup group = this.dataModule.GetMultiDataSetGroup(groupName);
            if (group == null)
            {
                message = "Cannot find multi data set group of " + groupName;
                log.Error(message);
                throw new zZbZ(message);
            }
            OZFieldCollections fieldses = new OZFieldCollections();
            OZDataSet hostDataSet = group.HostDataSet;
            // OnPreBind fires before the try block, so a failure in SetParameters or in the
            // connection setup skips every closing event, including OnPostBind.
            this.dataModule.FireScriptEvent(oz.dm.EventID.OnPreBind, this.dataModule);
            this.dataModule.SetParameters(boundFields);
            // The host store is cast straight to OZRDBStore, so a group whose host uses another
            // store kind fails here with InvalidCastException.
            this.dataModule.ConnectionManager = new zvcZ(((oz.dm.meta.OZRDBStore)hostDataSet.DataStore).GetConnectionInfo());
            IDataReader reader = null;
            // Running suffix for the result keys. It is shared by result sets, cursor parameters
            // and the scalar row, so numbering continues across all three.
            int num = 1;
            try
            {
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreInitialize, hostDataSet.DataStore);
                hostDataSet.DataStore.Init();
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnStorePostInitialize, hostDataSet.DataStore);
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetInitialize, hostDataSet);
                hostDataSet.Init();
                // Procedure hosts need extra work because their results can arrive as result sets,
                // as cursor output parameters or as scalar output parameters.
                if (hostDataSet is OZProcedureDataSet)
                {
                    bool flag = false;
                    // Only an OZRDBMultiDataSet host lets scripts supply the rows. When the
                    // OnSetPreBind handler reports true, GetDataReader is not called.
                    if (hostDataSet is zQbZ)
                    {
                        flag = this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetPreBind, hostDataSet);
                    }
                    if (flag)
                    {
                        // The script result is cast to OZJSResultSet without a check, so a handler
                        // that returns true must leave one in ScriptEventResult.
                        reader = ((OZJSResultSet)this.dataModule.ScriptEventResult).GetResultSet();
                    }
                    else
                    {
                        reader = hostDataSet.GetDataReader();
                    }
                    // With ReturnValue set, every result set of the reader becomes an entry.
                    // NextResult advances the reader and ends the loop when no result sets remain.
                    if (((OZProcedureDataSet)hostDataSet).ReturnValue)
                    {
                        do
                        {
                            group.HostDataSet.GenerateFields(reader, false);
                            fieldses[group.Name + "_" + num++] = group.HostDataSet.DataFields;
                        }
                        while (reader.NextResult());
                    }
                    bool flag2 = false;
                    // Readers built in memory or by scripts are walked here. flag2 then suppresses
                    // the scalar-output row further down.
                    if (reader is oz.uds.dr.ArrayListDataReader || reader is OZJSResultSet)
                    {
                        do
                        {
                            group.HostDataSet.GenerateFields(reader, false);
                            fieldses[group.Name + "_" + num++] = group.HostDataSet.DataFields;
                        }
                        while (reader.NextResult());
                        flag2 = true;
                    }
                    foreach (oz.dm.meta.OZProcedureParameter parameter in ((OZProcedureDataSet)hostDataSet).GetParamters())
                    {
                        // A parameter counts as a cursor when it is selected, bound to a command
                        // slot (RegisterIndex is not -1), and its type name contains CURSOR in any
                        // letter case.
                        if ((parameter.Selected && (parameter.RegisterIndex != -1)) && (parameter.TypeName.ToUpper().IndexOf("CURSOR") >= 0))
                        {
                            // The cursor value is read from the executed command's parameter at
                            // RegisterIndex. Its runtime type name decides how it is turned into a
                            // reader.
                            object obj2 = ((IDbDataParameter)((OZProcedureDataSet)group.HostDataSet).DbCommand.Parameters[parameter.RegisterIndex]).Value;
                            string fullName = obj2.GetType().FullName;
                            log.Debug("Parameter value type fullName :" + fullName);
                            // A cursor of this type is opened through oz.util.OracleDataReader,
                            // created by name and called reflectively with the cursor and the
                            // current reader. An InvalidOperationException leaves reader
                            // unchanged, and field generation below then uses that reader.
                            if (fullName == "Oracle.DataAccess.Types.OracleRefCursor")
                            {
                                try
                                {
                                    object[] objArray = new object[0];
                                    object[] objArray2 = new object[] { obj2, reader };
                                    object sender = Activator.CreateInstance(Type.GetType("oz.util.OracleDataReader"), objArray);
                                    reader = (IDataReader)zpkZ.InvokeMethod(sender, "GetDataReader", objArray2);
                                }
                                catch (InvalidOperationException)
                                {
                                }
                            }
                            else if (fullName == "Oracle.ManagedDataAccess.Types.OracleRefCursor")
                            {
                                // A cursor of this type goes through oz.oracleManaged.DataReader
                                // from the assembly registered as OracleManagedDataReader, with
                                // the same swallowing of InvalidOperationException.
                                try
                                {
                                    System.Type type = zWjZ.AssemblyManager.Assemblies["OracleManagedDataReader"].Assembly.GetType("oz.oracleManaged.DataReader", true, true);
                                    object obj4 = Activator.CreateInstance(type);
                                    object[] objArray3 = new object[] { obj2, reader };
                                    reader = (IDataReader)zpkZ.InvokeMethod(obj4, "GetDataReader", objArray3);
                                }
                                catch (InvalidOperationException)
                                {
                                }
                            }
                            else
                            {
                                // Any other value must already be an IDataReader. Otherwise the
                                // cast throws InvalidCastException and the finally block runs.
                                reader = (IDataReader)obj2;
                            }
                            hostDataSet.GenerateFields(reader, false);
                            fieldses[group.Name + "_" + num++] = hostDataSet.DataFields;
                        }
                    }
                    if (!flag2)
                    {
                        // Builds one in-memory row from the non-cursor outputs: every selected,
                        // registered parameter whose type name lacks CURSOR adds a column name, a
                        // type and a value. Two outputs A and B holding 5 and x give names [A, B]
                        // and values [5, x], and rowList holds that single values list.
                        ArrayList columnNames = new ArrayList();
                        ArrayList columnTypes = new ArrayList();
                        ArrayList rowList = new ArrayList();
                        ArrayList columnValue = new ArrayList();
                        foreach (oz.dm.meta.OZProcedureParameter parameter2 in ((OZProcedureDataSet)hostDataSet).GetParamters())
                        {
                            int registerIndex = parameter2.RegisterIndex;
                            if (((registerIndex != -1) && (parameter2.TypeName.ToUpper().IndexOf("CURSOR") == -1)) && (parameter2.Selected))
                            {
                                object obj3 = ((IDbDataParameter)((OZProcedureDataSet)group.HostDataSet).DbCommand.Parameters[parameter2.RegisterIndex]).Value;
                                columnNames.Add(parameter2.Name);
                                columnTypes.Add(DataTypeConvert.ToType(parameter2.Type.ToString()));
                                // CLOB values need a provider-specific read. The value's type name
                                // selects a reflective readData call; any other value is treated
                                // as a System.Data.OracleClient.OracleLob and its Value is taken.
                                if (parameter2.Type == DataType.CLOB)
                                {
                                    string type = obj3.GetType().FullName;
                                    if (type == "Oracle.DataAccess.Client.OracleCommand")
                                    {
                                        object[] objArray = new object[0];
                                        object[] objArray2 = new object[] { obj3, parameter2.Type };
                                        object obj4 = Activator.CreateInstance(Type.GetType("oz.util.OracleDataReader"), objArray);
                                        columnValue.Add(zpkZ.InvokeMethod(obj4, "readData", objArray2));
                                    }
                                    else
                                    {
                                        if (type == "Oracle.ManagedDataAccess.Client.OracleCommand")
                                        {
                                            object[] objArray3 = new object[] { obj3, reader };
                                            System.Type type2 = zWjZ.AssemblyManager.Assemblies["OracleManagedDataReader"].Assembly.GetType("oz.oracleManaged.DataReader", true, true);
                                            object obj5 = Activator.CreateInstance(type2);
                                            columnValue.Add(zpkZ.InvokeMethod(obj5, "readData", objArray3));
                                            continue;
                                        }
                                        columnValue.Add(((System.Data.OracleClient.OracleLob)obj3).Value);
                                    }
                                }
                                else
                                {
                                    columnValue.Add(obj3);
                                }
                            }
                        }
                        rowList.Add(columnValue);
                        // An entry is added only when at least one output was collected. With
                        // none, no key is used and num stays where it was.
                        if (((columnValue.Count > 0) && (columnNames.Count > 0)) && (columnTypes.Count > 0))
                        {
                            hostDataSet.GenerateFields(new oz.uds.dr.ArrayListDataReader(columnNames, columnTypes, rowList), false);
                            fieldses[group.Name + "_" + num++] = hostDataSet.DataFields;
                        }
                    }
                }
                else
                {
                    // Non-procedure host: the optional script pre-bind applies the same way, then
                    // each result set of the reader becomes one keyed entry.
                    bool flag3 = false;
                    if (hostDataSet is zQbZ)
                    {
                        flag3 = this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetPreBind, hostDataSet);
                    }
                    if (flag3)
                    {
                        reader = ((OZJSResultSet)this.dataModule.ScriptEventResult).GetResultSet();
                    }
                    else
                    {
                        reader = hostDataSet.GetDataReader();
                    }
                    do
                    {
                        group.HostDataSet.GenerateFields(reader, false);
                        fieldses[group.Name + "_" + num++] = group.HostDataSet.DataFields;
                    }
                    while (reader.NextResult());
                }
                // The debug output lists each key with its fields; the formatting runs only when
                // debug logging is on.
                if (log.IsDebugEnabled)
                {
                    StringWriter writer = new StringWriter();
                    writer.WriteLine("Total multi data set count is " + fieldses.Count);
                    foreach (string str2 in fieldses.Keys)
                    {
                        writer.WriteLine("Data set name : " + str2);
                        writer.WriteLine("Fields : " + OZString.ToString(fieldses[str2]));
                    }
                    log.Debug(writer.ToString());
                }
            }
            finally
            {
                // The closing order is fixed: set post-bind and finalize events, reader
                // finalization, the store finalize event, store disposal, and finally OnPostBind.
                // Scripts therefore see the store finalized before it is disposed.
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetPostBind, hostDataSet);
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetFinalize, hostDataSet);
                OZData.Finalize(ref reader);
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreFinalize, hostDataSet.DataStore);
                group.HostDataSet.DataStore.Dispose();
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnPostBind, this.dataModule);
            }
            return fieldses;
        }
        /// <summary>
        /// Previews each data set of a group in turn with GetPreviewData, keyed by set name, and
        /// joins their script logs with a newline after each. isFinal is true only for the last
        /// set: with three sets the calls get false, false and true.
        /// </summary>
        internal oz.dm.mid.DataModuleCollection GetMultiDataSetPreview(string groupName, int maxRow, OZFieldCollections boundFields, out string javaScriptLogs)
        {
            oz.dm.mid.DataModuleCollection queues = new oz.dm.mid.DataModuleCollection();
            OZMultiDataSetGroup group = this.dataModule.GetMultiDataSetGroup(groupName);
            StringBuilder builder = new StringBuilder();
            int count = group.DataSets.Count;
            int num2 = 1;
            foreach (OZDataSet set in group.DataSets)
            {
                // Before each set, every module data set from index 1 onward is marked EMPTY. The
                // entry at index 0 is skipped and keeps its state.
                for (int i = 1; i < this.dataModule.DataSets.Count; i++)
                {
                    this.dataModule.DataSets[i].State = oz.dm.OZBindingState.EMPTY;
                }
                queues[set.Name] = this.GetPreviewData(set.Name, maxRow, boundFields, out javaScriptLogs, num2 == count);
                // Execute flags are reset after each set, before the next GetPreviewData call.
                this.dataModule.ScriptModule.ResetExecuteFlags();
                builder.Append(javaScriptLogs);
                builder.Append(Environment.NewLine);
                num2++;
            }
            // Replaces the last set's log with the joined text. An empty group yields an empty
            // string and an empty collection.
            javaScriptLogs = builder.ToString();
            return queues;
        }
        /// <summary>
        /// Lists the stored procedures of an RDB store that match schemaPattern, through the vendor
        /// handler. A non-RDB store, or a handler that does not implement IResolveProcedures,
        /// raises zZbZ after logging. Unlike in GetTables, a handler that fails to load throws here
        /// instead of being logged and ignored.
        /// </summary>
        internal DBMetaInfo GetProcedureInfos(string storeName, string schemaPattern)
        {
            using (oz.dm.meta.OZRDBStore store = this.dataModule.GetDataStore(storeName) as oz.dm.meta.OZRDBStore)
            {
                if (store == null)
                {
                    string str = "Illegal operation. Target store is not rdb store.";
                    log.Error(str);
                    throw new zZbZ(str);
                }
                this.dataModule.ConnectionManager = new zvcZ(store.GetConnectionInfo());
                store.Init();
                VendorInfo info = zWjZ.VendorManager.GetVendorInfo(store.Vendor);
                IResolveProcedures procedures = info.LoadHandler() as IResolveProcedures;
                if (procedures == null)
                {
                    string str2 = "Target database does not support stored procedure call. ";
                    log.Error(str2);
                    throw new zZbZ(str2);
                }
                // The final argument, which GetProcedureInfosEx fills with schemaFilter, is null
                // here.
                return procedures.GetProcedures(store.Connection, info.SupportFunction, null, schemaPattern, null);
            }
        }
        /// <summary>
        /// Same as GetProcedureInfos, but also passes schemaFilter to GetProcedures as the final
        /// argument.
        /// </summary>
        internal DBMetaInfo GetProcedureInfosEx(string storeName, string schemaPattern, string schemaFilter)
        {
            using (oz.dm.meta.OZRDBStore store = this.dataModule.GetDataStore(storeName) as oz.dm.meta.OZRDBStore)
            {
                if (store == null)
                {
                    string str = "Illegal operation. Target store is not rdb store.";
                    log.Error(str);
                    throw new zZbZ(str);
                }
                this.dataModule.ConnectionManager = new zvcZ(store.GetConnectionInfo());
                store.Init();
                // For a store whose Vendor equals ORACLE in any letter case, the filter is
                // upper-cased before it is passed on, so sales becomes SALES.
                if (OZString.EqualsIgnoreCase("ORACLE", store.Vendor))
                {
                    schemaFilter = schemaFilter.ToUpper();
                }
                VendorInfo info = zWjZ.VendorManager.GetVendorInfo(store.Vendor);
                IResolveProcedures procedures = info.LoadHandler() as IResolveProcedures;
                if (procedures == null)
                {
                    string str2 = "Target database does not support stored procedure call. ";
                    log.Error(str2);
                    throw new zZbZ(str2);
                }
                return procedures.GetProcedures(store.Connection, info.SupportFunction, null, schemaPattern, schemaFilter);
            }
        }
        /// <summary>
        /// Simpler form of GetMultiDataSetMeta: no script pre-bind, no cursor or scalar-output
        /// handling, and no ConnectionManager change, so the module's manager stays as a previous
        /// call set it. Every result set of the host reader becomes an entry keyed by the group
        /// name, an underscore and a running number from 1.
        /// </summary>
        internal OZFieldCollections GetADODataSetMeta(string groupName, OZFieldCollections boundFields)
        {
            string message;
            OZMultiDataSetGroup group = this.dataModule.GetMultiDataSetGroup(groupName);
            if (group == null)
            {
                message = "Cannot find ado data set group of " + groupName;
                log.Error(message);
                throw new zZbZ(message);
            }
            OZFieldCollections fieldses = new OZFieldCollections();
            OZDataSet hostDataSet = group.HostDataSet;
            this.dataModule.FireScriptEvent(oz.dm.EventID.OnPreBind, this.dataModule);
            this.dataModule.SetParameters(boundFields);
            IDataReader reader = null;
            int num = 1;
            try
            {
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreInitialize, hostDataSet.DataStore);
                hostDataSet.DataStore.Init();
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnStorePostInitialize, hostDataSet.DataStore);
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetInitialize, hostDataSet);
                hostDataSet.Init();
                // A host returning three result sets under group A yields A_1, A_2 and A_3.
                reader = hostDataSet.GetDataReader();
                do
                {
                    group.HostDataSet.GenerateFields(reader, false);
                    fieldses[group.Name + "_" + num++] = group.HostDataSet.DataFields;
                }
                while (reader.NextResult());
                if (log.IsDebugEnabled)
                {
                    StringWriter writer = new StringWriter();
                    writer.WriteLine("Total multi data set count is " + fieldses.Count);
                    foreach (string str2 in fieldses.Keys)
                    {
                        writer.WriteLine("Data set name : " + str2);
                        writer.WriteLine("Fields : " + OZString.ToString(fieldses[str2]));
                    }
                    log.Debug(writer.ToString());
                }
            }
            finally
            {
                // Same closing sequence as GetMultiDataSetMeta; it runs even when field generation
                // throws.
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetPostBind, hostDataSet);
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetFinalize, hostDataSet);
                OZData.Finalize(ref reader);
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreFinalize, hostDataSet.DataStore);
                group.HostDataSet.DataStore.Dispose();
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnPostBind, this.dataModule);
            }
            return fieldses;
        }
        /// <summary>
        /// ADO groups are previewed exactly like multi data set groups.
        /// </summary>
        internal oz.dm.mid.DataModuleCollection GetADODataSet(string groupName, int maxRow, OZFieldCollections boundFields, out string javaScriptLogs)
        {
            return this.GetMultiDataSetPreview(groupName, maxRow, boundFields, out javaScriptLogs);
        }

        /// <summary>
        /// Overload that keeps configured or generated set names instead of renaming sets after
        /// output parameters or the procedure.
        /// </summary>
        internal Hashtable GetMultiDataSetMetaPreview(string groupName, int maxRow, OZFieldCollections boundFields, out string javaScriptLogs)
        {
            return this.GetMultiDataSetMetaPreview(groupName, maxRow, boundFields, false, out javaScriptLogs);
        }

        /// <summary>
        /// Binds every result of a group's host and returns a Hashtable whose META entry holds
        /// fields and whose DATA entry holds bound data modules, both keyed by the same data set
        /// names. Each result uses the group's configured set at the running index, or a new set
        /// from GetNewDataSet when the group has fewer sets. The result is bound through
        /// GetMultiDataSetPreviewEx, and then the host's fields are regenerated from the reader
        /// slot. With useOutput, sets are renamed after a parameter or the procedure.
        /// </summary>
        internal Hashtable GetMultiDataSetMetaPreview(string groupName, int maxRow, OZFieldCollections boundFields, bool useOutput, out string javaScriptLogs)
        {
            oz.dm.mid.DataModuleCollection queues = new oz.dm.mid.DataModuleCollection();
            OZFieldCollections fieldses = new OZFieldCollections();
            OZMultiDataSetGroup group = this.dataModule.GetMultiDataSetGroup(groupName);
            if (group == null)
            {
                string str8 = "Cannot find ado data set group of " + groupName;
                log.Error(str8);
                throw new zZbZ(str8);
            }
            StringWriter writer = new StringWriter();
            // Script output for the whole call, including the closing events in the finally block,
            // lands in this writer, because javaScriptLogs is read only after that block.
            this.dataModule.ScriptModule.SetLogWriter(writer);
            this.dataModule.FireScriptEvent(oz.dm.EventID.OnPreBind, this.dataModule);
            this.dataModule.SetParameters(boundFields);
            OZDataSet dataSet = group.HostDataSet;
            // One-slot array reused for every result. GetMultiDataSetPreviewEx receives the array,
            // and slot 0 is read back afterwards for field generation.
            object[] args = new object[1];
            // The host store must be an OZRDBStore or this cast throws. That happens after
            // OnPreBind has fired and before the try block.
            this.dataModule.ConnectionManager = new zvcZ(((oz.dm.meta.OZRDBStore)dataSet.DataStore).GetConnectionInfo());
            IDataReader reader = null;
            OZDataSet set2 = null;
            IList dataSets = group.DataSets;
            // Zero-based index into group.DataSets, shared by every branch below. Results from
            // result sets, cursors and the scalar row therefore fill configured sets in one
            // sequence; a new set created at index 2 is named from the group name plus _3.
            int num = 0;
            try
            {
                if (dataSet is OZProcedureDataSet)
                {
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreInitialize, dataSet.DataStore);
                    dataSet.DataStore.Init();
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnStorePostInitialize, dataSet.DataStore);
                    // OnSetInitialize fires for every configured set of the group, not only for
                    // the host, before the host is initialized.
                    IEnumerator enumerator = dataSets.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        set2 = (OZDataSet)enumerator.Current;
                        this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetInitialize, set2);
                    }
                    dataSet.Init();
                    reader = dataSet.GetDataReader();

                    // With useOutput, the first selected parameter whose Direction equals 0x4
                    // supplies the name for every result set in this loop.
                    if (((OZProcedureDataSet)dataSet).ReturnValue)
                    {
                        oz.dm.meta.OZProcedureParameter parameter = null;
                        if (useOutput)
                        {
                            foreach (oz.dm.meta.OZProcedureParameter parameter2 in ((OZProcedureDataSet)dataSet).GetParamters())
                            {
                                if ((parameter2.Selected && (parameter2.Direction == 0x4)))
                                {
                                    parameter = parameter2;
                                    break;
                                }
                            }
                        }
                        do
                        {
                            if (reader == null)
                            {
                                reader = dataSet.GetDataReader();
                            }
                            // A configured set is used when the index is in range and that slot is
                            // not null; otherwise a new set is built from the current result.
                            if ((num < group.DataSets.Count) && (group.DataSets[num] != null))
                            {
                                set2 = (OZDataSet)group.DataSets[num];
                            }
                            else
                            {
                                set2 = this.GetNewDataSet(group, num, "PROCEDURE", maxRow, reader);
                            }
                            if (useOutput)
                            {
                                // Names are made unique against both the module and
                                // outputSetNames. Two result sets named after a parameter R become
                                // R and R_1 when the module holds neither name.
                                set2.Name = this.UniqueDataSetName(parameter.Name, parameter.Name, 1);
                            }
                            args[0] = reader;
                            // Binding happens before GenerateFields, so the host's fields come
                            // from whatever args[0] holds after the binding call.
                            queues[set2.Name] = this.GetMultiDataSetPreviewEx(set2, args);
                            group.HostDataSet.GenerateFields((IDataReader)args[0], false);
                            fieldses[set2.Name] = group.HostDataSet.DataFields;
                            num++;
                        }
                        while (reader.NextResult());
                    }
                    bool flag = false;
                    // Memory or script readers: every result set is bound, then the finally block
                    // closes and nulls the reader. flag is set only when the loop completes, and
                    // it skips the scalar-output row later.
                    if ((reader is oz.uds.dr.ArrayListDataReader) || (reader is OZJSResultSet))
                    {
                        try
                        {
                            do
                            {
                                if ((num < group.DataSets.Count) && (group.DataSets[num] != null))
                                {
                                    set2 = (OZDataSet)group.DataSets[num];
                                }
                                else
                                {
                                    set2 = this.GetNewDataSet(group, num, "PROCEDURE", maxRow, reader);
                                }
                                if (useOutput)
                                {
                                    // The set name is the procedure name after its first dot:
                                    // PKG.GET_ROWS gives GET_ROWS. A name without a dot is used
                                    // whole, because IndexOf returns -1 and the substring starts
                                    // at 0.
                                    string str2 = ((OZProcedureDataSet)dataSet).ProcedureName.Substring(((OZProcedureDataSet)dataSet).ProcedureName.IndexOf(".") + 1);
                                    set2.Name = this.UniqueDataSetName(str2, str2, 1);
                                }
                                args[0] = reader;
                                queues[set2.Name] = this.GetMultiDataSetPreviewEx(set2, args);
                                group.HostDataSet.GenerateFields((IDataReader)args[0], false);
                                fieldses[set2.Name] = group.HostDataSet.DataFields;
                                num++;
                            }
                            while (reader.NextResult());
                            flag = true;
                        }
                        finally
                        {
                            if (reader != null)
                            {
                                reader.Close();
                            }
                            reader = null;
                        }
                    }
                    // Each selected, registered cursor parameter becomes one more result. Its
                    // reader is closed and nulled in the finally block, so the next cursor's
                    // reflective call receives null as the current reader.
                    foreach (oz.dm.meta.OZProcedureParameter parameter3 in ((OZProcedureDataSet)dataSet).GetParamters())
                    {
                        if ((parameter3.Selected && (parameter3.RegisterIndex != -1)) && (parameter3.TypeName.ToUpper().IndexOf("CURSOR") >= 0))
                        {
                            try
                            {
                                object obj2 = ((IDbDataParameter)((OZProcedureDataSet)group.HostDataSet).DbCommand.Parameters[parameter3.RegisterIndex]).Value;
                                string fullName = obj2.GetType().FullName;
                                log.Debug("Parameter value type fullName :" + fullName);
                                if (fullName == "Oracle.DataAccess.Types.OracleRefCursor")
                                {
                                    try
                                    {
                                        object[] objArray2 = new object[0];
                                        object[] objArray3 = new object[] { obj2, reader };
                                        object sender = Activator.CreateInstance(Type.GetType("oz.util.OracleDataReader"), objArray2);
                                        reader = (IDataReader)zpkZ.InvokeMethod(sender, "GetDataReader", objArray3);
                                    }
                                    catch (InvalidOperationException)
                                    {
                                    }
                                }
                                else if (fullName == "Oracle.ManagedDataAccess.Types.OracleRefCursor")
                                {
                                    try
                                    {
                                        System.Type type = zWjZ.AssemblyManager.Assemblies["OracleManagedDataReader"].Assembly.GetType("oz.oracleManaged.DataReader", true, true);
                                        object obj4 = Activator.CreateInstance(type);
                                        object[] objArray4 = new object[] { obj2, reader };
                                        reader = (IDataReader)zpkZ.InvokeMethod(obj4, "GetDataReader", objArray4);
                                    }
                                    catch (InvalidOperationException)
                                    {
                                    }
                                }
                                else if (fullName == "System.Data.DataSet")
                                {
                                    // A System.Data.DataSet value is turned into a reader by
                                    // OZTibero5.DbAccess.OleDbTbrExecute from the assembly
                                    // registered as OZTibero5DbAccess. That call receives the
                                    // command and the register index rather than the value itself.
                                    System.Type type2 = zWjZ.AssemblyManager.Assemblies["OZTibero5DbAccess"].Assembly.GetType("OZTibero5.DbAccess.OleDbTbrExecute", true, true);
                                    object obj5 = Activator.CreateInstance(type2);
                                    object[] objArray5 = new object[] { ((OZProcedureDataSet)group.HostDataSet).DbCommand, parameter3.RegisterIndex };
                                    reader = (IDataReader)zpkZ.InvokeMethod(obj5, "GetDataReader", objArray5);
                                }
                                else
                                {
                                    reader = (IDataReader)obj2;
                                }
                                if ((num < group.DataSets.Count) && (group.DataSets[num] != null))
                                {
                                    set2 = (OZDataSet)group.DataSets[num];
                                }
                                else
                                {
                                    set2 = this.GetNewDataSet(group, num, "PROCEDURE", maxRow, reader);
                                }
                                if (useOutput)
                                {
                                    // With useOutput, each cursor result is named after its own
                                    // parameter.
                                    set2.Name = this.UniqueDataSetName(parameter3.Name, parameter3.Name, 1);
                                }
                                args[0] = reader;
                                queues[set2.Name] = this.GetMultiDataSetPreviewEx(set2, args);
                                group.HostDataSet.GenerateFields((IDataReader)args[0], false);
                                fieldses[set2.Name] = group.HostDataSet.DataFields;
                                num++;
                            }
                            finally
                            {
                                if (reader != null)
                                {
                                    reader.Close();
                                }
                                reader = null;
                            }
                        }
                    }
                    if (!flag)
                    {
                        // Same single-row gathering of non-cursor outputs as in
                        // GetMultiDataSetMeta; it is skipped when a memory or script reader was
                        // already walked.
                        ArrayList columnNames = new ArrayList();
                        ArrayList columnTypes = new ArrayList();
                        ArrayList rowList = new ArrayList();
                        ArrayList columnValue = new ArrayList();
                        foreach (oz.dm.meta.OZProcedureParameter parameter4 in ((OZProcedureDataSet)dataSet).GetParamters())
                        {
                            int registerIndex = parameter4.RegisterIndex;
                            if (((registerIndex != -1) && (parameter4.TypeName.ToUpper().IndexOf("CURSOR") == -1)) && (parameter4.Selected))
                            {
                                object obj3 = ((IDbDataParameter)((OZProcedureDataSet)group.HostDataSet).DbCommand.Parameters[parameter4.RegisterIndex]).Value;
                                columnNames.Add(parameter4.Name);
                                columnTypes.Add(DataTypeConvert.ToType(parameter4.Type.ToString()));
                                if (parameter4.Type == DataType.CLOB)
                                {
                                    string type = obj3.GetType().FullName;
                                    if (type == "Oracle.DataAccess.Client.OracleCommand")
                                    {
                                        object[] objArray3 = new object[0];
                                        object[] objArray4 = new object[] { obj3, parameter4.Type };
                                        object obj4 = Activator.CreateInstance(Type.GetType("oz.util.OracleDataReader"), objArray3);
                                        columnValue.Add(zpkZ.InvokeMethod(obj4, "readData", objArray4));
                                    }
                                    else
                                    {
                                        if (type == "Oracle.ManagedDataAccess.Client.OracleCommand")
                                        {
                                            object[] objArray3 = new object[] { obj3, parameter4.Type };
                                            System.Type type2 = zWjZ.AssemblyManager.Assemblies["OracleManagedDataReader"].Assembly.GetType("oz.oracleManaged.DataReader", true, true);
                                            object obj5 = Activator.CreateInstance(type2);
                                            columnValue.Add(zpkZ.InvokeMethod(obj5, "readData", objArray3));
                                            continue;
                                        }
                                        columnValue.Add(((System.Data.OracleClient.OracleLob)obj3).Value);
                                    }
                                }
                                else
                                {
                                    columnValue.Add(obj3);
                                }
                            }
                        }
                        rowList.Add(columnValue);
                        // Only a non-empty row produces a result. It is bound like the others and,
                        // when useOutput is set, named after the procedure.
                        if (((columnValue.Count > 0) && (columnNames.Count > 0)) && (columnTypes.Count > 0))
                        {
                            reader = new oz.uds.dr.ArrayListDataReader(columnNames, columnTypes, rowList);
                            try
                            {
                                if ((num < group.DataSets.Count) && (group.DataSets[num] != null))
                                {
                                    set2 = (OZDataSet)group.DataSets[num];
                                }
                                else
                                {
                                    set2 = this.GetNewDataSet(group, num, "PROCEDURE", maxRow, reader);
                                }
                                if (useOutput)
                                {
                                    string str3 = ((OZProcedureDataSet)dataSet).ProcedureName.Substring(((OZProcedureDataSet)dataSet).ProcedureName.IndexOf(".") + 1);
                                    set2.Name = this.UniqueDataSetName(str3, str3, 1);
                                }
                                args[0] = reader;
                                queues[set2.Name] = this.GetMultiDataSetPreviewEx(set2, args);
                                group.HostDataSet.GenerateFields((IDataReader)args[0], false);
                                fieldses[set2.Name] = group.HostDataSet.DataFields;
                                num++;
                            }
                            finally
                            {
                                if (reader != null)
                                {
                                    reader.Close();
                                }
                                reader = null;
                            }
                        }
                    }
                }
                else
                {
                    // Non-procedure host: the same per-result binding runs, and new sets are
                    // created as OZRDBMultiDataSet because the type passed is MULTIDATASET.
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreInitialize, dataSet.DataStore);
                    dataSet.DataStore.Init();
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnStorePostInitialize, dataSet.DataStore);
                    IEnumerator enumerator2 = dataSets.GetEnumerator();
                    while (enumerator2.MoveNext())
                    {
                        set2 = (OZDataSet)enumerator2.Current;
                        this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetInitialize, set2);
                    }
                    dataSet.Init();
                    reader = dataSet.GetDataReader();
                    do
                    {
                        if (reader == null)
                        {
                            reader = dataSet.GetDataReader();
                        }
                        if ((num < group.DataSets.Count) && (group.DataSets[num] != null))
                        {
                            set2 = (OZDataSet)group.DataSets[num];
                        }
                        else
                        {
                            set2 = this.GetNewDataSet(group, num, "MULTIDATASET", maxRow, reader);
                        }
                        args[0] = reader;
                        queues[set2.Name] = this.GetMultiDataSetPreviewEx(set2, args);
                        group.HostDataSet.GenerateFields((IDataReader)args[0], false);
                        fieldses[set2.Name] = group.HostDataSet.DataFields;
                        num++;
                    }
                    while (reader.NextResult());
                }
            }
            finally
            {
                // OnSetFinalize fires for every configured set, mirroring the OnSetInitialize
                // loop, and it also runs when binding threw.
                IEnumerator enumerator3 = dataSets.GetEnumerator();
                while (enumerator3.MoveNext())
                {
                    set2 = (OZDataSet)enumerator3.Current;
                    this.dataModule.FireScriptEvent(oz.dm.EventID.OnSetFinalize, set2);
                }
                OZData.Finalize(ref reader);
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnStoreFinalize, dataSet.DataStore);
                // The host store is disposed after its finalize event and before OnPostBind.
                group.HostDataSet.DataStore.Dispose();
                this.dataModule.FireScriptEvent(oz.dm.EventID.OnPostBind, this.dataModule);
            }
            javaScriptLogs = writer.ToString();
            Hashtable table = new Hashtable();
            // Callers read the results under the exact keys META and DATA.
            table["META"] = fieldses;
            table["DATA"] = queues;
            return table;
        }

        /// <summary>
        /// Binds one data set into a new MemoryCache data module from zzcZ, feeding it the reader
        /// held in readerObj, then resets and fills the result. Only an OZRDBMultiDataSet is passed
        /// through QDBindBatchApplication; any other set gets its module returned without that
        /// call.
        /// </summary>
        internal oz.dm.mid.DataModule GetMultiDataSetPreviewEx(OZDataSet dataSet, object[] readerObj)
        {
            oz.dm.mid.DataModule data = null;
            try
            {
                // The flag is set on the caller's data set and stays set after return.
                dataSet.GenerateFieldDynamically = true;
                try
                {
                    data = zzcZ.GetInstance(oz.dm.DataModuleType.MemoryCache);
                }
                catch (IOException exception)
                {
                    // An IOException from creating the cache module becomes a zZbZ that carries
                    // only its message.
                    throw new zZbZ(exception.Message);
                }
                if (dataSet is OZRDBMultiDataSet)
                {
                    ((OZRDBMultiDataSet)dataSet).QDBindBatchApplication(dataSet, data, readerObj);
                }
            }
            catch (zJcZ exception2)
            {
                // On a zJcZ the partly filled cache is removed before the exception is rethrown.
                // The log message says whether that cleanup succeeded, and a cleanup IOException
                // does not replace the original exception.
                string message = "Binding Job Failure - ";
                try
                {
                    if (data != null)
                    {
                        data.CleanUpHiddenSet();
                        data.CleanUp();
                        message = message + "Removed cache data.";
                    }
                }
                catch (IOException exception3)
                {
                    message = message + "Failed to remove cache data;" + exception3.Message;
                }
                log.Error(message);
                throw exception2;
            }
            data.Address.Reset();
            data.FillUp();
            return data;
        }
        /// <summary>
        /// Creates a set for a result that has no configured set in the group: an
        /// OZProcedureDataSet when type is PROCEDURE in any letter case, otherwise an
        /// OZRDBMultiDataSet. The set shares the host's store and takes its fields from the
        /// reader's current result. Its name is the group name, an underscore and index plus one,
        /// made unique: index 1 in group G gives G_2, or G_2_ if G_2 exists.
        /// </summary>
        internal OZDataSet GetNewDataSet(OZMultiDataSetGroup group, int index, string type, int maxRow, IDataReader reader)
        {
            OZDataSet set = null;
            if (OZString.EqualsIgnoreCase(type, "PROCEDURE"))
            {
                set = new OZProcedureDataSet();
            }
            else
            {
                set = new OZRDBMultiDataSet();
            }
            OZAttributeList list = new OZAttributeList();
            list["NAME"] = this.UniqueDataSetName(group.Name + "_" + (index + 1));
            list["MULTISETNAME"] = group.Name;
            // MAXROW is stored as text, so 100 becomes the string 100.
            list["MAXROW"] = "" + maxRow;
            list["MASTERSET"] = "";
            list["SDMTYPE"] = "0";
            set.Attribute = list;
            set.DataStore = group.HostDataSet.DataStore;
            set.GenerateFields(reader, false);
            return set;
        }

        /// <summary>
        /// Asks the vendor's IResolveProcedures handler for output information on one procedure,
        /// given schema, name and parameters. A non-RDB store, or a vendor without such a handler,
        /// raises zZbZ.
        /// </summary>
        internal DBMetaInfo GetProcedureOutput(string storeName, string schemaPattern, string precedureName, OZAttributeList parameters)
        {
            using (oz.dm.meta.OZRDBStore store = this.dataModule.GetDataStore(storeName) as oz.dm.meta.OZRDBStore)
            {
                if (store == null)
                {
                    string str = "Illegal operation. Target store is not rdb store.";
                    log.Error(str);
                    throw new zZbZ(str);
                }
                this.dataModule.ConnectionManager = new zvcZ(store.GetConnectionInfo());
                store.Init();
                VendorInfo info = zWjZ.VendorManager.GetVendorInfo(store.Vendor);
                IResolveProcedures procedures = info.LoadHandler() as IResolveProcedures;
                if (procedures == null)
                {
                    string str2 = "Target database does not support stored procedure call. ";
                    log.Error(str2);
                    throw new zZbZ(str2);
                }
                return procedures.GetProcedureInfo(store.Connection, info.SupportFunction, null, schemaPattern, precedureName, parameters);
            }
        }

        /// <summary>
        /// Appends an underscore until the module has no data set of that name: with SET and SET_
        /// taken, SET returns SET__. Only the module's data sets are checked, not outputSetNames.
        /// </summary>
        internal string UniqueDataSetName(string name)
        {
            OZDataSet set = this.dataModule.GetDataSet(name);
            if (set == null)
            {
                return name;
            }
            name = name + "_";
            return this.UniqueDataSetName(name);
        }
        /// <summary>
        /// Reserves a name in outputSetNames, trying name2 first and then name, an underscore and a
        /// rising index. Starting from CUR with index 1: if CUR is reserved, CUR_1 is tried next,
        /// then CUR_2, and the first free one is added and returned.
        /// </summary>
        private string isUseOutputSetName(string name, string name2, int index)
        {
            if (this.outputSetNames.ContainsKey(name2))
            {
                return this.isUseOutputSetName(name, name + "_" + index++, index);
            }
            this.outputSetNames.Add(name2, name2);
            return name2;
        }
        /// <summary>
        /// First steps past names held by the module's data sets using the same name_index scheme,
        /// then hands the candidate to isUseOutputSetName, which continues from the current index.
        /// Starting from CUR, CUR, 1 with CUR in the module, CUR_1 is checked next against the
        /// module; if it is free there, it is then checked and reserved in outputSetNames.
        /// </summary>
        internal string UniqueDataSetName(string name, string name2, int index)
        {
            OZDataSet set = this.dataModule.GetDataSet(name2);
            if (set == null)
            {
                return this.isUseOutputSetName(name, name2, index);
            }
            return this.UniqueDataSetName(name, name + "_" + index++, index);
        }

        /////////////////////////////////DAMO//////////////////////////////////////
        internal DBMetaInfo GetDamoFunctions(string storeName, string schemaPattern)
        {
            // Same store and handler checks as GetProcedureInfos, but asks the handler for
            // GetDamoFunctions with the schema pattern.
            using (oz.dm.meta.OZRDBStore store = this.dataModule.GetDataStore(storeName) as oz.dm.meta.OZRDBStore)
            {
                if (store == null)
                {
                    string str = "Illegal operation. Target store is not rdb store.";
                    log.Error(str);
                    throw new zZbZ(str);
                }
                this.dataModule.ConnectionManager = new zvcZ(store.GetConnectionInfo());
                store.Init();
                VendorInfo info = zWjZ.VendorManager.GetVendorInfo(store.Vendor);
                IResolveProcedures procedures = info.LoadHandler() as IResolveProcedures;
                if (procedures == null)
                {
                    string str2 = "Target database does not support stored procedure call. ";
                    log.Error(str2);
                    throw new zZbZ(str2);
                }
                return procedures.GetDamoFunctions(store.Connection, info.SupportFunction, null, schemaPattern, null);
            }
        }

        /// <summary>
        /// Same steps as GetPreviewData: sets the same binding modes and fetch unit on the module,
        /// captures the script log, binds the named set with a preview connection manager and
        /// returns the filled result.
        /// </summary>
        public oz.dm.mid.DataModule GetDamoMetaInfo(string dataSetName, int maxRow, OZFieldCollections boundFields, out string javaScriptLogs, bool isFinal)
        {
            this.dataModule.BindingUnit = oz.dm.BindingUnit.Application;
            this.dataModule.FetchType = oz.dm.BindingType.Batch;
            this.dataModule.ClientDMType = oz.dm.DataModuleType.Memory;
            this.dataModule.ServerDMType = oz.dm.DataModuleType.MemoryCache;
            this.dataModule.FetchUnit = 0x17f;
            StringWriter writer = new StringWriter();
            this.dataModule.ScriptModule.SetLogWriter(writer);
            oz.dm.meta.OZRDBStore dataStore = this.dataModule.GetDataSet(dataSetName).DataStore as oz.dm.meta.OZRDBStore;
            ConnectionPoolInfo connectionInfo = (dataStore == null) ? ConnectionPoolInfo.Null : dataStore.GetConnectionInfo();
            oz.dm.mid.DataModule data = this.dataModule.GetQDDataModule(new zvcZ(connectionInfo), dataSetName, maxRow, boundFields, isFinal);
            javaScriptLogs = writer.ToString();
            data.Address.Reset();
            data.FillUp();
            return data;
        }

        /// <summary>
        /// Preview for a transaction set. The store comes from GetTransactionSet instead of
        /// GetDataSet, and GetQDDataModule receives parameters and arguments as separate
        /// collections; otherwise it follows GetPreviewData.
        /// </summary>
        public oz.dm.mid.DataModule GetTransactioSet(string dataSetName, int maxRow, OZFieldCollections parameters,OZFieldCollections arguments,  out string javaScriptLogs, bool isFinal)
        {
            this.dataModule.BindingUnit = oz.dm.BindingUnit.Application;
            this.dataModule.FetchType = oz.dm.BindingType.Batch;
            this.dataModule.ClientDMType = oz.dm.DataModuleType.Memory;
            this.dataModule.ServerDMType = oz.dm.DataModuleType.MemoryCache;
            this.dataModule.FetchUnit = 0x17f;
            StringWriter writer = new StringWriter();
            this.dataModule.ScriptModule.SetLogWriter(writer);
            oz.dm.meta.OZRDBStore dataStore = this.dataModule.GetTransactionSet(dataSetName).DataStore as oz.dm.meta.OZRDBStore;
            ConnectionPoolInfo connectionInfo = (dataStore == null) ? ConnectionPoolInfo.Null : dataStore.GetConnectionInfo();
            oz.dm.mid.DataModule data = this.dataModule.GetQDDataModule(new zvcZ(connectionInfo), dataSetName, maxRow, parameters, arguments, isFinal);
            javaScriptLogs = writer.ToString();
            data.Address.Reset();
            data.FillUp();
            return data;
        }

        /////////////////////////////////DAMO/////////////////////////////////////
    }
}
