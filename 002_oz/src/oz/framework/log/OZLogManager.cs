/*
 * Reads the logging section of a properties configuration and applies it to a shared log writer
 * manager: rolling or daily file output, console output, HTTP and XML store locations, mail
 * notification and a request URI record. initialize receives the parsed properties and must run
 * before setUserTypeLogging, PrepareMail and SendMail, which use the fields it sets. Static fields
 * hold settings that other code reads through static properties, while the mail sender, mail
 * filter and file explorer belong to the instance. PrepareMail records a log position on a packet,
 * and SendMail later builds a mail describing that packet and attaches the log read from the
 * recorded position.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using oz.framework.service;
using oz.server;
using oz.util;
using zRjZ = PropertiesConfigurationFile;
using zbbZ = CategoryLog;
using z9eZ = ILogPacket;
using z9Z = LogWriterManager;
using zcbZ = ErrorCollectingLog;
using zYeZ = LogFileExplorer;
using z7eZ = MailSender;
using zLjZ = LogManagerException;
using zskZ = IOUtil;

namespace oz.framework.log
{
	[UseConfigurationOnLocalServer]
	public sealed class OZLogManager : zRjZ
	{
        #region implementation -- get from Config file
        /// <summary>
        /// Assigned only when the HTTPSTORE_LOG_FILE key is present; otherwise it keeps the enum
        /// default.
        /// </summary>
        private static LogType m_httpStoreLogType;
        private static string  m_httpStoreLogLocation= null;
        /// <summary>
        /// Set by initialize to one of two values, depending on whether ROLLING_FILE.Type is
        /// RollingFile or DailyRollingFile.
        /// </summary>
        private static zZeZ   m_rollingStyle;
        /// <summary>
        /// Assigned only for the DailyRollingFile type; stays null for RollingFile.
        /// </summary>
        private static string m_datePattern     = null;
        #endregion

        /// <summary>
        /// Created at the end of initialize from m_fileLocation; PrepareMail and SendMail read
        /// recent log data through it.
        /// </summary>
        private zYeZ m_explorer       = null;
		private string m_fileLocation = null;
		/// <summary>
		/// Only the RollingFile type assigns the size and backup index.
		/// </summary>
		private long   m_maxFileSize  = 0;
        private int    m_maxBackupIndex;
        private bool   m_append       = false;
		private bool   m_immediateFlush = false;
		private Encoding m_encoding   = null;

		/// <summary>
		/// Service codes parsed from Mail.FilterServiceCode; while empty, canBeSent finds no match
		/// for any code.
		/// </summary>
		private int[] _mailFilterTargets = new int[0];
		/// <summary>
		/// When true only the listed codes are mailed, when false the listed codes are excluded.
		/// </summary>
		private bool _mailFilterIsPositive  = false;
		/// <summary>
		/// Stays null when there is no Mail section or the sender lookup fails, and then
		/// PrepareMail and SendMail return at once.
		/// </summary>
		private z7eZ _mailSender    = null;


        #region implementation -- get from Config file
        private static LogType m_xmlStoreLogType;
		private static string  m_xmlStoreLogLocation= null;
		/// <summary>
		/// Zero unless XMLSTORE_LOG_FILE.MAXCOUNT is given.
		/// </summary>
		private static int     m_xmlStoreLogMaxCount = 0;
        #endregion
		/// <summary>
		/// Clamped to the range 0 to 1000 before it is passed to the daily file output.
		/// </summary>
		private static int m_maxHistory		= 0;



        #region implementation -- get from Config file
		private static string  m_RequestURILocation = null;
		/// <summary>
		/// Becomes true only once a non-empty REQUEST_URI.LOCATION has been read.
		/// </summary>
		private static bool	m_RequestURIActive = false;
		/// <summary>
		/// Keys are the second tab-separated column of each line of request_uri.log and values are
		/// empty strings, so only key membership matters.
		/// </summary>
		private static Hashtable m_RequestURI = new Hashtable();
		#endregion

		// to implement other logging.
		private bool IsUserLogging = false;
		/// <summary>
		/// Read only when BUILTIN_LOGGING_USER is true; while empty, setUserTypeLogging does
		/// nothing.
		/// </summary>
		private String userLoggingClassName = "";

		/// <summary>
		/// Kept so setUserTypeLogging can hand the same properties to the user-defined output after
		/// initialize has finished.
		/// </summary>
		private OZProperties m_props;

		/// <summary>
		/// Empty stream that SendMail attaches when no log position was recorded, so the mail still
		/// carries a server.log attachment.
		/// </summary>
		private static readonly System.IO.MemoryStream _nullLogData = new System.IO.MemoryStream();

		/* ========================== STATIC FIELD / CONSTRUCTOR =========================== */

		// ------------------------------------------------------P R O P E R T Y

		public static LogType HttpLogType
		{
			get { return m_httpStoreLogType; }
		}

		public static string HTTPStoreLogLocation
		{
			get { return m_httpStoreLogLocation; }
		}

		public static zZeZ RollingStyle
		{
			get { return m_rollingStyle; }
		}
		
		public static string DatePattern
		{
			get { return m_datePattern; }
        }
		
		public zYeZ Explorer
		{
			get { return m_explorer; }
		}

		public Encoding FileEncoding
		{
			get { return m_encoding; }
		}

		public static LogType XMLLogType
		{
			get { return m_xmlStoreLogType; }
		}
		public static string XMLStoreLogLocation
		{
			get { return m_xmlStoreLogLocation; }
		}
		public static int XMLStoreLogMaxCount
		{
			get { return m_xmlStoreLogMaxCount; }
		}

		public string FileLocation
		{
			get { return m_fileLocation; }
		}

		// ------------------------------------------------------P R O P E R T Y
		public static bool RequestURIActive
		{
			get { return m_RequestURIActive; }
		}

		public static string RequestURILoation
		{
			get { return m_RequestURILocation; }
		}
		
		/// <summary>
		/// Returns the table instance itself, so callers share and can change the same data.
		/// </summary>
		public static Hashtable RequetURL
		{
			get { return m_RequestURI; }
		}

		/* ------------------------------------------------------ CONSTRUCTOR ------------------------------------------------------- */

        public static OZLog GetLogger(String className)
        {
            // Each call creates a new logger object; nothing is cached per class name.
            return new zbbZ(className);
        }
        public static OZLog GetLogger2(String className)
        {
            return new zcbZ(className);
        }
        internal override String Name
        {
			get { return "LogManager"; }
		}

		public OZLogManager() : base(PathFinder.LogConfigFileName, OZBareServerConfiguration.Log, true)
        {
        }
		
        protected internal override void initialize(OZProperties props, bool throwOnError)
        {
            // The writer manager is a shared instance held in a static field, so every
            // OZLogManager reconfigures the same writer.
            m_log4OZ = z9Z.Instance;

            m_props = props;
            // Priority falls back to DEBUG when the key is absent.
            m_log4OZ.Priority = props.GetProperty("Priority", "DEBUG");

            if (props.ContainsSubKey("ROLLING_FILE"))
            {
                // Existing writer output is released before the new file output is configured
                // below.
                m_log4OZ.Release();
                
                m_fileLocation = props.GetProperty("ROLLING_FILE.File", "%OZ_HOME%/logs/server.log");
                // ReplaceOZHOME substitutes the home directory token in the path in place.
                PathFinder.ReplaceOZHOME(ref m_fileLocation);

                this.m_append          =               props.GetBoolProperty("ROLLING_FILE.Append", false);
                // Append defaults to false and immediate flush to true.
                this.m_immediateFlush  =               props.GetBoolProperty("ROLLING_FILE.ImmediateFlush", true);

                String charSetName    = props["ROLLING_FILE.CharSet"];

                try
                {
                    // A failed encoding lookup is rethrown as the log manager exception, keeping
                    // only the original message text.
                    this.m_encoding    = oz.util.OZString.GetEncoding(charSetName);
                }
                catch (Exception e)
                {
                    throw new zLjZ("Not supported encoding;" + e.Message);
                }
                
                string message;
                // If the log file's parent directory can't be created, initialization stops with
                // an exception that carries the reason.
                if(!OZFile.CreateParentDirectory(m_fileLocation, out message))
                {
                    throw new zLjZ("Failed to create directory; " + message);
                }
                
                String type = props["ROLLING_FILE.Type"];
                // The switch is case-sensitive and accepts only RollingFile or DailyRollingFile; a
                // missing or different value reaches default and throws.
                switch (type)
                {
                    case "RollingFile":
                        // Defaults are 10MB per file and 5 backups; GetSizeProperty converts the
                        // size text to a number.
                        m_maxFileSize    = props.GetSizeProperty("ROLLING_FILE.MaxFileSize", "10MB");

                        m_maxBackupIndex = props.GetIntProperty("ROLLING_FILE.MaxBackupIndex", 5);
                        m_log4OZ.SetFileOut(m_fileLocation, m_encoding, m_append, m_maxBackupIndex, m_maxFileSize, m_immediateFlush);
                        m_rollingStyle = zZeZ.xnCQ;
                        break;

                    case "DailyRollingFile":
                        // Trimmed so spaces around the value in the config do not end up in the
                        // pattern.
                        m_datePattern    = props.GetProperty("ROLLING_FILE.DatePattern", "'.'yyyy-MM-dd").Trim();

                        m_rollingStyle = zZeZ.xoCQ;

						//Log File count setting
						m_maxHistory = props.GetIntProperty("ROLLING_FILE.MaxHistory",0); // Zero(0) is unlimit.
						// For example, MaxHistory=5000 becomes 1000 and -3 becomes 0.
						if(m_maxHistory > 1000)
							m_maxHistory = 1000;
						if(m_maxHistory < 0)
							m_maxHistory = 0;
						
						m_log4OZ.SetFileOut(m_fileLocation, m_encoding, m_append, m_immediateFlush, m_datePattern, m_maxHistory);
                        break;

                    default:
                        throw new zLjZ("Unknown log file type; " + props["ROLLING_FILE.Type"]);
                }
            }

            if (props.ContainsSubKey("CONSOLE"))
            {
                // Console output is enabled only when CONSOLE.Type equals Stdout, ignoring case;
                // any other type enables nothing.
                if (OZString.EqualsIgnoreCase(props["CONSOLE.Type"], "Stdout"))
                {
					m_log4OZ.SetConsoleOut();
                }
            }
            
			if (props.ContainsKey("HTTPSTORE_LOG_FILE"))
			{
				// Manual is the fallback that GetEnumProperty receives.
				m_httpStoreLogType = (LogType)props.GetEnumProperty("HTTPSTORE_LOG_FILE", LogType.Manual);
				m_httpStoreLogLocation = props.GetProperty("HTTPSTORE_LOG_FILE.LOCATION", "%OZ_HOME%/logs");
				PathFinder.ReplaceOZHOME(ref m_httpStoreLogLocation);
			}
			
			if (props.ContainsKey("XMLSTORE_LOG_FILE"))
			{
				m_xmlStoreLogType = (LogType)props.GetEnumProperty("XMLSTORE_LOG_FILE", LogType.Manual);
				m_xmlStoreLogLocation = props.GetProperty("XMLSTORE_LOG_FILE.LOCATION", "%OZ_HOME%/logs");
				PathFinder.ReplaceOZHOME(ref m_xmlStoreLogLocation);
				m_xmlStoreLogMaxCount = props.GetIntProperty("XMLSTORE_LOG_FILE.MAXCOUNT", 0);
			}

			if (props.ContainsSubKey("Mail"))
			{
				// Mail setup runs only when a Mail sub-key exists; without one, _mailSender stays
				// null.
				setupMailConfiguration(props);
			}

            // m_fileLocation is null here unless a ROLLING_FILE section was read.
            m_explorer = new zYeZ(m_fileLocation);

            if (OZSystem.IsBareServer)
            {
                m_log.Info("log file : " + m_fileLocation);
            }

			// Only the class name is stored here; setUserTypeLogging attaches the output later.
			IsUserLogging = props.GetBoolProperty("BUILTIN_LOGGING_USER",false);
			if(IsUserLogging)
			{
				userLoggingClassName = props.GetProperty("BUILTIN_LOGGING_USER.CLASSNAME","");
			}

			// The file name carries a leading slash because it is appended directly to the
			// location.
			String xmlLogFileName = "/request_uri.log";

			String errMsg;
			if (props.ContainsKey("REQUEST_URI.LOCATION"))
			{
				m_RequestURILocation = props.GetProperty("REQUEST_URI.LOCATION", "");
				// An empty location leaves request URI recording inactive.
				if (!OZString.IsNullOrEmpty(m_RequestURILocation)) 
				{
					PathFinder.ReplaceOZHOME(ref m_RequestURILocation);
					m_RequestURIActive = true;
				}

				// Creating the directory and loading the file happen only outside the bare server.
				if(!OZSystem.IsBareServer 
					&& m_RequestURIActive) 
				{
					// If the configured directory can't be created, the location falls back to the
					// logs folder under the home directory, creation is tried again there, and a
					// warning names the rejected path.
					if (!OZFile.CreateParentDirectory(m_RequestURILocation, out errMsg)) 
					{
						m_RequestURILocation = "%OZ_HOME%/logs";
						PathFinder.ReplaceOZHOME(ref m_RequestURILocation);
						OZFile.CreateParentDirectory(m_RequestURILocation, out errMsg);
						m_log.Warn("Fail to Make REQUEST_URI.LOCATION [" + props.GetProperty("REQUEST_URI.LOCATION", "") + "] So use default path : %OZ_HOME%/logs");
					}

					String fileName = m_RequestURILocation + xmlLogFileName;
					FileInfo fi = new FileInfo(fileName);

					// An existing file is read line by line into m_RequestURI; a missing file is
					// created empty.
					if(fi.Exists)
					{
						// Read saved data.
						TextReader tr = OZFile.OpenReader(fileName);

						try
						{
							String line = String.Empty;
							String[] uri;
							while ((line = tr.ReadLine()) != null)
							{
								line = line.Trim();
								// For example, the line "x\t/a/b" adds the key "/a/b"; a line
								// without a tab, or a URI already in the table, throws inside the
								// inner try and is skipped.
								uri = line.Split('\t');
								try
								{
									// HashTable으로 Uri를 추가해줌.
									m_RequestURI.Add(uri[1], "");
								}
								catch(Exception){}
							}
						}
						catch(System.IO.IOException ioe)
						{
							m_log.Error(ioe.Message, ioe);
						}
						finally
						{
							// The reader goes to zskZ.Finalize whether or not reading succeeded.
							zskZ.Finalize(tr);
						}
					}
					else 
					{
						OZFile.CreateFile(fi).Close();
					}
            }
			}




		}

		public void setUserTypeLogging()
		{
			// Does nothing when no class name was configured, so initialize must have run first.
			if(!OZString.IsNullOrEmpty(userLoggingClassName))
				m_log4OZ.SetUserTypeOut(userLoggingClassName, m_props);
		}

		private void setupMailConfiguration(OZProperties props)
		{
			String alias = props["Mail.alias"];
				
			// A Mail.alias selects a sender registered with the mail manager; without an alias, a
			// sender is built from this file's own Mail entries.
			bool resolved = !OZString.IsNullOrEmpty( alias );
			
			try
			{
				if( resolved )
				{
					_mailSender = zWjZ.MailManager.GetMailSender( alias );
					
					m_log.Debug("Success to resolve mail configuration alias; " + alias);
				}
				else
				{
					// The Mail group returned by OZDictionary.Split configures the new sender,
					// which is named untitled.
					_mailSender = z7eZ.Create( "untitled", oz.util.OZDictionary.Split((IStringDictionary) props)["Mail"]);
				}
			}
			catch(z5eZ oe )
			{
				// On a z5eZ failure setup ends here, and the filter type and service codes keep
				// their defaults.
				m_log.Error("Failed to set up mail configuration.", oe);
				return;
			}
			
			// An inactive sender is kept but the filters are not read; PrepareMail and SendMail
			// check Activated and return early.
			if( !_mailSender.Activated )
			{
				m_log.Info("Sending mail function is not activated. ");
				return;
			}
			
			String filterType = props[ "Mail.FilterType" ];
			// The comparison is exact and case-sensitive: only "positive" makes the filter
			// positive, and any other value or none makes it negative.
			_mailFilterIsPositive = "positive" == filterType;

			String targets = props[ "Mail.FilterServiceCode" ];
			
			if( !OZString.IsNullOrEmpty( targets ) )
			{
				// Codes may be separated by semicolons or commas; for example "10;20,30" gives
				// {10, 20, 30}.
				String[] ts = targets.Split(new char[]{';',','});
				this._mailFilterTargets = new int[ ts.Length ];
				
				for(int i = 0; i < ts.Length; i++)
				{
					this._mailFilterTargets[ i ] = OZString.ParseInt( ts[ i ] );
				}
			}
			
			m_log.Info("Send mail function is activated. ");
		}

		/* =========================== OZResource IMPLEMENTATION ========================== */

		// ------------------------------------------------------ METHOD

		static z9Z m_log4OZ = null;


		/// <summary>
		/// Releases the shared writer manager and clears the static field; the next initialize
		/// reassigns it from the writer manager's Instance.
		/// </summary>
		internal override void Release()
		{
			if(m_log4OZ != null)
				m_log4OZ.Release();
			m_log4OZ = null;
		}

		// ------------------------------------------------------ PROPERTY	

        public string Configuration
        {
            get
            {
                // Returns the raw configuration file text, read as UTF-8 from m_filePath.
                using (StreamReader sr = new StreamReader(m_filePath, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
            // The new text is parsed only to clamp MaxHistory; apart from that one replacement, it
            // is written back exactly as given.
            set
            {
                OZProperties props = new OZProperties();
                
                // Parsing uses the system default encoding, while the file is saved as UTF-8.
                byte[] xx = System.Text.Encoding.Default.GetBytes(value);
                System.IO.MemoryStream ms2 = new System.IO.MemoryStream(xx);
                props.Load(ms2);

                string tempMaxHistory = string.Empty;
                m_log.Debug("ContainsKey=" +props.ContainsKey("ROLLING_FILE.MaxHistory"));

                if (props.ContainsKey("ROLLING_FILE.MaxHistory"))
                {
                    // For example, text containing ROLLING_FILE.MaxHistory=2000 is saved with
                    // ROLLING_FILE.MaxHistory=1000; the replace matches the key=value text exactly
                    // as GetProperty returns it.
                    tempMaxHistory = "ROLLING_FILE.MaxHistory=" + props.GetProperty("ROLLING_FILE.MaxHistory");
                    int tempMaxHistoryNum = props.GetIntProperty("ROLLING_FILE.MaxHistory", 0);

                    if (tempMaxHistoryNum > 1000)
                    {
                        tempMaxHistoryNum = 1000;
                    }
                    if (tempMaxHistoryNum < 0)
                    {
                        tempMaxHistoryNum = 0;
                    }

                    value = value.Replace(tempMaxHistory, "ROLLING_FILE.MaxHistory=" + tempMaxHistoryNum);
                    m_log.Debug("ContainsKey=" + props.ContainsKey("ROLLING_FILE.MaxHistory"));
                }
                props = null;

                using (StreamWriter sw = new StreamWriter(OZFile.CreateFile(m_filePath), Encoding.UTF8))
                {
                    sw.Write(value);
                }
            }
        }

		private bool canBeSent(z9eZ target)
		{
			// Packets with service status 9001 are never mailed, whatever the filter says.
			if(9001 == target.ServiceStatus)
				return false;
				
			bool contains = false;
				
			for( int i = 0; i < _mailFilterTargets.Length; i++ )
			{
				if( target.ServiceCode == _mailFilterTargets[ i ] )
				{
					contains = true;
					break;
				}
			}

			// For example, with codes {10, 20}, a positive filter mails only codes 10 and 20 and a
			// negative filter mails every other code; with an empty list, positive mails nothing
			// and negative mails everything.
			if(_mailFilterIsPositive)
				return contains;
			else
				return ! contains;
		}
		
		// ------------------------------------------------------ STATIC METHOD
		internal void PrepareMail(z9eZ target)
		{
			// Without an active sender nothing is recorded, so the packet keeps whatever time and
			// offset it had.
			if( _mailSender == null || !_mailSender.Activated )
				return;
				
			long time = -1;
			int offset = -1;
			
			// GetRecentLog starts from -1 for both values and writes back a time and offset; the
			// returned stream is closed at once because only the position is wanted.
			Stream s = m_explorer.GetRecentLog(ref time, ref offset);
			zskZ.Finalize(ref s);
			
			// SendMail passes these values back to GetRecentLog to read the log from this point.
			target.RecentLogTime = time;
			target.RecentLogOffset = offset;
		}

		internal void SendMail( z9eZ target )
		{
			SendMail( target, null );
		}
		
		internal void SendMail( z9eZ target, String extraSubject)
		{
			if( _mailSender == null || !_mailSender.Activated )
				return;
				
			// zcfZ packets, which Activate and Release create, skip the service filter; every
			// other packet must pass canBeSent.
			if( ! ( target is zcfZ ) && ! canBeSent( target ) )
				return;

			// Subject, body and attachment are set on a clone, not on _mailSender itself.
			z7eZ mail = _mailSender.Clone();
			
			// With a null extraSubject and an error, the subject is just the error message,
			// because concatenation treats null as empty.
			String subject = extraSubject;
			if( target.ServiceError != null )
				subject += target.ServiceError.Message;
			
			mail.Subject = subject;
			
			MemoryStatus ms = OZSystem.CurrentMemoryStatus;
			
			StringWriter body = new StringWriter();
			if( target.ServiceError != null )
			{
				body.WriteLine( target.ServiceError.Message );
				body.WriteLine();
			}
			
			body.WriteLine("Target ID      : " + target.GetHashCode());
			body.WriteLine("End Time       : " + DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss.ffffff" ));
			// Bytes are divided by 1024*1024 and rounded to two places; for example, 536870912
			// gives 512MB.
			body.WriteLine("Free Memory    : " + System.Math.Round((double)ms.FreeMemory / (1024 * 1024), 2) + "MB" );
			body.WriteLine("Total Memory   : " + System.Math.Round((double)ms.TotalMemory / (1024 * 1024), 2) + "MB");
			body.WriteLine("Service Code   : " + target.ServiceCode );
			body.WriteLine("Service Status : " + target.ServiceStatus );
			body.WriteLine("Service Params : " + target.ServiceParameters );
			body.WriteLine("Client IP      : " + target.ClientIP );
			body.WriteLine("DBSessionList  : " + target.DBSessionIDs );
			// Execute time is OZSystem.CurrentTimeInMillis minus the packet's StartTime.
			body.WriteLine("Execute Time   : " + ( OZSystem.CurrentTimeInMillis - target.StartTime ) );

			if( target.ServiceError != null )
			{
				body.WriteLine("Error          : " + target.ServiceError.ToString() );
			}
			
			long time = target.RecentLogTime;
			int offset = target.RecentLogOffset;
			
			// A time of -1 is the value PrepareMail starts from; in that case the empty stream is
			// attached instead of log data.
			Stream data = ( -1 == target.RecentLogTime ) ? (Stream) _nullLogData : m_explorer.GetRecentLog(ref time, ref offset);
			
			mail.Body = body.ToString();
			mail.AddAttachment("server.log", data);
			
			mail.SendMail(true);
		}

	}	
}
