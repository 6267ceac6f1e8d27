/*
 * Drives start-up and shutdown of the server's shared managers and holds the license flags.
 * Initialize must come first to create the mail and log managers; Activate then runs initialize
 * under a start-up mail packet and, on failure, records an error code on that packet before
 * rethrowing. Release clears the flag, uses reflection to release every private static
 * ConfigurationFile field except the log manager, then mails and releases the log manager last.
 * ReloadRepository rebuilds the adapter and security managers on demand, as SetBareRepositoryRoot
 * does after a root change.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Web;

using oz.framework.cp;
using oz.framework.cp.message;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.repositoryex.adapter;
using oz.framework.sap;
using oz.script.js;

using oz.util;
using oz.server;
using zWcZ = oz.server.AssemblyConfiguration;
using zMeZ = oz.server.VendorConfig;
using zKeZ = oz.dms.DBConnectionManager;
using zsgZ = OZUSLConfigurator;
using z9cZ = oz.framework.mid.OZCacheManager;
using zZcZ = oz.server.BindConfiguration;
using z1fZ = SchedulerManagerProperties;
using zbfZ = OZMonitorLoggerConfigurator;
using zifZ = ClientInfo;
using zngZ = UDLConfig;
using zqgZ = oz.framework.udr.OZUDRConfiguration;
using zQeZ = oz.server.DataSourceConfig;
using zSeZ = oz.platform.external.ExternalModuleEnvironment;
using zigZ = oz.platform.hm.Html5ManagerEnvironment;
using z6eZ = OZMailManager;
using z4fZ = oz.server.OZService;
using zSjZ = ConfigurationFile;
using zvfZ = oz.framework.version.ServerVersion;
using zzkZ = oz.framework.version.ServerVersion;
using zKjZ = OZLicenseTarget;

/// <summary>
/// Static holder for the server's managers. Activate builds them once, Release tears them down, and the
/// properties below hand them to the rest of the server.
/// </summary>
internal class zWjZ
{
	// ------------------------------------------------------- static member
	
	private static OZLog log = OZLogManager.GetLogger("Resource");

	/// <summary>
	/// Set at the end of initialize and cleared at the start of Release; Activate does nothing
	/// while it is true.
	/// </summary>
	private static bool initialized = false;

	// ------------------------------------------------------- static field

	private static OZLogManager logManager = null;
	private static OZRepositoryAdapter repository = null;
	private static zKfZ adapterManager = null;
	private static zKeZ connectionManager = null;
	private static oz.server.OZServer service = null;
	private static zbfZ monitorManager;
	private static z9cZ cacheManager = null;
	private static z1fZ sdmManager = null;
	private static SAPClientManager sapClientManager = null;
	private static zZcZ dataBindInfoManager;
	private static zifZ clientInfoManager;
	private static zWcZ assemblyManager = null;
	private static z4fZ initializer = null;
	/// <summary>
	/// Locked only by Release; the empty array serves just as the monitor object.
	/// </summary>
	private static readonly Object[] syncRoot = new Object[0];
	private static zMeZ vendorManager = null;
	private static zngZ udlManager = null;
	private static zmfZ securityManager = null;
	private static zQeZ dataSourceManager = null;
	private static zSeZ externalModuleManager = null;
	private static zsgZ uslManager;
	private static z6eZ mailManager = null;
	private static zqgZ udrManager = null;
	private static zigZ svgManager = null;
	/// <summary>
	/// Set by SetLicenseType and passed to OZFrameworkFactory.Init during initialize.
	/// </summary>
	private static zKjZ licenseType;
	/// <summary>
	/// Set by SetLicenseType for REPORT and MANAGER, and read through IsReport.
	/// </summary>
	public static bool x8WQ= false;
	/// <summary>
	/// Set by SetLicenseType for APPLICATION and MANAGER, and read through IsApplication.
	/// </summary>
	public static bool x9WQ;
	/// <summary>
	/// Used only in the debug message after frameworks are registered.
	/// </summary>
	private static string licenseName= string.Empty;
	
	// ------------------------------------------------------- static property
	
	internal static zifZ ClientInfoManager
	{
		get {return clientInfoManager;}
	}
	
	internal static zZcZ DataBindInfoManager
	{
		get {return dataBindInfoManager;}
	}
	
	internal static zWcZ AssemblyManager
	{
		get {return assemblyManager;}
	}
	
	internal static z9cZ CacheManager
	{
		get {return cacheManager;}
	}
	
	internal static zMeZ VendorManager
	{
		get {return vendorManager;}
	}
	
	internal static zKeZ ConnectionManager
	{
		get {return connectionManager;}
	}
	
	internal static OZLogManager LogManager
	{
		get {return logManager;}
	}
	
	internal static zsgZ USLManager
	{
		get { return uslManager; }
	}
	
	internal static zbfZ MonitorManager
	{
		get {return monitorManager;}
	}
	
	internal static oz.server.OZServer Service
	{
		get {return service;}
		// initialize resets this to null; a service assigned here afterwards is what
		// RestartService and KillService act on.
		set {service = value; }
	}

	internal static zmfZ SecurityManager
	{
		get { return securityManager; }
	}
	
	internal static SAPClientManager SAPClientManager
	{
		get { return sapClientManager; }
	}

	internal static z1fZ SDMManager
	{
		get { return sdmManager; }
	}

	internal static zngZ UDLManager
	{
		get {return udlManager;}
	}
	
	internal static OZRepositoryAdapter Repository2
	{
		get {return repository;}
	}

	internal static zKfZ AdapterManager
	{
		get {return adapterManager;}
	}

	internal static zQeZ DataSourceManager
	{
		get { return dataSourceManager; }
	}

	internal static zSeZ ExternalModuleManager
	{
		get { return externalModuleManager; }
	}

	internal static z6eZ MailManager
	{
		get {return mailManager;}
	}
	
	internal static zqgZ UDRManager
	{
		get {return udrManager;}
	}
	
	internal static zigZ SVGManager
	{
		get {return svgManager;}
	}
	
	// ------------------------------------------------------- static method
	
	internal static void Initialize()
	{
		// Must run before Activate. initialize calls logManager.setUserTypeLogging, and Activate prepares
		// and sends the start-up mail only when logManager is non-null. The mail manager is
		// created first so that OZLogManager can resolve a Mail.alias through zWjZ.MailManager.
		mailManager = new z6eZ();
		logManager = new OZLogManager();
	}
	private static void initialize()
	{
		// Constructed only for its side effects; the instance is not kept.
		new zvfZ(); // Loading OZ Product Version

		initializer = new z4fZ(); // class Initailize

		String hr = new String('*',80);
		log.Info(hr);

		log.Info("Start to boot OZ Server .NET");
		log.Info(hr);

		LogSystemInformation();

		// Uses the license type stored by SetLicenseType, so that call must come before Activate
		// for the right frameworks to register.
		int rs = OZFrameworkFactory.Init(licenseType);
		
		if (log.IsDebugEnabled)
		{
			log.Debug("Registered " + rs + " frameworks for " + licenseName);
		}

        if (log.IsDebugEnabled)
        {
            log.Debug("initializing resource manager");
        }

        // Order matters: externalModuleManager is built from assemblyManager, and repository is
        // read from the newly built adapter manager.
        assemblyManager = new zWcZ();
        vendorManager = new zMeZ();
        connectionManager = new zKeZ();
        uslManager = new zsgZ();

		try 
		{
			// A failure in the user-defined log output is only logged as a warning and does not
			// stop start-up.
			logManager.setUserTypeLogging();
			log.Debug("User Defined Logging Appender success.");
		} 
		catch ( Exception e ) 
		{
			log.Warn("User Defined Logging Appender error : " + e.Message, e);
		}

		adapterManager = new zKfZ();
		// repository always mirrors adapterManager.Adapter and is reassigned whenever the adapter
		// manager is rebuilt.
		repository = adapterManager.Adapter;

        // Any service set before this start-up is dropped here.
        service = null;
        cacheManager = new z9cZ();
        dataBindInfoManager = new zZcZ();
        sdmManager = new z1fZ();
        securityManager = new zmfZ();
        monitorManager = new zbfZ();
        sapClientManager = SAPClientManager.GetInstance();
        clientInfoManager = new zifZ();
        udlManager = new zngZ();
        udrManager = new zqgZ();
        dataSourceManager = new zQeZ();
        externalModuleManager = new zSeZ(assemblyManager);

        OZJSWrapper.Initialize();
        // The HTML5 manager is built from its config file when that file exists, and with the
        // other constructor otherwise.
        if (File.Exists(PathFinder.HTML5MNGConfigFileName))
        {
            svgManager = new zigZ();
        }
        else 
        {
            svgManager = new zigZ(new String('*', 80));
        }
		log.Info("OZ Server is ready to service");

		// Set only after every step has succeeded. If any step throws, the flag stays false and a
		// later Activate call runs initialize again from the start.
		initialized= true;
	}
	internal static void Activate()
	{
		// Once initialized is true, further calls do nothing.
		if (!initialized)
		{
			// g collects the start-up outcome; PrepareMail records the log position first so the
			// mail can attach the log written during this start.
			zcfZ g = new zcfZ();
			if(logManager != null)
				logManager.PrepareMail(g);

			try 
			{
				initialize();
			}
			catch (Exception e) 
			{
				OZErrorCode code = OZErrorCode.COMMON_RUNTIME_ERROR;
				// The error code comes from an ErrorCodeAttribute on the method that threw, when
				// one is present; otherwise it is the common runtime error code.
				Object[] attr = e.TargetSite == null ? null : (Object[]) e.TargetSite.GetCustomAttributes(typeof(ErrorCodeAttribute), true);
				if (attr != null && 0 < attr.Length) 
				{
					code = ((ErrorCodeAttribute) attr[0]).Code;
				}
				OZCPException oe = new OZCPException(code, e.Message, e);
				g.ServiceError = oe;
				// The original exception is rethrown; the wrapping OZCPException is stored only on
				// g for the mail.
				throw;
			}
			finally 
			{
				// The start-up mail is sent whether or not initialize succeeded; on failure the
				// error message is appended to the subject.
				if(logManager != null)
					logManager.SendMail(g,"OZ Server started. ");
			}
		}
    }

    internal static bool Initialized
	{
		get { return initialized; }
	}

	public static void Release()
	{
		lock(syncRoot)
		{
			zcfZ g = new zcfZ();
			if(logManager != null)
				logManager.PrepareMail(g);

			try 
			{
				log.Info("Shutting down oz server. ");
				
                // Cleared first, so a later Activate runs initialize again.
                initialized = false;

                // Every private static field is examined, so any field whose type is a
                // ConfigurationFile is released without being listed here.
                FieldInfo[] fi = typeof(zWjZ).GetFields(BindingFlags.Static|BindingFlags.NonPublic);

                foreach (FieldInfo fli in fi)
                {
                    Object fo = fli.GetValue(null);

                    // logManager is skipped so it can still send the stop mail in the finally
                    // block; it is released after that.
                    if (fo is zSjZ && fo != logManager)
                    {
                        zSjZ ro = (zSjZ)fo;
                        ro.Release();

                        // Each released field is set to null, so its property returns null until
                        // the next initialize.
                        fli.SetValue(null, null);
                    }
                }

				log.Info("Success to show down oz server. ");
			} 
			finally 
			{
				if(logManager != null)
					logManager.SendMail(g, "OZ Server stopped. ");
			}

			if(logManager != null)
				logManager.Release();

			// With logManager null, Initialize must run again before a later Activate can send
			// mail.
			logManager = null;
			System.GC.Collect();
		}
	}

	public static void RestartService()
	{
		log.Info("Received the request for restart the service.");
		// Without a service assigned through the Service property, the request is logged as an
		// error and ignored.
		if (service != null)
		{
			service.Restart();
			System.GC.Collect();
		}
		else
		{
			log.Error("Illegal OZ server state.");
		}
	}
	
	public static void KillService()
	{
		log.Info("Received the request for stopping the service.");
		if (service != null)
		{
			service.Stop();
		}
		else
		{
			log.Error("Illegal OZ server state.");
		}
	}

	private static void LogSystemInformation()
	{
		log.Info("OS Name                : " + OZSystem.OperatingSystemName);
		log.Info("OS Version             : " + OZSystem.OperatingSystemVersion);
		log.Info("OS Vendor              : " + OZSystem.OperatingSystemVendor);
		log.Info(".NET Framework Version : " + Environment.Version);
		log.Info("Hostname               : " + OZSystem.HostName);
		log.Info("CPU Count              : " + OZSystem.CPUCount);
		
		try
		{
			String[] ips = OZNetwork.GetSystemIPs();
			int i = 0;
			// The first address is printed before the loop; if the list is empty, ips[0] throws
			// and the catch logs that no address could be detected.
			log.Info("System IPs             : [" + OZString.GetOrdinal(i+1) + "] " + ips[i]);
			for (i = 1; i < ips.Length; i++) 
			{
				log.Info("                       : [" + OZString.GetOrdinal(i+1) + "] " + ips[i]);
			}
		}
		catch(Exception)
		{
			log.Info("System IPs             : Can not detect IP Address of this machine");
		}

		// The IIS details come from the current HTTP request and are logged only outside
		// bare-server and daemon modes.
		if(!OZSystem.IsBareServer && !OZSystem.IsDaemon)
		{
			NameValueCollection serverVars = HttpContext.Current.Request.ServerVariables;
			string s = serverVars.Get("SERVER_SOFTWARE");

            log.Info("IIS Server Version     : " + s);
                        
			log.Info("Running Path           : " + HttpContext.Current.Server.MapPath("."));
		}

		log.Info("  ------------------------------------------------  ");
		log.Info("  OZ Version Info.");
		log.Info("   OZ Server                : " + zzkZ.Version);
		log.Info("  ------------------------------------------------  ");
		log.Info("   OZ Common Protocol"); // war, C/S Packet
		log.Info("      Protocol              : " + 2007);
		log.Info("   OZ DataModule"); // DataModule Packet
		log.Info("      Streaming Protocol    : " + OZDSProtocolVersion.Streaming);
		log.Info("  ------------------------------------------------  ");
		if (!OZSystem.IsBareServer) 
		{
			log.Info("  License expiration date   : " + LicenseChecker.ExpireDate);
		}
		log.Info("");
		log.Info("This product includes OZ Hypersonic SQL(C# version).");
		log.Info("");
		log.Info("");
		log.Info("This product includes software developed by the"); // Because of including apache source.
		log.Info("Apache Software Foundation (http://www.apache.org/).");
		log.Info("");

		if(log.IsDebugEnabled)
		{
			log.Debug("codebase : " + Assembly.GetExecutingAssembly().CodeBase);
		}
	}

    public static bool IsReport { get { return x8WQ; } }
    public static bool IsApplication { get { return x9WQ; } }

    public static void SetLicenseType(zKjZ type,string licenseString) 
    {
        licenseType = type;
        // For example, MANAGER sets both flags, and the name becomes ALL-PRODUCTS below; REPORT
        // sets only the report flag and keeps licenseString as the name; any other value leaves
        // the flags unchanged.
        switch (type)
        {
            case zKjZ.MANAGER:
                x9WQ = true;
			    x8WQ = true;
			    break;
            case zKjZ.APPLICATION:
                x9WQ = true;
                licenseName = licenseString;
			    break;
            case zKjZ.REPORT:
                x8WQ = true;
                licenseName = licenseString;
			    break;
        }

        // Flags are never reset, so APPLICATION followed by REPORT also ends with both set and the
        // name ALL-PRODUCTS.
        if (x9WQ && x8WQ) 
        {
            licenseName = "ALL-PRODUCTS";
        }
    }

    internal static void ReloadRepository() 
    {
        ReloadRepository(null);
    }

    /// <summary>
    /// The session is passed only to the old adapter manager's Release; both managers are then
    /// recreated and repository points at the new adapter. Both must already exist, so this may
    /// only run after initialize.
    /// </summary>
    internal static void ReloadRepository(Object session) 
    {
        adapterManager.Release(session);
        securityManager.Release();

        // Reallocation
        securityManager = new zmfZ();

        adapterManager = new zKfZ();
        repository = adapterManager.Adapter;
    }
}
