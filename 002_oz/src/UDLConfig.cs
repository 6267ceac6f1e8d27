/*
 * Loads up to two user-defined logging plug-ins, one under the OZ_USER_DEFINED_LOG prefix and one
 * under OZ_UDL_MONITOR, and forwards trace targets to them. For each prefix, initialize reads the
 * Active and Class properties and loads the class. It binds the object either through
 * IUserDefinedLogger or through attribute-marked methods, runs its init with a connection borrowed
 * by database alias, and stores the result in udlInfos under the prefix. TraceUDLUsage and
 * TraceMonitor hand work to trace through BeginInvoke, so the plug-in runs off the caller's
 * thread. initialize must run before any trace call because it creates both udlInfos and
 * traceHandler.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Runtime.CompilerServices;

using oz.server;
using oz.server.wrapper;
using oz.types;
using oz.util;
using oz.framework.db;
using oz.router;
using System.Collections;
using ServerConfigBase = PropertiesConfigurationFile;
using ServerContext = zWjZ;
using UDLInfo = UserDefinedLoggerInfo;
using OZReflection = oz.dms.ReflectionUtility;

[oz.server.UseConfigurationOnLocalServer]
internal class UDLConfig : ServerConfigBase
{
    /// <summary>
    /// Matches the signature of trace so that BeginInvoke can run trace asynchronously on a
    /// thread-pool thread.
    /// </summary>
    private delegate void Trace(oz.udl.IUserDefinedLogTarget target,UDLInfo info);
    private UDLConfig.Trace traceHandler;
    /// <summary>
    /// Maps a prefix to the UDLInfo of a plug-in that loaded and initialized without error; a
    /// disabled or failed prefix has no entry.
    /// </summary>
    private IDictionary udlInfos;
    private bool udlLoggerActivated;
    private bool monitorLoggerActivated;

    internal bool IsUDLLoggerActivated
    {
        get
        {
            return this.udlLoggerActivated;
        }
    }

    internal bool IsMonitorLoggerActivated
    {
        get
        {
            return this.monitorLoggerActivated;
        }
    }

    internal override string Name
    {
        get
        {
            return "UDL";
        }
    }

    internal UDLConfig()
        : base(oz.server.PathFinder.UDLConfigFileName,oz.server.OZBareServerConfiguration.Null, false )
    {
    }

    /// <summary>
    /// Missing keys get defaults first, so the later lookups see "false" or an empty class name
    /// instead of null, and the plug-in stays disabled.
    /// </summary>
    protected internal override void initialize(OZProperties props, bool throwOnError)
    {
        if (OZString.IsNullOrEmpty(props["OZ_USER_DEFINED_LOG.Active"]))
            props["OZ_USER_DEFINED_LOG.Active"] = "false";
        if (OZString.IsNullOrEmpty(props["OZ_USER_DEFINED_LOG.Class"]))
            props["OZ_USER_DEFINED_LOG.Class"] = "";
        if (OZString.IsNullOrEmpty(props["OZ_UDL_MONITOR.Active"]))
            props["OZ_UDL_MONITOR.Active"] = "false";
        if (OZString.IsNullOrEmpty(props["OZ_UDL_MONITOR.Class"]))
            props["OZ_UDL_MONITOR.Class"] = "";

        this.udlInfos = new System.Collections.Hashtable();
        this.traceHandler = new Trace(this.trace);

        // Each activation flag is true only when its prefix ended up in udlInfos, so a load or
        // init failure leaves it false.
        this.initialize(props, "OZ_USER_DEFINED_LOG");
        this.udlLoggerActivated = this.udlInfos.Contains("OZ_USER_DEFINED_LOG");
        this.initialize(props, "OZ_UDL_MONITOR");
        this.monitorLoggerActivated = this.udlInfos.Contains("OZ_UDL_MONITOR");
    }

    /// <summary>
    /// Only the table is cleared and the flags keep their values, so a later trace call looks up no
    /// entry, passes null info, and trace returns at once.
    /// </summary>
    internal override void Release()
    {
        this.udlInfos.Clear();
    }

    private void initialize(OZProperties props, string prefix)
    {
        if (false == OZString.ParseBool(props[prefix + ".Active"]))
        {
            m_log.Info(prefix, "Disabled due to configuration.");
            return;
        }

        // load the library for udl

        string udlClass = props[prefix + ".Class"];

        if (OZString.IsNullOrEmpty(udlClass))
        {
            m_log.Error(prefix, "Empty class name. Cannot activate.");
            return;
        }

        object udlObj = null;
        oz.udl.IUserDefinedLogger logger = null;
        System.Reflection.MethodInfo initializeMethod = null;
        System.Reflection.MethodInfo udlMethod = null;

        string dbAlias = string.Empty;

        // An object implementing IUserDefinedLogger is called through the interface. Any other
        // object must mark both an initialize method and a trace method with the UDL attributes,
        // or it is not registered.
        udlObj = ServerContext.AssemblyManager.Load(udlClass);
        if (udlObj is oz.udl.IUserDefinedLogger)
        {
            logger = (oz.udl.IUserDefinedLogger)udlObj;

            m_log.Debug(prefix, "Resolved interface");
        }
        else
        {
            if (false == OZReflection.GetAttribute(
                udlObj, typeof(oz.udl.OZUDLInitializeAttribute), out initializeMethod))
            {
                m_log.Error(prefix, "Cannot resolve initialize member");
                return;
            }
            if (false == OZReflection.GetAttribute(
                udlObj ,typeof(oz.udl.OZUDLTraceAttribute), out udlMethod))
            {
                m_log.Error(prefix, "Cannot reolve trace member");
                return;
            }

            // The alias is optional for attribute-bound plug-ins. A marked method is tried first,
            // then a marked property; with neither, the alias stays empty and no connection is
            // borrowed.
            System.Reflection.MethodInfo dbAliasMethod;
            System.Reflection.PropertyInfo dbAliasProperty;
            if (true == OZReflection.GetAttribute(
                udlObj, typeof(oz.udl.OZUDLDbAliasAttribute), out dbAliasMethod))
            {
                dbAlias = dbAliasMethod.Invoke(udlObj, new object[] { }) as string;
            }
            else if (true == OZReflection.GetAttribute(
                udlObj, typeof(oz.udl.OZUDLDbAliasAttribute), out dbAliasProperty))
            {
                dbAlias = dbAliasProperty.GetValue(udlObj, new object[] { }) as string;
            }
        }

        // Interface plug-ins always reach this point with an empty alias, so their alias comes
        // from the DbAlias property.
        if (null != logger && OZString.IsNullOrEmpty(dbAlias))
        {
            dbAlias = logger.DbAlias;
        }

        // The connection is lent only for the init call and is returned in finally even when init
        // throws; after an exception the prefix is not registered.
        OZConnection conn = null;
        try
        {
            if (false == OZString.IsNullOrEmpty(dbAlias))
                conn = ServerContext.ConnectionManager.GetConnectionByAlias(dbAlias);

            if (null != initializeMethod)
                initializeMethod.Invoke(udlObj, new object[] { conn, this.m_log });
            else
                logger.Init(conn, this.m_log);
        }
        catch (Exception e)
        {
            m_log.Error(prefix,
                "Deactivated due to initialization error. ", e);
            return;
        }
        finally
        {
            if (null != conn) ServerContext.ConnectionManager.FreeConnectionByAlias(dbAlias, conn);
        }

        // For interface plug-ins udlMethod is null, and for attribute plug-ins logger is null, so
        // trace ends up calling exactly one of them.
        this.udlInfos[prefix] = new UDLInfo(dbAlias, udlObj, udlMethod, logger);
        m_log.Info(prefix, "Activated successfully.");
    }

    internal void TraceUDLUsage(oz.udl.IUserDefinedLogTarget target)
    {
        if (false == this.udlLoggerActivated) return;
        // Returns immediately and EndInvoke is never called, so errors surface only through the
        // catch inside trace.
        this.traceHandler.BeginInvoke(target, this.udlInfos["OZ_USER_DEFINED_LOG"] as UDLInfo, null, null);
    }

    internal void TraceMonitor(oz.udl.IMonitorLogTarget target)
    {
        if (false == this.monitorLoggerActivated) return;
        this.traceHandler.BeginInvoke(target, this.udlInfos["OZ_UDL_MONITOR"] as UDLInfo, null, null);
    }

    /// <summary>
    /// Borrows a fresh connection per call when the entry has an alias and frees it in finally. Any
    /// exception from the plug-in, including reflection's wrapped ones, is logged and dropped.
    /// </summary>
    private void trace(oz.udl.IUserDefinedLogTarget target, UDLInfo info)
    {
        if (null == info) return;

        OZConnection conn = null;
        try
        {
            if (false == OZString.IsNullOrEmpty(info.DbAlias))
                conn = ServerContext.ConnectionManager.GetConnectionByAlias(info.DbAlias);

            if (null != info.Logger)
                info.Logger.Trace(target, conn, this.m_log);
            if (null != info.TraceMethod)
                info.TraceMethod.Invoke(info.Instance, new object[] { target, conn, this.m_log });
        }
        catch (Exception e)
        {
            m_log.Error("Failed to call trace. ", e);
        }
        finally
        {
            if (null != conn) ServerContext.ConnectionManager.FreeConnectionByAlias(info.DbAlias, conn);
        }
    }
}
