/*
 * Holds the HTML5 manager configuration. initialize groups the properties by alias, normalizes
 * each alias's ip, port, server URL and active flag, builds the shared Html5SchedulerManager from
 * the active entries, and then reads health-check settings from a separate file. Add, Modify and
 * Remove change the manager and the Properties together, then rewrite the configuration file
 * through Save. The manager, the health-check values and the config file name are static, so every
 * instance sees what the latest constructor or initialize call set. save writes the manager's
 * entries under its lock and also keeps stored entries for aliases the manager does not know.
 */
using System;
using System.Collections;
using System.IO;
using oz.framework.log;
using oz.server;
using oz.util;
using ConfigurationEnvironment = PropertiesConfigurationFile;
using SchedulerInfo = oz.platform.hm.Html5SchedulerInfo;

namespace oz.platform.hm
{
	/// <summary>
	/// HTML5Manager.NET
	/// </summary>
    [UseConfigurationOnLocalServer]
    internal class Html5ManagerEnvironment : ConfigurationEnvironment
    {
        #region Static Members

        /// <summary>
        /// Static state shared by all instances; these initial values stand until initialize
        /// replaces them.
        /// </summary>
        static Html5SchedulerManager s_schedulerManager = null;
        static private bool s_healthCheckActive = false;
        static private bool s_healthCheckWeighted = false;
        static private int s_healthCheckInterval = 2;
        static private int s_connectionRetry = 3;
        static private int s_connectionTimeout = 1;
        static private string s_configFileName;
        #endregion // Static Members

        #region Name 속성 - Environment Name

        internal override string Name
        {
            get { return "HTML5Manager"; }
        }

        #endregion

        internal OZLog Log
        {
            get { return m_log; }
        }

        /// <summary>
        /// Each constructor records its file name in the static s_configFileName, so
        /// GetConfigFileName returns the file of whichever constructor ran last.
        /// </summary>
        internal Html5ManagerEnvironment() : base( PathFinder.HTML5MNGConfigFileName, OZBareServerConfiguration.Null, false )
        {
            s_configFileName = PathFinder.HTML5MNGConfigFileName;
        }

        internal Html5ManagerEnvironment( string old )
            : base( PathFinder.SVGVIewerConfigFileName, OZBareServerConfiguration.Null, false )
        {
            s_configFileName = PathFinder.SVGVIewerConfigFileName;
        }

        internal Html5SchedulerManager SchedulerManager
        {
            get { return s_schedulerManager; }
        }

