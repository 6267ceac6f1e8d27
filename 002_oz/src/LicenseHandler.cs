/*
 * Loads the server license through a checker, turns its results and per-license attributes into
 * process-wide settings, and later limits report-viewer clients to the viewer types the license
 * allows. Check and CheckEx both call Initialize to build two static viewer lookup tables, run the
 * checker, and pick the license kind from the matched entry. Each attribute set's flags then go
 * into the server settings, the client counters and the static allowedViewers table.
 * allowViewerTypeLicenseCheck only reads that table, so if it runs before either check the table
 * is empty and every viewer passes. When the license file is missing, both checks fall back to an
 * expiry date kept in the Windows registry, and all of this state is static and shared by every
 * caller.
 */
using System;
using System.Collections;
using Microsoft.Win32;

using oz.util;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.version;
using LicenseTypeManager = zWjZ;
using ClientEnvironment = oz.framework.cp.message.OZEnvironment;
using LicenseKind = OZLicenseTarget;
using LicenseAttributes = oz.framework.license.OZLicenseInfo;
using ClientLicenseInfo = ViewerLicenseChecker;
using ServerSettings = oz.server.OZService;
using LicenseException = OZLicenseCheckException;
using LicenseManager = oz.script.LicenseInfo;

/// <summary>
/// Holds no instance state: every member is static, so the tables and client counters filled by one
/// check are seen by every later call in the process.
/// </summary>
class LicenseHandler
{
	/// <summary>
	/// Shared logger; Check and CheckEx also hand it to the checker through the info dictionary
	/// under the key OZLOG.
	/// </summary>
	private static readonly OZLog log = OZLogManager.GetLogger( "LicenseHandler");

	// 2. allowed viewer type
	private static Hashtable viewerTypeIds = new Hashtable( );
	/// <summary>
	/// Reverse of viewerTypeIds, from numeric client type id to display name; it is read only to
	/// build the error message in allowViewerTypeLicenseCheck.
	/// </summary>
	private static Hashtable viewerTypeNames = new Hashtable( );
	/// <summary>
	/// Maps a numeric viewer id to the lower-cased name it was listed under; entries are only ever
	/// added in the shown code, so repeated checks accumulate ids rather than replace them.
	/// </summary>
	private static Hashtable allowedViewers = new Hashtable( );
	/// <summary>
	/// Guards Initialize so both lookup tables are filled once per process, however many checks
	/// run.
	/// </summary>
	private static bool initialized = false;

	// 3. client
	private static ClientLicenseInfo clientInfo = new ClientLicenseInfo( );


	// ========================================================================
	// ==
	// == section 1. interface methods
	// ==
	// ========================================================================
    public static ClientLicenseInfo ClientInfo
    {
        // Returns the shared client counter object that SetMaxClient fills, not a copy.
        get { return clientInfo; }
    }

    /// <summary>
    /// Exposes the live allowedViewers table, so callers see ids added by later checks.
    /// </summary>
    public static Hashtable AllowRviewerHash
    {
        // Same table that allowViewerTypeLicenseCheck tests against; an empty table there means no
        // viewer restriction.
        get { return allowedViewers; }
    }

    // == section 1-1. license chk 
	/**
	 * 1. XML Chk
	 * 2. XML attrs -> SetLicenseKind
	 * 3. XML attrs -> Client cnt
	 */

