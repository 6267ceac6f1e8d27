/*
 * Holds constants and file paths shared by the server, most of them configuration files under one
 * directory. The directory is chosen once, when the type is initialised, from
 * OZSystem.IsBareServer: "config" for a bare server and "conf" otherwise. The paths keep the
 * %OZ_HOME% token exactly as written, and nothing here expands it.
 */
using oz.util;

internal sealed class zFjZ
{
	internal const int SERVER_END_OK = 8003;
	internal const string LICENSE_PATH_DEFAULT = "%OZ_HOME%/license/ozlicense.xml";
	internal const string OZ_PRODUCT_KEY = "ozproductkey.xml";
	internal const string GET_ITEM = "get_item";

	/// <summary>
	/// Captured once at type initialisation, so later changes to the process's current directory
	/// are not seen.
	/// </summary>
	internal static readonly string CURRENT_WEB_APP_DIR = System.Environment.CurrentDirectory;

	/// <summary>
	/// Must stay declared above the paths built from it: static readonly fields are set in textual
	/// order, and a path placed before it would be built from null.
	/// </summary>
	private static readonly string CONFIG_DIR_PATH = OZSystem.IsBareServer ? "%OZ_HOME%/config" : "%OZ_HOME%/conf";
	
	/// <summary>
	/// Each path is the directory plus a file name; on a non-bare server this one is
	/// "%OZ_HOME%/conf/log.properties".
	/// </summary>
	internal static readonly string PROP_FILE_LOG 				= CONFIG_DIR_PATH + "/log.properties";
	internal static readonly string PROP_FILE_DB				= CONFIG_DIR_PATH + "/db.properties";
	internal static readonly string PROP_FILE_USL				= CONFIG_DIR_PATH + "/uslmngr.properties";
	internal static readonly string PROP_FILE_SR				= CONFIG_DIR_PATH + "/srmngr.properties";
	internal static readonly string PROP_FILE_CACHE				= CONFIG_DIR_PATH + "/cachemngr.properties";
	internal static readonly string PROP_FILE_MON				= CONFIG_DIR_PATH + "/monitor.properties";
	internal static readonly string PROP_FILE_REPOSITORY		= CONFIG_DIR_PATH + "/repository.properties";
	internal static readonly string PROP_FILE_SP			 	= CONFIG_DIR_PATH + "/spmgr.properties";
	internal static readonly string PROP_FILE_RFC				= CONFIG_DIR_PATH + "/sap.properties";
	internal static readonly string PROP_FILE_DATABIND			= CONFIG_DIR_PATH + "/databind.properties";
	internal static readonly string PROP_FILE_REQLOG			= CONFIG_DIR_PATH + "/clientlist.xml";
	internal static readonly string PROP_FILE_OZUDL				= CONFIG_DIR_PATH + "/ozudl.properties";
	internal static readonly string PROP_FILE_MDLMNGR			= CONFIG_DIR_PATH + "/assembly.properties";
	internal static readonly string PROP_FILE_OZSERVICE			= CONFIG_DIR_PATH + "/ozservice.properties";
	internal static readonly string PROP_FILE_OZUDR				= CONFIG_DIR_PATH + "/ozudr.properties";
	internal static readonly string PROP_FILE_DATASOURCE		= CONFIG_DIR_PATH + "/datasource.properties";
	internal static readonly string PROP_FILE_MAIL				= CONFIG_DIR_PATH + "/mail.properties";
	internal static readonly string PROP_FILE_EXTERNAL			= CONFIG_DIR_PATH + "/external.properties";

	internal static readonly string PROP_FILE_HTML5_SVGVIEWER	= CONFIG_DIR_PATH + "/schedulerforhtml5svgviewer.properties";
	
	internal static readonly string PROP_FILE_HTML5_SCHEDULER_HEALTHCHECK	= CONFIG_DIR_PATH + "/schedulerhealthcheck.properties";
	
	internal static readonly string PROP_FILE_HTML5_MANAGER_WRAPPING = CONFIG_DIR_PATH + "/html5manager.properties";
	internal static readonly string PROP_FILE_HTML5_MANAGER_HEALTHCHECK	= CONFIG_DIR_PATH + "/html5managerhealthcheck.properties";
	
	/// <summary>
	/// On a bare server the error message file sits under bin/res instead of the configuration
	/// directory.
	/// </summary>
	internal static readonly string ERROR_MESSAGE_FILE_EN_US	= OZSystem.IsBareServer ? "%OZ_HOME%/bin/res/server_error_msg_en_us.xml" : CONFIG_DIR_PATH + "/server_error_msg_en_us.xml";

	internal static readonly string PROP_FILE_DB_PKG 			= CONFIG_DIR_PATH + "/dbconfig.xml";
}