        /// <summary>
        /// Rebuilds props in place: only the four normalized keys per alias survive, so any other
        /// key, and anything under an empty alias key, is dropped.
        /// </summary>
        protected internal override void initialize( OZProperties props, bool throwOnError )
        {
            Hashtable _rmvOld = props.ToHashtable();
            OZProperties _prop = new OZProperties();
            // Each key of the result is used as an alias, and its dictionary as that alias's
            // settings.
            OZStringDictionaryCollection _dc = OZDictionary.Split( props );
            ArrayList _scheduler = new ArrayList();
            
            foreach (string _key in _dc.Keys)
            {
                if (!OZString.IsNullOrEmpty(_key))
                {
                    IStringDictionary dic = _dc[_key];
                    string _scheduler_ip, _scheduler_port, _serverURL, _active;

                    // The html5manager_ name is preferred and the older scheduler_ name is the
                    // fallback; either way, the value is stored back under the html5manager_ name.
                    _scheduler_ip = dic["html5manager_ip"];
                    if (_scheduler_ip == null)
                    {
                        _scheduler_ip = dic["scheduler_ip"];
                    }
                    _scheduler_port = dic["html5manager_port"];
                    if (_scheduler_port == null)
                    {
                        _scheduler_port = dic["scheduler_port"];
                    }
                    _serverURL = dic["serverURL"];
                    if (_serverURL == null)
                    {
                        _serverURL = "";
                    }
                    _active = dic["active"];
                    // Only a case-insensitive false disables an entry, and a missing value or any
                    // other text becomes true; for example, False gives false and no gives true.
                    if (!OZString.IsNullOrEmpty(_active) && OZString.EqualsIgnoreCase(_active, "false"))
                    {
                        _active = "false";
                    }
                    else
                        _active = "true";

                    Log.Debug("Html5manager_ip" + "=" + _scheduler_ip + " " + "Html5manager_port" + "=" + _scheduler_port);
                    // Only active entries with both ip and port reach the manager, with 9521
                    // passed to ParseInt as the fallback port; inactive or incomplete entries
                    // still keep their properties.
                    if (OZString.EqualsIgnoreCase(_active, "true") && !OZString.IsNullOrEmpty(_scheduler_ip) && !OZString.IsNullOrEmpty(_scheduler_port))
                    {
                        _scheduler.Add(new Html5SchedulerInfo(_scheduler_ip, OZString.ParseInt(_scheduler_port, 9521), _key, _serverURL));
                    }
                    
                    _prop[_key + "." + "active"] = _active;
                    _prop[_key + "." + "html5manager_ip"] = _scheduler_ip;
                    _prop[_key + "." + "html5manager_port"] = _scheduler_port;
                    _prop[_key + "." + "serverURL"] = _serverURL;
                    
                }
            }

            // Create Scheduler Manager
            s_schedulerManager = new Html5SchedulerManager(_scheduler);

            // Reset Properties
            foreach( string key in _rmvOld.Keys )
            {
                // All original keys are removed before the normalized ones are copied in, because
                // the normalized set may use different key names.
                props.Remove( key );
            }

            foreach( string key in _prop.Keys )
            {
                props[key] = _prop[key];
            }

            {
                OZProperties _p = new OZProperties();

                {
                    // GetHealthCheckFileName already resolves relative names against HOME; when no
                    // file exists, the HealthCheck defaults are copied so the reads below still
                    // find values.
                    string filename = GetHealthCheckFileName();
                    if( !Path.IsPathRooted( filename ) )
                    {
                        filename = PathFinder.HOME + Path.DirectorySeparatorChar + filename;
                    }
                    if( File.Exists( filename ) )
                    {
                        _p.Load( filename, throwOnError );
                    }
                    else
                    {
                        Log.Debug( "can't find " + filename );
                        // To prevent null object error
                        OZDictionary.Copy( OZBareServerConfiguration.HealthCheck, _p );
                    }

                    // The interval is read with a default of 10; values below 1 become 1, and
                    // values above 60 fall back to 1, not 60. For example, 0 gives 1, 30 stays 30,
                    // and 90 gives 1.
                    s_healthCheckActive = _p.GetBoolProperty( "healthcheck.active", false );
                    s_healthCheckInterval = _p.GetIntProperty( "healthcheck.interval", 10 );
                    s_healthCheckInterval = s_healthCheckInterval > 1 ? s_healthCheckInterval: 1;
                    s_healthCheckInterval = s_healthCheckInterval > 60 ? 1 : s_healthCheckInterval;

                    // Retry follows the same rule with an upper limit of 10, so 12 gives 1.
                    s_connectionRetry = _p.GetIntProperty( "healthcheck.retry", 3 );
                    s_connectionRetry = s_connectionRetry > 1 ? s_connectionRetry : 1;
                    s_connectionRetry = s_connectionRetry > 10 ? 1 : s_connectionRetry;

                    // Timeout uses an upper limit of 60, so 0 and 61 both give 1.
                    s_connectionTimeout = _p.GetIntProperty( "healthcheck.timeout", 1 );
                    s_connectionTimeout = s_connectionTimeout > 1 ? s_connectionTimeout : 1;
                    s_connectionTimeout = s_connectionTimeout > 60 ? 1 : s_connectionTimeout;

                    s_healthCheckWeighted = _p.GetBoolProperty( "healthcheck.weighted", true );
                }
            }
        }// End of initialize method

        internal string GetConfigFileName()
        {
            return s_configFileName;
        }