	// -----------------
	// -- Initialize
	// -----------------
	private static void Initialize( )
	{
        // The flag is set before the tables are filled, so a second call returns at once even
        // though the maps are already complete.
        if (!initialized)
        {
            // Keys are stored lower-case because every lookup trims and lower-cases the license
            // entry first, which makes names like "ActiveX" or " activex " in the license match.
            initialized = true;
            // -----------------
            // -- allowedVirerMap
            // -----------------
            viewerTypeIds["ActiveX".ToLower( )] = Convert.ToInt32(ClientType.ReportViewer);
			// Several names share one id: "activex" and "exe" both map to the ReportViewer id, and
			// "iphone" and "ios" both map to the ApplicationDesigner id, so allowing either name
			// allows the same client type.
			viewerTypeIds["EXE".ToLower( )] = Convert.ToInt32(ClientType.ReportViewer);
			viewerTypeIds["Applet".ToLower( )] = Convert.ToInt32(ClientType.Scheduler);
			viewerTypeIds["WPF".ToLower( )] = Convert.ToInt32(ClientType.RVIEWER_TYPE_WPF);
			viewerTypeIds["Silverlight".ToLower( )] = Convert.ToInt32(ClientType.RVIEWER_TYPE_SILVERLIGHT);
			viewerTypeIds["Flash".ToLower( )] = Convert.ToInt32(ClientType.ReportDesigner);
			viewerTypeIds["Android".ToLower( )] = Convert.ToInt32(ClientType.QueryDesigner);
			viewerTypeIds["iPhone".ToLower( )] = Convert.ToInt32(ClientType.ApplicationDesigner);
			viewerTypeIds["iOS".ToLower( )] = Convert.ToInt32(ClientType.ApplicationDesigner);
			viewerTypeIds["HTML".ToLower( )] = Convert.ToInt32(ClientType.RVIEWER_TYPE_HTML);
			viewerTypeIds["WinRT".ToLower( )] = Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT);
			
			// The Unknown id gets the name "NONE"; allowViewerTypeLicenseCheck returns before
			// reaching the message for that id, so this name is not shown by the shown code.
			viewerTypeNames[Convert.ToInt32(ClientType.Unknown)] = "NONE";
			viewerTypeNames[Convert.ToInt32(ClientType.ReportViewer)] = "ActiveX";
			// This assignment replaces the "ActiveX" name written on the previous line, so the
			// message for a ReportViewer id reads "EXE".
			viewerTypeNames[Convert.ToInt32(ClientType.ReportViewer)] = "EXE";
			viewerTypeNames[Convert.ToInt32(ClientType.Scheduler)] = "Applet";
			viewerTypeNames[Convert.ToInt32(ClientType.RVIEWER_TYPE_WPF)] = "WPF";
			viewerTypeNames[Convert.ToInt32(ClientType.RVIEWER_TYPE_SILVERLIGHT)] = "Silverlight";
			viewerTypeNames[Convert.ToInt32(ClientType.ReportDesigner)] = "Flash";
			viewerTypeNames[Convert.ToInt32(ClientType.QueryDesigner)] = "Android";
			// Only "iOS" is stored for the ApplicationDesigner id, although both "iphone" and
			// "ios" map to it in viewerTypeIds.
			viewerTypeNames[Convert.ToInt32(ClientType.ApplicationDesigner)] = "iOS";
			viewerTypeNames[Convert.ToInt32(ClientType.RVIEWER_TYPE_HTML)] = "HTML";	
			viewerTypeNames[Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT)] = "WinRT";	
		}
	}

	// There is no effect when it is not reportViewer.
	// Then just return.
	//
	// -----------------
	// -- 2. allow viewer type license check
	// -----------------
    public static void allowViewerTypeLicenseCheck(ClientEnvironment env)
    {
        // Builds the lookup tables if no check has run yet, so the name lookup in the error
        // message has data.
        Initialize();

        // Only the ReportViewer client type is filtered; any other client type passes without a
        // check.
        if (env.CurrentClientType != ClientType.ReportViewer) {
            return;
        }

        // An empty table means the license listed no recognised viewer, and that is treated as
        // "all viewers allowed" rather than "none".
        if (allowedViewers.Count == 0) {
            return;
        }

        // Clients that report the Unknown viewer id are let through.
        if (env.RVIEWER_TYPE == Convert.ToInt32(ClientType.Unknown)) {
            return;
        }
        // Keys are boxed ints, as stored by the casts in Check and CheckEx, so the int
        // RVIEWER_TYPE matches by value. If the id has no entry in viewerTypeNames, the lookup
        // yields null and the message simply omits the name.
        if (!allowedViewers.ContainsKey(env.RVIEWER_TYPE)) {
            throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_NOT_SUPPORTED, "The " + viewerTypeNames[env.RVIEWER_TYPE] + " Viewer does not have a license.");
        }
    }

	
	/**
	 * 	01. XML Chk
	 *	02. XML attrs -> SetLicenseKind
	 *	03. XML attrs -> Client cnt
	 */
    public static String Check(string fileName, string name, string version, IDictionary info)
    {
        // Lookup tables must exist before the ALLOW-* lists below are matched against
        // viewerTypeIds.
        Initialize();

        try {
            // Registers the file, name and version with the shared license info before checking,
            // because the attribute loops below read LicenseManager.LicenseAttributes, which this
            // state supplies.
            LicenseManager.Set(fileName, name, version);

            // A fresh checker is made per call. Any LicenseException it throws is caught below,
            // where a missing-file error can fall back to the registry.
            LicenseChecker checker = new LicenseChecker();
            // A null argument gets a private Hashtable, so the version keys added below are not
            // visible to that caller; a non-null dictionary passed by the caller is modified in
            // place.
            if (info == null) {
                info = new Hashtable();
            }
            // for report entry serial version checking
            info["MAJOR_VERSION"] = ServerVersion.Major;
            // Major, minor and full server version are passed so the checker can compare them with
            // the version recorded in each license entry.
            info["MINOR_VERSION"] = ServerVersion.Minor;
            info["VERSION"]       = ServerVersion.Version;

            // license error log
            info["OZLOG"] = log;

            // Result grid: row 0 holds an error message per candidate, or null when that candidate
            // passed, and row 1 holds the matched key entry; columns are candidates, hence
            // GetLength(1) below.
            string[,] retVal;
            retVal = checker.Check(fileName, name, version, info);

            // Becomes true once any column passes; one passing column is enough for the whole
            // check to succeed.
            bool flag = false;
            // Holds only the last failing column's message, because each later failure overwrites
            // it.
            string Errmsg = string.Empty;

            for (int i = 0; i < retVal.GetLength(1); i++) {
                // A null message means this column passed, so its key entry decides the license
                // kind and its attributes are applied.
                if (retVal[0, i] == null) {
                    string keyEntry = retVal[1, i];

                    // The special entry is compared without case; every other entry must begin
                    // with the product name, whose remaining suffix picks the kind.
                    if (!OZString.EqualsIgnoreCase(keyEntry, "OZ-SERVER-FRAMEWORK-SPECIAL")) {
                        // Strips the product name prefix: for name "SRV" an entry "SRV-REPORT"
                        // leaves "-REPORT" and "SRV" leaves "". An entry shorter than name would
                        // make Substring throw ArgumentOutOfRangeException, which the
                        // LicenseException handler below does not catch.
                        keyEntry = retVal[1, i].Substring(name.Length);

                        // Empty suffix means the plain product entry, which becomes the Standard
                        // kind with an empty qualifier.
                        if (keyEntry.Equals("")) {
                            if (log.IsDebugEnabled) {
                                log.Debug("LicenseHandler :" + LicenseKind.Standard + ", " + keyEntry);
                            }
                            LicenseTypeManager.SetLicenseType(LicenseKind.Standard, keyEntry);
                        }
                        else if (keyEntry.Equals("-REPORT")) {
                            if (log.IsDebugEnabled) {
                                log.Debug("LicenseHandler :" + LicenseKind.Report + ", REPORT");
                            }
                            LicenseTypeManager.SetLicenseType(LicenseKind.Report, "REPORT");
                        }
                        else if (keyEntry.Equals("-APPLICATION")) {
                            if (log.IsDebugEnabled) {
                                log.Debug("LicenseHandler :" + LicenseKind.Application + ", APPLICATION");
                            }
                            LicenseTypeManager.SetLicenseType(LicenseKind.Application, "APPLICATION");
                        }
                    }
                    else {
                        // For the special entry the kind comes from FOR-ALLOW on the attribute
                        // sets, in order. A set without FOR-ALLOW sets Standard and the loop goes
                        // on, so a later set may still choose REPORT or APPLICATION. The first set
                        // that has FOR-ALLOW decides the kind and stops the loop.
                        foreach (LicenseAttributes attrs in LicenseManager.LicenseAttributes) {
                            object forAllow = attrs.Attributes["FOR-ALLOW"];
                            if (forAllow == null) {
                                // keyEntry here is the whole special entry, because the prefix
                                // strip above runs only in the other branch.
                                log.Debug("LicenseHandler :" + LicenseKind.Standard + ", " + keyEntry);
                                LicenseTypeManager.SetLicenseType(LicenseKind.Standard, "");
                            }
                            else {
                                if (OZString.EqualsIgnoreCase("REPORT", forAllow.ToString())) {
                                    log.Debug("LicenseHandler :" + LicenseKind.Report + ", REPORT");
                                    LicenseTypeManager.SetLicenseType(LicenseKind.Report, "REPORT");
                                    break;
                                }
                                else if (OZString.EqualsIgnoreCase("APPLICATION", forAllow.ToString())) {
                                    log.Debug("LicenseHandler :" + LicenseKind.Application + ", APPLICATION");
                                    LicenseTypeManager.SetLicenseType(LicenseKind.Application, "APPLICATION");
                                    break;
                                }
                                else {
                                    // An unrecognised FOR-ALLOW value still ends the loop, with
                                    // the Standard kind.
                                    log.Debug("LicenseHandler :" + LicenseKind.Standard + ", " + keyEntry);
                                    LicenseTypeManager.SetLicenseType(LicenseKind.Standard, "");
                                    break;
                                }
                            }
                        }
                    }

                    // Runs once per passing column and walks every attribute set. Flags assigned
                    // to ServerSettings are overwritten by each set, so the last set wins.
                    // MonitorFlags and allowedViewers only ever gain values, so they collect
                    // across sets.
                    foreach (LicenseAttributes attrs in LicenseManager.LicenseAttributes) {
                        // 1. ALLOW-VIEWER
                        string allowedViewList = attrs["ALLOW-VIEWER"];

                        if (allowedViewList != null && !"".Equals(allowedViewList)) {
                            // Comma-separated list; for example "ActiveX, HTML, Foo" adds the
                            // ReportViewer and HTML ids and skips "foo", which has no entry in
                            // viewerTypeIds.
                            foreach (string eachViewer in OZString.Split(allowedViewList, ",")) {
                                string eachViewerLowerCase = eachViewer.Trim( ).ToLower( );

                                if (viewerTypeIds.ContainsKey(eachViewerLowerCase)) {
                                    int viewerId = (int) viewerTypeIds[eachViewerLowerCase];
                                    // Indexer assignment rather than Add, so a viewer listed twice
                                    // or by two aliases replaces the entry instead of throwing.
                                    allowedViewers[viewerId] = eachViewerLowerCase;
                                }
                            }
                        }

                        // 3. MAX-CLIENT (only Count)
                        SetMaxClient(attrs);

                        // 4. allowWeb / useServerBind
                        bool allowWeb = attrs.UseWebService;

                        // Both values are read first; the web-service flag is written only after
                        // server bind and eForm, a few lines down.
                        bool useServerBind = attrs.ServerBind;
                        ServerSettings.UseServerBind = useServerBind;

                        // 5. useEform
                        bool useEForm = attrs.UseEform;
                        ServerSettings.UseEform = useEForm;

                        ServerSettings.UseWebService = allowWeb;

                        // Only a case-insensitive "true" sets bit 1 of MonitorFlags. The bit is
                        // OR-ed in and never cleared in this code, so one set with the attribute
                        // is enough.
                        string useSubMonitor = attrs.UseSubMonitor;
                        if (useSubMonitor != null && OZString.EqualsIgnoreCase("true", useSubMonitor)) {
                            LicenseState.MonitorFlags |= 1;
                        }

                        // 6. RequestURI
                        if (!OZSystem.IsBareServer && !OZSystem.IsDaemon) {
                            // Request URI is applied only when the process is neither a bare
                            // server nor a daemon. It is trimmed, and "any" in any case becomes an
                            // empty string.
                            ServerSettings.RequestURI = attrs.REQUESTURI;
                            if (ServerSettings.RequestURI != null) {
                                ServerSettings.RequestURI = ServerSettings.RequestURI.Trim( );
                            }
                            // The check runs after trimming, so " Any " from the license also
                            // becomes "".
                            if (OZString.EqualsIgnoreCase("any", ServerSettings.RequestURI)) {
                                ServerSettings.RequestURI = "";
                            }
                        }

                        // 8. OZR Memory Merge Limit
                        ServerSettings.OZRLimitCount= OZString.ParseInt(attrs["OZR-LIMIT-COUNT"], 0);

                        // 9. Dialogly-Flow
                        ServerSettings.UseDialogueFlow= attrs.UseDIAOGUEFLOW;
                        // These four feature switches are copied straight from the attribute set
                        // with no parsing here.
                        ServerSettings.UseHandWriting= attrs.UseHANDWRITING;
                        ServerSettings.UseBraille= attrs.UseBRAILLE;
                        ServerSettings.UseMultiScreenChat = attrs.UseMultiScreenChat;

                        // 10. ALLOW-DIALOGUEFLOW
                        string allowedDialogly = attrs["ALLOW-DIALOGUEFLOW"];

                        // Viewers named for dialogue flow go into the same allowedViewers table as
                        // ALLOW-VIEWER, so listing a viewer here also lets it pass
                        // allowViewerTypeLicenseCheck.
                        if (allowedDialogly != null && !"".Equals(allowedDialogly)) {
                            foreach (string eachViewer in OZString.Split(allowedDialogly, ",")) {
                                string eachViewerLowerCase = eachViewer.Trim( ).ToLower( );

                                if (viewerTypeIds.ContainsKey(eachViewerLowerCase)) {
                                    int viewerId = (int) viewerTypeIds[eachViewerLowerCase];
                                    allowedViewers[viewerId] = eachViewerLowerCase;
                                }
                            }
                        }

                        // 11. ALLOW-HANDWRITING
                        string allowedHandWriting = attrs["ALLOW-HANDWRITING"];

                        // Handwriting viewers are merged the same way, into the one shared allowed
                        // table.
                        if (allowedHandWriting != null && !"".Equals(allowedHandWriting)) {
                            foreach (string eachViewer in OZString.Split(allowedHandWriting, ",")) {
                                string eachViewerLowerCase = eachViewer.Trim( ).ToLower( );

                                if (viewerTypeIds.ContainsKey(eachViewerLowerCase)) {
                                    int viewerId = (int) viewerTypeIds[eachViewerLowerCase];
                                    allowedViewers[viewerId] = eachViewerLowerCase;
                                }
                            }
                        }
                    }

                    flag = true;
                }
                else {
                    // A failing column only records its message; later columns are still examined,
                    // and a passing one still wins.
                    Errmsg = retVal[0, i];
                }
            }

            // Null signals success. Otherwise the caller gets the last error message, and a grid
            // with no columns yields string.Empty.
            return flag ? null : Errmsg;
		}
		catch ( LicenseException ex ) {
            // Only a missing license file may fall back to the registry; any other license error
            // is logged and returned as text.
            if (ex.ErrorCode == OZErrorCode.MDUL_LICENSE_FILENOTFOUND) {
                // The registry fallback succeeds only when both stored values exist and the
                // decoded expiry date is not yet past.
                if (IsRegistryLicenseValid( )) {
                    // With no file, a single synthetic attribute set is built with web service,
                    // ClearQuest and server bind switched on, and it replaces the shared attribute
                    // list.
                    LicenseAttributes[] du = new LicenseAttributes[1];
					du[0] = new LicenseAttributes( "OZ-SERVER-FRAMEWORK-.NET" );
					du[ 0].Attributes["USE-WEBSERVICE"] = "TRUE";
					du[ 0].Attributes["USE-CLEARQUEST"] = "TRUE";
					du[ 0].Attributes["USE-SERVERBIND"] = "TRUE";
					// Replacing the shared list means later readers of
					// LicenseManager.LicenseAttributes see only this synthetic set.
					LicenseManager.LicenseAttributes = du;
					
					// The registry fallback always runs as the Standard kind.
					LicenseTypeManager.SetLicenseType( LicenseKind.Standard, "");
					
					// Only the ALLOW-VIEWER step is repeated here; SetMaxClient and the
					// ServerSettings assignments from the main path are not run on this path.
					foreach ( LicenseAttributes attrs in LicenseManager.LicenseAttributes ) {
						// 1. ALLOW-VIEWER
						string allowedViewList = attrs["ALLOW-VIEWER"];
						
						if ( allowedViewList != null && !"".Equals( allowedViewList ) ) {
							foreach (string eachViewer in OZString.Split(allowedViewList, ",")) {
								string eachViewerLowerCase = eachViewer.Trim().ToLower();
								if ( viewerTypeIds.ContainsKey(eachViewerLowerCase) ) {
									int viewerId = (int)viewerTypeIds[eachViewerLowerCase];
									allowedViewers[viewerId] = eachViewerLowerCase;
								}
							}
						}
					}
                    // Null means success, as on the normal path.
                    return null;
                }
                else {
                    // The full exception text, not just its message, is both logged and returned.
                    String message = ex.ToString( );
					log.Error( message );
					return message;
                }
			}
            else {
                String message = ex.ToString( );
				log.Error( message );
				return message;
            }
		}
	}

    /// <summary>
    /// Follows the same flow as Check, with two differences: any exception from the checker call is
    /// returned as its message, and the attribute loop below does not read ALLOW-VIEWER.
    /// </summary>
    public static String CheckEx(string fileName, string name, string version, IDictionary info)
    {
        // Builds the shared lookup tables before the ALLOW-* lists are matched.
        Initialize();

        try {
            // Registers file, name and version so the attribute loops below have data to read.
            LicenseManager.Set(fileName, name, version);

            LicenseChecker checker = new LicenseChecker();
            // A null argument is replaced by a private map; a caller's non-null dictionary gets
            // the version and log entries written into it.
            if (info == null) {
                info = new Hashtable();
            }
            // for report entry serial version checking
            info["MAJOR_VERSION"] = ServerVersion.Major;
            info["MINOR_VERSION"] = ServerVersion.Minor;
            info["VERSION"]       = ServerVersion.Version;

            // license error log
            info["OZLOG"] = log;

            string[,] retVal;
            // This inner catch takes every exception from the checker, including LicenseException,
            // so the outer handler and its registry fallback are reached only by failures outside
            // this call, such as in LicenseManager.Set.
            try {
                retVal = checker.Check(fileName, name, version, info);
            }
            catch (Exception e) {
                // Only the exception message is returned here, and nothing is logged.
                return e.Message;
            }

            bool flag = false;
            string Errmsg = string.Empty;

            // Same grid walk as Check: row 0 is the error or null, row 1 the key entry, one column
            // per candidate.
            for (int i = 0; i < retVal.GetLength(1); i++) {
                if (retVal[0, i] == null) {
                    string keyEntry = retVal[1, i];

                    if (!OZString.EqualsIgnoreCase(keyEntry, "OZ-SERVER-FRAMEWORK-SPECIAL")) {
                        // Same prefix strip as Check; an entry shorter than name throws
                        // ArgumentOutOfRangeException.
                        keyEntry = retVal[1, i].Substring(name.Length);

                        if (keyEntry.Equals("")) {
                            if (log.IsDebugEnabled) {
                                log.Debug("LicenseHandler :" + LicenseKind.Standard + ", " + keyEntry);
                            }
                            LicenseTypeManager.SetLicenseType(LicenseKind.Standard, keyEntry);
                        }
                        else if (keyEntry.Equals("-REPORT")) {
                            if (log.IsDebugEnabled) {
                                log.Debug("LicenseHandler :" + LicenseKind.Report + ", REPORT");
                            }
                            LicenseTypeManager.SetLicenseType(LicenseKind.Report, "REPORT");
                        }
                        else if (keyEntry.Equals("-APPLICATION")) {
                            if (log.IsDebugEnabled) {
                                log.Debug("LicenseHandler :" + LicenseKind.Application + ", APPLICATION");
                            }
                            LicenseTypeManager.SetLicenseType(LicenseKind.Application, "APPLICATION");
                        }
                    }
                    else {
                        // Same FOR-ALLOW rule as Check: sets without the attribute give Standard
                        // and the loop goes on, and the first set that has it decides the kind and
                        // stops.
                        foreach (LicenseAttributes attrs in LicenseManager.LicenseAttributes) {
                            object forAllow = attrs.Attributes["FOR-ALLOW"];
                            if (forAllow == null) {
                                log.Debug("LicenseHandler :" + LicenseKind.Standard + ", " + keyEntry);
                                LicenseTypeManager.SetLicenseType(LicenseKind.Standard, "");
                            }
                            else {
                                if (OZString.EqualsIgnoreCase("REPORT", forAllow.ToString())) {
                                    log.Debug("LicenseHandler :" + LicenseKind.Report + ", REPORT");
                                    LicenseTypeManager.SetLicenseType(LicenseKind.Report, "REPORT");
                                    break;
                                }
                                else if (OZString.EqualsIgnoreCase("APPLICATION", forAllow.ToString())) {
                                    log.Debug("LicenseHandler :" + LicenseKind.Application + ", APPLICATION");
                                    LicenseTypeManager.SetLicenseType(LicenseKind.Application, "APPLICATION");
                                    break;
                                }
                                else {
                                    log.Debug("LicenseHandler :" + LicenseKind.Standard + ", " + keyEntry);
                                    LicenseTypeManager.SetLicenseType(LicenseKind.Standard, "");
                                    break;
                                }
                            }
                        }
                    }

                    // No ALLOW-VIEWER step here, so allowedViewers gains ids only from the
                    // dialogue-flow and handwriting lists below.
                    foreach (LicenseAttributes attrs in LicenseManager.LicenseAttributes) {
                        // 3. MAX-CLIENT (only Count)
                        SetMaxClient(attrs);

                        // 4. allowWeb / useServerBind
                        bool allowWeb = attrs.UseWebService;

                        bool useServerBind = attrs.ServerBind;
                        ServerSettings.UseServerBind = useServerBind;

                        // 5. useEform
                        bool useEForm = attrs.UseEform;
                        ServerSettings.UseEform = useEForm;

                        ServerSettings.UseWebService = allowWeb;

                        // Bit 1 of MonitorFlags is set only on a case-insensitive "true", and it
                        // is never cleared here.
                        string useSubMonitor = attrs.UseSubMonitor;
                        if (useSubMonitor != null && OZString.EqualsIgnoreCase("true", useSubMonitor)) {
                            LicenseState.MonitorFlags |= 1;
                        }

                        // 6. RequestURI
                        if (!OZSystem.IsBareServer && !OZSystem.IsDaemon) {
                            // Same request URI rule as Check: trimmed, with "any" becoming an
                            // empty string, and applied only outside bare-server and daemon modes.
                            ServerSettings.RequestURI = attrs.REQUESTURI;
                            if (ServerSettings.RequestURI != null) {
                                ServerSettings.RequestURI = ServerSettings.RequestURI.Trim( );
                            }
                            if (OZString.EqualsIgnoreCase("any", ServerSettings.RequestURI)) {
                                ServerSettings.RequestURI = "";
                            }
                        }

                        // 8. OZR Memory Merge Limit
                        ServerSettings.OZRLimitCount= OZString.ParseInt(attrs["OZR-LIMIT-COUNT"], 0);

                        // 9. Dialogly-Flow
                        ServerSettings.UseDialogueFlow= attrs.UseDIAOGUEFLOW;
                        ServerSettings.UseHandWriting= attrs.UseHANDWRITING;
                        ServerSettings.UseBraille= attrs.UseBRAILLE;
                        ServerSettings.UseMultiScreenChat = attrs.UseMultiScreenChat;

                        // 10. ALLOW-DIALOGUEFLOW
                        string allowedDialogly = attrs["ALLOW-DIALOGUEFLOW"];

                        // Dialogue-flow viewers go into the shared allowed table, which
                        // allowViewerTypeLicenseCheck reads.
                        if (allowedDialogly != null && !"".Equals(allowedDialogly)) {
                            foreach (string eachViewer in OZString.Split(allowedDialogly, ",")) {
                                string eachViewerLowerCase = eachViewer.Trim( ).ToLower( );

                                if (viewerTypeIds.ContainsKey(eachViewerLowerCase)) {
                                    int viewerId = (int) viewerTypeIds[eachViewerLowerCase];
                                    allowedViewers[viewerId] = eachViewerLowerCase;
                                }
                            }
                        }

                        // 11. ALLOW-HANDWRITING
                        string allowedHandWriting = attrs["ALLOW-HANDWRITING"];

                        // Handwriting viewers are merged into the same table.
                        if (allowedHandWriting != null && !"".Equals(allowedHandWriting)) {
                            foreach (string eachViewer in OZString.Split(allowedHandWriting, ",")) {
                                string eachViewerLowerCase = eachViewer.Trim( ).ToLower( );

                                if (viewerTypeIds.ContainsKey(eachViewerLowerCase)) {
                                    int viewerId = (int) viewerTypeIds[eachViewerLowerCase];
                                    allowedViewers[viewerId] = eachViewerLowerCase;
                                }
                            }
                        }
                    }

                    flag = true;
                }
                else {
                    // Only the last failing column's message is kept, and a later passing column
                    // still overrides it.
                    Errmsg = retVal[0, i];
                }
            }
            // Null on any passing column; otherwise the last error, or string.Empty when the grid
            // has no columns.
            return flag ? null : Errmsg;
		}
		catch ( LicenseException ex ) {
            // Only a missing-file error tries the registry; other license errors are logged and
            // returned as text.
            if (ex.ErrorCode == OZErrorCode.MDUL_LICENSE_FILENOTFOUND) {
                // Returns null when the registry expiry date is still valid; otherwise the
                // exception text is logged and returned.
                if (IsRegistryLicenseValid( )) {
                    LicenseAttributes[] du = new LicenseAttributes[1];
					du[0] = new LicenseAttributes( "OZ-SERVER-FRAMEWORK-.NET" );
					du[ 0].Attributes["USE-WEBSERVICE"] = "TRUE";
					du[ 0].Attributes["USE-CLEARQUEST"] = "TRUE";
					du[ 0].Attributes["USE-SERVERBIND"] = "TRUE";
                    return null;
                }
                else {
                    String message = ex.ToString( );
					log.Error( message );
					return message;
                }
			}
            else {
                String message = ex.ToString( );
				log.Error( message );
				return message;
            }
		}
	}

	// -----------------
	// -- 3. setMaxClient
	// -----------------
    private static void SetMaxClient(LicenseAttributes attrs)
    {
        // Parses MAX-CLIENT as semicolon-separated KEY:VALUE pairs, for example "MOBILE:10;PC:5".
        // A null or empty value clears IsMaxClient. Because this runs once per attribute set, the
        // last set decides that flag.
        String maxClientAttr = attrs["MAX-CLIENT"];

        if (maxClientAttr != null && !"".Equals(maxClientAttr)) {
            // Any non-empty MAX-CLIENT marks the client limit as active, even if none of its keys
            // is recognised.
            clientInfo.IsMaxClient = true;

            String[] maxClientList = OZString.Split(maxClientAttr, ";");

            foreach (String eachMaxClientAttr in maxClientList) {
                // The key is compared without case. A pair with no colon leaves index 1 missing,
                // which the catch blocks below receive as an exception.
                String[] eachMaxClient = OZString.Split(eachMaxClientAttr, ":");
                // TOTAL is handled first, and its branch ends with a break, so pairs after TOTAL
                // in the list are skipped; in "PC:5;TOTAL:20;MOBILE:3" the MOBILE pair is never
                // read.
                if (OZString.EqualsIgnoreCase("TOTAL", eachMaxClient[0])) {
                    try {
                        // A valid number is stored as the total, and the iOS, Android, WinRT and
                        // ActiveX viewer ids are added only where IsExsit reports them absent.
                        clientInfo.TotalCnt = Convert.ToInt32(eachMaxClient[1]);

                        // When define MaxClient Total，強制新增iOS、Android、Win8、ActiveX viewerType
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ApplicationDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.QueryDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ReportViewer))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ReportViewer), "ActiveX");
                        }
                    }
                    catch (Exception) {
                        // UNLIMITED
                        clientInfo.TotalCnt = -1;
                        // When define MaxClient Total，強制新增iOS、Android、Win8、ActiveX viewerType
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ReportViewer), "ActiveX");
                    }
                    // Stops reading pairs once TOTAL is handled, whether its number parsed or not.
                    break;
                }
                else if (OZString.EqualsIgnoreCase("MOBILE", eachMaxClient[0])) {
                    try {
                        // MOBILE parses its count and adds the mobile viewer ids iOS and Android,
                        // plus WinRT, each only if absent.
                        clientInfo.MobileCnt = Convert.ToInt32(eachMaxClient[1]);
                        // When define MaxClient Mobile，強制新增iOS、Android viewerType
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ApplicationDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.QueryDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        }
                    }
                    catch (Exception) {
                        // UNLIMITED
                        clientInfo.MobileCnt = -1;
                        // When define MaxClient Mobile，強制新增iOS、Android viewerType
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ApplicationDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.QueryDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        }
                    }
                }
                else if (OZString.EqualsIgnoreCase("PC", eachMaxClient[0])) {
                    try {
                        // PC adds ActiveX without the IsExsit check that the other three viewers
                        // get.
                        clientInfo.PcCnt = Convert.ToInt32(eachMaxClient[1]);
                        // When define MaxClient PC，強制新增ActiveX viewerType
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ReportViewer), "ActiveX");
                        // When define MaxClient PC，強制新增iOS、Android viewerType
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ApplicationDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.QueryDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        }
                    }
                    catch (Exception) {
                        // UNLIMITED
                        clientInfo.PcCnt = -1;
                        // When define MaxClient PC，強制新增ActiveX viewerType
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ReportViewer), "ActiveX");
                        // When define MaxClient PC，強制新增iOS、Android viewerType
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ApplicationDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.QueryDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        }
                    }
                }
                else if (OZString.EqualsIgnoreCase("IOS", eachMaxClient[0])) {
                    try {
                        // Unlike TOTAL, MOBILE and PC, the single-platform keys treat only the
                        // literal "UNLIMITED" as -1. Any other non-number leaves the counter
                        // unchanged and adds no viewer.
                        clientInfo.IosCnt = Convert.ToInt32(eachMaxClient[1]);
                        // When define MaxClient iOS，強制新增iOS viewerType
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                    }
                    catch (Exception) {
                        // UNLIMITED
                        if (OZString.EqualsIgnoreCase("UNLIMITED", eachMaxClient[1])) {
                            clientInfo.IosCnt = -1;
                            // When define MaxClient iOS，強制新增iOS viewerType
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        }
                    }
                }
                else if (OZString.EqualsIgnoreCase("ANDROID", eachMaxClient[0])) {
                    try {
                        // ANDROID follows the IOS rule: a number sets the count and adds the
                        // Android viewer, while only "UNLIMITED" gives -1.
                        clientInfo.AndroidCnt = Convert.ToInt32(eachMaxClient[1]);
                        // When define MaxClient Android，強制新增Android viewerType
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                    }
                    catch (Exception) {
                        // UNLIMITED
                        if (OZString.EqualsIgnoreCase("UNLIMITED", eachMaxClient[1])) {
                            clientInfo.AndroidCnt = -1;
                            // When define MaxClient Android，強制新增Android viewerType
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        }
                    }
                }
                else if (OZString.EqualsIgnoreCase("WINRT", eachMaxClient[0])) {
                    try {
                        // WINRT follows the same rule: a number, or "UNLIMITED" giving -1, adds
                        // the WinRT viewer.
                        clientInfo.WinrtCnt = Convert.ToInt32(eachMaxClient[1]);
                        // When define MaxClient WinRT，強制新增WinRT viewerType
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                    }
                    catch (Exception) {
                        // UNLIMITED
                        if (OZString.EqualsIgnoreCase("UNLIMITED", eachMaxClient[1])) {
                            clientInfo.WinrtCnt = -1;
                            // When define MaxClient WinRT，強制新增WinRT viewerType
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        }
                    }
                }
                else if (OZString.EqualsIgnoreCase("ACTIVEX", eachMaxClient[0])) {
                    try {
                        // ACTIVEX adds ActiveX without a check, then iOS, Android and WinRT only
                        // if they are absent.
                        clientInfo.ActivexCnt = Convert.ToInt32(eachMaxClient[1]);
                        // When define MaxClient ActiveX，強制新增ActiveX viewerType
                        clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ReportViewer), "ActiveX");
                        // When define MaxClient ActiveX，強制新增iOS、Android viewerType
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ApplicationDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.QueryDesigner))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                        }
                        if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT))) {
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                        }
                    }
                    catch (Exception) {
                        // UNLIMITED
                        if (OZString.EqualsIgnoreCase("UNLIMITED", eachMaxClient[1])) {
                            clientInfo.ActivexCnt = -1;
                            // When define MaxClient ActiveX，強制新增ActiveX viewerType
                            clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ReportViewer), "ActiveX");
                            // When define MaxClient ActiveX，強制新增iOS、Android viewerType
                            if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.ApplicationDesigner))) {
                                clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.ApplicationDesigner), "iOS");
                            }
                            if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.QueryDesigner))) {
                                clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.QueryDesigner), "Android");
                            }
                            if (!clientInfo.IsExsit(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT))) {
                                clientInfo.AddAllowViewr(Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT), "WinRT");
                            }
                        }
                    }
                }
            }
        }
        else {
            // A missing or empty MAX-CLIENT turns the limit off, even if an earlier attribute set
            // had turned it on.
            clientInfo.IsMaxClient = false;
        }
    }

    /**
	 * 	Checks the fallback license stored in the registry.
	 */
    private static bool IsRegistryLicenseValid( )
    {
        // The fallback license lives under a fixed subkey of HKEY_LOCAL_MACHINE, and that subkey
        // is opened read-only.
        string licKey = "SOFTWARE\\JALTALIN\\OZ Server Framework .NET 7.0";
        RegistryKey licKey2 = Registry.LocalMachine.OpenSubKey( licKey, false );

        // A missing subkey, or either value missing or empty, means no fallback license.
        if ( licKey2 == null ) {
            return false;
        }
        
        object licFlag1 = licKey2.GetValue( "FO" );
        if ( licFlag1 == null ) {
            return false;
        }

        // The cast assumes the registry value is a string; a value of another registry type would
        // throw InvalidCastException here.
        string sReGenID = (string)licFlag1;

        object licFlag = licKey2.GetValue( "FC" );
        if ( licFlag == null ) {
            return false;
        }

        string sReGenDate = (string)licFlag;

        if ( OZString.IsNullOrEmpty( sReGenID ) || OZString.IsNullOrEmpty( sReGenDate ) )
        {
            return false;
        }

        // Both values are stored encoded in the registry and are decoded with the same key before
        // use.
        sReGenID = PC1Stream.Decrypt("ozlicense", sReGenID );
        sReGenDate = PC1Stream.Decrypt ("ozlicense", sReGenDate );

        // The decoded expiry date is recorded on LicenseChecker before validation, so it is set
        // even when the date has already passed.
        LicenseChecker.ExpireDate = sReGenDate ;

        // The result depends only on the decoded date; a date string that is not numeric makes
        // IsValidatedDate throw.
        return IsValidatedDate( sReGenDate );
    }

    /// <summary>
    /// Strips dashes and compares dates as yyyyMMdd integers, whose numeric order matches calendar
    /// order. The date is valid through the expiry day itself and fails from the next day.
    /// </summary>
    private static bool IsValidatedDate(String strDate)
    {
        // An empty string is rejected before any parsing.
        if (strDate.Length <= 0) {
            return false;
        }

        strDate = strDate.Replace("-", "");

        string CURR_DATE = System.DateTime.Now.ToString("yyyyMMdd");
        // A value that does not reduce to digits makes Convert.ToInt32 throw FormatException,
        // which is not caught in this method.
        int licExpireDate = Convert.ToInt32(strDate);
        int currDate = Convert.ToInt32(CURR_DATE);
        // Strictly greater, so on the expiry day itself the license still counts as valid.
        if (currDate > licExpireDate) {
            return false;
        }

        // This warning is written only on the valid path, recording the expiry date each time the
        // fallback is accepted.
        log.Warn(">>>>> License Expired date is " + strDate);
        return true;
	}
}
