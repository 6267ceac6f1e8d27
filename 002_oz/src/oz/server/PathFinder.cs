/*
 * Holds the server home folder and port as static state and builds the paths of the settings files
 * from them. Initialize, run at start, may replace the home and the port. Every file name property
 * then puts the current home into a %OZ_HOME% template each time it is read, so a name read before
 * Initialize points under the assembly folder.
 */
using System;
using System.IO;
using System.Reflection;
using oz.util;

namespace oz.server
{
	/// <summary>
	/// Finds the server home (OZ_HOME) and the settings files under it. The appSetting
	/// "ozserver.properties" names either the home folder itself or a properties file whose keys
	/// OZ_HOME and PORT give the home and the port. Until Initialize runs, and when the setting is
	/// absent, the home is the folder of the server assembly.
	/// </summary>
	internal sealed class PathFinder
	{
		internal const string OZ_HOME_TOKEN = "%OZ_HOME%";

		/// <summary>
		/// Default home is the folder of the loaded server assembly, used until Initialize changes
		/// it or when Initialize gets no setting.
		/// </summary>
		private static string s_home = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		/// <summary>
		/// Kept when Initialize gets a folder or no setting; a properties file can replace it with
		/// PORT.
		/// </summary>
		private static int s_port = 8005;

		private PathFinder()
		{
		}

		internal static void Initialize(string serverProperties)
		{
			// With a null or empty setting, home and port stay at their defaults.
			if (OZString.IsNullOrEmpty(serverProperties))
			{
				return;
			}
			// A folder name sets only the home; the port is left as it is.
			if (Directory.Exists(serverProperties))
			{
				s_home = Path.GetFullPath(serverProperties);
				return;
			}
			// Anything else is read as a properties file.
			OZProperties props = new OZProperties();
			props.Load(serverProperties, true);
			string home = props.GetProperty("OZ_HOME");
			// Without OZ_HOME the home is the file's own folder, so C:\oz\conf\oz.properties gives
			// C:\oz\conf. A relative OZ_HOME is made absolute against the process's current
			// directory.
			s_home = OZString.IsNullOrEmpty(home) ? Path.GetDirectoryName(Path.GetFullPath(serverProperties)) : Path.GetFullPath(home);
			// The current port is passed as the fallback for a missing PORT key.
			s_port = props.GetIntProperty("PORT", s_port);
		}

		internal static string HOME
		{
			get { return s_home; }
		}

		internal static int PortNumber
		{
			get { return s_port; }
		}

		/// <summary>
		/// Replaces the %OZ_HOME% token with HOME, e.g. "%OZ_HOME%/conf/a" gives "HOME/conf/a".
		/// </summary>
		internal static string ReplaceOZHOME(string path)
		{
			if (path == null)
			{
				return null;
			}
			// Ordinal, case-sensitive replace of every occurrence; text without the token comes
			// back unchanged.
			return path.Replace(OZ_HOME_TOKEN, s_home);
		}

		internal static void ReplaceOZHOME(ref string path)
		{
			path = ReplaceOZHOME(path);
		}

		/// <summary>
		/// Each of these names is rebuilt from a zFjZ constant on every read, so it follows HOME
		/// once Initialize has run.
		/// </summary>
		internal static string LicenseFileName { get { return ReplaceOZHOME(zFjZ.LICENSE_PATH_DEFAULT); } }
		internal static string LogConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_LOG); } }
		internal static string ConnectionPoolConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_DB); } }
		internal static string USLConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_USL); } }
		internal static string SchedulerConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_SR); } }
		internal static string CacheConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_CACHE); } }
		internal static string MonitorConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_MON); } }
		internal static string RepositoryConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_REPOSITORY); } }
		internal static string SecurityPolicyConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_SP); } }
		internal static string DataBindConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_DATABIND); } }
		internal static string ClientInfoConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_REQLOG); } }
		internal static string UDLConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_OZUDL); } }
		internal static string AssemblyConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_MDLMNGR); } }
		internal static string ServiceConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_OZSERVICE); } }
		internal static string UDRConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_OZUDR); } }
		internal static string DataSourceConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_DATASOURCE); } }
		internal static string MailConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_MAIL); } }
		internal static string ExternalConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_EXTERNAL); } }
		internal static string SVGVIewerConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_HTML5_SVGVIEWER); } }
		internal static string HealthCheckFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_HTML5_SCHEDULER_HEALTHCHECK); } }
		internal static string HTML5MNGConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_HTML5_MANAGER_WRAPPING); } }
		internal static string HTML5HealthCheckFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_HTML5_MANAGER_HEALTHCHECK); } }
		internal static string ErrorXmlFileName { get { return ReplaceOZHOME(zFjZ.ERROR_MESSAGE_FILE_EN_US); } }
		internal static string DatabaseVendorConfigFileName { get { return ReplaceOZHOME(zFjZ.PROP_FILE_DB_PKG); } }
	}
}