        /// <summary>
        /// Prefers the HTML5 health-check file, then the general one, each taken relative to HOME
        /// unless rooted; when neither exists it returns the HTML5 path, which initialize then
        /// finds missing.
        /// </summary>
        internal string GetHealthCheckFileName()
        {
            string filename = PathFinder.HealthCheckFileName;
            string filename2 = PathFinder.HTML5HealthCheckFileName;

            if( !Path.IsPathRooted( PathFinder.HTML5HealthCheckFileName ) )
            {
                filename2 = PathFinder.HOME + Path.DirectorySeparatorChar + PathFinder.HTML5HealthCheckFileName;
            }
            if( File.Exists( filename2 ) )
            {
                return filename2;
            }

            if( !Path.IsPathRooted( PathFinder.HealthCheckFileName ) )
            {
                filename = PathFinder.HOME + Path.DirectorySeparatorChar + PathFinder.HealthCheckFileName;
            }
            if( File.Exists( filename ) )
            {
                return filename;
            }
            return filename2;
        }


        /// <summary>
        /// Returns true when the manager has no info for the alias but some property key starts
        /// with it and a dot. If the lookup throws, it returns true when such a key exists, and false
        /// otherwise.
        /// </summary>
        internal bool isExitProperties(string _aliasName)
        {
            try
            {
                SchedulerInfo _info = null;
                _info = s_schedulerManager.GetSchedulerInfo(_aliasName);

                if (_info == null)
                {
                    foreach (string key in OZCollection.ToStringArray(Properties.Keys))
                    {
                        if (key.StartsWith(_aliasName + "."))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                foreach (string key in OZCollection.ToStringArray(Properties.Keys))
                {
                    if (key.StartsWith(_aliasName + "."))
                    {
                        return true;
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Updates the manager first, then stores the four keys under aliasName and rewrites the
        /// file.
        /// </summary>
        internal void Add(string aliasName, IStringDictionary props)
        {

            // Add new Scheduler Info
            s_schedulerManager.Add(aliasName, props);

            // Save 
            Properties[aliasName + "." + "active"] = props["active".ToString()];
            Properties[aliasName + "." + "html5manager_ip"] = props["html5manager_ip"];
            Properties[aliasName + "." + "html5manager_port"] = props["html5manager_port"];
            Properties[aliasName + "." + "serverURL"] = props["serverURL"];
            Save();
        }

        internal void Modify(string aliasName, string modifiedAliasName, IStringDictionary props)
        {

            // The manager is told whether the old alias exists only in the properties; that result
            // must be taken before the properties are removed below.
            s_schedulerManager.Modify(aliasName, modifiedAliasName, props, this.isExitProperties(aliasName));

            foreach (string key in OZCollection.ToStringArray(Properties.Keys))
            {
                // The prefix includes the dot, so for alias a1 the key a1.active is removed but
                // a10.active stays.
                if (key.StartsWith(aliasName + "."))
                {
                    Properties.Remove(key);
                }
            }

            // Save modified properties
            Properties[modifiedAliasName + "." + "active"] = props["active".ToString()];
            Properties[modifiedAliasName + "." + "html5manager_ip"] = props["html5manager_ip"];
            Properties[modifiedAliasName + "." + "html5manager_port"] = props["html5manager_port"];
            Properties[modifiedAliasName + "." + "serverURL"] = props["serverURL"];

            Save();
        }

        internal void Remove(string aliasName)
        {

            // As in Modify, the properties check runs before the alias's keys are removed.
            s_schedulerManager.Remove(aliasName, this.isExitProperties(aliasName));

            foreach (string key in OZCollection.ToStringArray(Properties.Keys))
            {
                if (key.StartsWith(aliasName + "."))
                {
                    Properties.Remove(key);
                }
            }
            Save();
        }

        /// <summary> Saves the properties to specified location.</summary> 
        internal void Save()
        {
            // Throws NotSupportedException when there is no file path; FileMode.Create truncates
            // an existing file, and FileShare.None keeps others from opening it during the write.
            if (OZString.IsNullOrEmpty(m_filePath))
            {
                throw new NotSupportedException("File name is null. ");
            }
            using (Stream _out = new FileStream(m_filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                save(_out);
            }
        }

        private void save(Stream _out)
        {
            TextWriter _w = new StreamWriter(_out);
            _w.WriteLine("###");
            _w.WriteLine("###    Configuraion of HTML5 Manager");
            // The hh format gives a 12-hour clock with no AM or PM marker.
            _w.WriteLine("###    Last Modified : " + DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss"));
            _w.WriteLine("###");
            _w.WriteLine();

            SchedulerInfo _info = null;
            int i;
            bool lockTaken = false;
            Html5SchedulerManager _manager = s_schedulerManager;
            try
            {

                // The manager's monitor is held for the whole indexed loop over Length and
                // GetSchedulerInfo(i); lockTaken makes the finally release it only if Enter
                // succeeded.
                System.Threading.Monitor.Enter(_manager, ref lockTaken);
                for (i = 0; i < s_schedulerManager.Length; i++)
                {
                    _info = s_schedulerManager.GetSchedulerInfo(i);
                    _w.WriteLine(_info.Alias + "." + "html5manager_ip" + "=" + _info.Html5ManagerIP);
                    _w.WriteLine(_info.Alias + "." + "html5manager_port" + "=" + _info.Html5ManagerPort);
                    _w.WriteLine(_info.Alias + "." + "serverURL" + "=" + _info.ServerURL);
                    // Active is written in lower case, as true or false, which initialize reads
                    // back.
                    _w.WriteLine(_info.Alias + "." + "active" + "=" + _info.Active.ToString().ToLower());
                    _w.WriteLine();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(_manager);
            }

            //Instance 설정을 저장하는 과정에서 Tomcat restart후 Instance설정이 삭제되어 있는 경우
            //Search, Save동작을 수행 시점이 가깝기에 발생할 수 있는 Case
            // Save 하기 전에 등록되지 않은 Tomcat에 대한 연결 설정이 남아있도록 조정
            string[] _allPropKey = OZCollection.ToStringArray(Properties.Keys);
            // Applies only when Properties has more than one key. It takes the alias of each
            // key. If the manager has no info for an alias, its stored settings are written once
            // as well, so they survive a save.
            if (_allPropKey != null && _allPropKey.Length > 1)
            {
                Hashtable _written = new Hashtable();
                foreach (string _propKey in _allPropKey)
                {
                    // The alias is the text before the first dot, so a1.html5manager_ip gives a1;
                    // _written makes an alias's four keys produce one block rather than four.
                    string _lastPropKey = _propKey.Split('.')[0];

                    if (!_written.ContainsKey(_lastPropKey) && s_schedulerManager.GetSchedulerInfo(_lastPropKey, true) == null)
                    {
                        _written[_lastPropKey] = true;
                        string _ip = Properties[_lastPropKey + "." + "html5manager_ip"];
                        string _port = Properties[_lastPropKey + "." + "html5manager_port"];
                        string _servURL = Properties[_lastPropKey + "." + "serverURL"];
                        string _active = Properties[_lastPropKey + "." + "active"];

                        _w.WriteLine(_lastPropKey + "." + "html5manager_ip" + "=" + _ip);
                        _w.WriteLine(_lastPropKey + "." + "html5manager_port" + "=" + _port);
                        _w.WriteLine(_lastPropKey + "." + "serverURL" + "=" + _servURL);
                        _w.WriteLine(_lastPropKey + "." + "active" + "=" + _active);
                        _w.WriteLine();
                    }
                }
            }
            _w.WriteLine("###    End.");
            // Save disposes only the stream, not this writer, so Flush is what pushes the buffered
            // text into the file.
            _w.Flush();
        }

        /// <summary>
        /// These getters return the health-check values as clamped by initialize.
        /// </summary>
        internal bool Active
        {
            get { return s_healthCheckActive; }
        }

        internal int Timeout
        {
            get { return s_connectionTimeout; }
        }

        internal int Interval
        {
            get { return s_healthCheckInterval; }
        }

        internal int Retry
        {
            get { return s_connectionRetry; }
        }

        internal Html5SchedulerManager GetSchedulerManager()
        {
            return s_schedulerManager;
        }
    }
}
