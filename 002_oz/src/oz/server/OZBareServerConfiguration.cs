/*
 * Builds the default property sets the bare server reads, once per process, in the static
 * constructor. The sets cover repository, log, cache, data binding, monitor, security policy,
 * scheduled data and health check. Most paths are stored with the literal %OZ_HOME% token. The
 * rolling log file is the exception: its folder under the TEMP environment variable is named by
 * pathHexa, a hash of the expanded, lower-cased, forward-slash home path, so each home directory
 * gets its own Console.txt.
 */
using System;
using oz.framework.log;
using oz.framework.repository;
using oz.util;

namespace oz.server
{
    public sealed class OZBareServerConfiguration
    {
        /// <summary>
        /// Each set is assigned only in the static constructor. The fields are readonly, but the
        /// dictionaries stay mutable: SetBareRepositoryRoot rewrites RepositoryEx and
        /// StartBareServer may clear Log.
        /// </summary>
        internal static readonly oz.util.OZProperties Repository;
        internal static readonly oz.util.OZProperties RepositoryEx;
        internal static readonly oz.util.OZProperties Log;
        internal static readonly oz.util.OZProperties Cache;
        internal static readonly oz.util.OZProperties DataBind;
        internal static readonly oz.util.OZProperties Monitor;
        internal static readonly oz.util.OZProperties SecurityPolicy;
        internal static readonly oz.util.OZProperties SDM;
        internal static readonly oz.util.OZProperties HealthCheck;

        /// <summary>
        /// An empty set kept apart from the others; nothing in this class writes to it.
        /// </summary>
        public static readonly oz.util.OZProperties Null = new oz.util.OZProperties();

        static OZBareServerConfiguration()
        {
            Repository = new oz.util.OZProperties();
            Repository["REPOSITORY_TYPE"] = OZRepositoryType.NONE.ToString();
            Repository["REPOSITORY_FILE_PATH"] = "%OZ_HOME%/repository_oztmp/";

            RepositoryEx = new oz.util.OZProperties();
            RepositoryEx["REPOSITORY_TYPE"] = OZRepositoryType.NONE.ToString();
            RepositoryEx["REPOSITORY_FILE_PATH"] = "%OZ_HOME%/repository_oztmp/";
            RepositoryEx["REPOSITORY_TEMP_DIRECTORY"] = "%OZ_HOME%/repository_oztmp/";

            Log = new oz.util.OZProperties();
            Log["Priority"] = "DEBUG";
            Log["ROLLING_FILE.Type"] = "RollingFile";

            // temp dir log path change
            string pathHome = PathFinder.ReplaceOZHOME("%OZ_HOME%");
            // Lower-casing, using forward slashes and dropping a trailing slash make "C:\OZ\" and
            // "c:/oz" produce the same folder name.
            string abPath = pathHome.ToLower().Replace("\\", "/");
            if (abPath.EndsWith("/"))
                abPath = abPath.Substring(0, abPath.Length - 1);

            string hexaPath = pathHexa(abPath);

            // If TEMP is unset, concatenating the null yields an empty string, so the path starts
            // with "/oz/".
            Log["ROLLING_FILE.File"] = System.Environment.GetEnvironmentVariable("TEMP") + "/oz/" + hexaPath + "/Console.txt";

            Log["ROLLING_FILE.ImmediateFlush"] = true.ToString();
            Log["ROLLING_FILE.Append"] = false.ToString();
            Log["ROLLING_FILE.MaxFileSize"] = "0";

            Log["HTTPSTORE_LOG_FILE"] = LogType.Manual.ToString();
            Log["HTTPSTORE_LOG_FILE.LOCATION"] = "./";
            Log["CONSOLE.Type"] = "Stdout";

            Cache = new oz.util.OZProperties();
            Cache["CACHE_FILE_PATH"] = "%OZ_HOME%/cache/";
            Cache["DM_CACHE_FILE_PATH"] = "%OZ_HOME%/cache_dm/";

            DataBind = new oz.util.OZProperties();
            DataBind["ConcurrentFetchSize"] = Convert.ToString(4096);

            Monitor = new oz.util.OZProperties();
            Monitor["MONITOR.Active"] = false.ToString();

            SecurityPolicy = new oz.util.OZProperties();
            SecurityPolicy["user.multilogin"] = true.ToString();
            SecurityPolicy["user.sessionTimeout"] = Convert.ToString(10000);

            SDM = new oz.util.OZProperties();
            SDM["use_scheduled_data"] = false.ToString();
            SDM["datamodule_path"] = "%OZ_HOME%/scheduled_data";

            HealthCheck = new oz.util.OZProperties();
            HealthCheck["healthcheck.active"] = false.ToString();
            HealthCheck["healthcheck.interval"] = "" + 10;
            HealthCheck["healthcheck.retry"] = "" + 3;
            HealthCheck["healthcheck.timeout"] = "" + 1;
            HealthCheck["healthcheck.weighted"] = true.ToString();
        }



        /**
         * This Method will calc haxa from hash from hash unit32 method.
         **/
        internal static String pathHexa(String path)
        {
            // Two running hashes each multiply by 33 per character (x<<5 plus x). fh adds each
            // char's high byte and sh adds the whole 16-bit char, and int overflow wraps in the
            // default unchecked context. For "ab", fh stays 0 because ASCII high bytes are 0,
            // while sh goes 97, then 97*33+98 = 3299.
            int fh = 0;
            int sh = 0;
            /* converting string to a array is 2byte to 32bit and add to hashval */
            char[] val = path.ToCharArray();

            for (int i = 0; i < val.Length; i++)
            {
                fh = (int)(((fh << 5) + fh) + (int)(val[i] >> 8));
                sh = (((sh << 5) + sh) + val[i]);
            }

            // The name is the hex form of fh followed by the hex form of sh; for "ab" that is hex
            // of 0 then hex of 3299.
            String rtn = OZString.ToHexString(fh) + OZString.ToHexString(sh);
            return rtn;
        }
    }
}
