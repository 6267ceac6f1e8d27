/*
 * Sets up the transaction monitor log from its properties file and records the start and end of
 * each handled request. When MONITOR.Active is on, initialize picks a log path and configures the
 * shared zabZ writer for daily or size-based rolling. It can also add a user appender, and it
 * points a LogFileExplorer at the same file. StartHandler and EndHandler bracket a request: they
 * keep a running count, write tab-separated lines, pass data to the UDL manager when its monitor
 * logger is on, and prepare then send mail. Setting Configuration replaces the file text and
 * reruns initialize.
 */
using System;
using oz.util;
using oz.server;
using oz.udl;
using oz.framework.log;
using System.IO;
using System.Threading;
using zngZ = UDLConfig;
using zRjZ = PropertiesConfigurationFile;
using z9eZ = ILogPacket;
using zabZ = ForceLogHandler;
using zLjZ = LogManagerException;

[UseConfigurationOnLocalServer]
internal sealed class OZMonitorLoggerConfigurator : zRjZ
{
	//. Monitor Log Writer
	private zabZ monitorWriter = null;
	/// <summary>
	/// Changed only through Interlocked. It rises by one per StartHandler and falls by one per
	/// EndHandler.
	/// </summary>
	private int activeHandlerCount = 0;
	//  Monitor Log Explorer
	private LogFileExplorer explorer;
	public LogFileExplorer Explorer
	{
		get
		{
			return explorer;
		}
	}

	// Flag for Monitor
	private bool active;
	private string monitorFilePath = string.Empty;
	private DateTime lastTime;

	//write time pattern
	private string timePattern = "yyyy-MM-dd HH:mm:ss.fff";

	internal override string Name
	{
		get
		{
			return "Monitor";
		}
	}

	public OZMonitorLoggerConfigurator()
		: base(PathFinder.MonitorConfigFileName, OZBareServerConfiguration.Monitor, true)
	{


	}

	/// <summary>
	/// Fetched from zWjZ.UDLManager on the first handler call rather than at initialize.
	/// </summary>
	private zngZ udlManager;

	/// <summary>
	/// When monitoring is off, this returns before touching the writer or explorer, so both keep
	/// whatever an earlier run left.
	/// </summary>
	protected internal override void initialize(oz.util.OZProperties props, bool throwOnError)
	{
		// check monitor flag

		active = props.GetBoolProperty("MONITOR.Active", true);

		// if not active logging
		if (!active)
		{
			m_log.Info("Disable logging service transaction monitor.");
			return;
		}

		// try to create log directory and log file

		// get file path from properties
		string filePath = PathFinder.ReplaceOZHOME(props["MONITOR.File"]);

		if (OZString.IsNullOrEmpty(filePath))
		{
			m_log.Error("Monitor file is not specified. Check properties file.");
			// Falls back to a relative monitor.log when no file is configured.
			monitorFilePath = "monitor.log";
		}
		else
		{
			// use specified file
			FileInfo file = new FileInfo(filePath);
			DirectoryInfo dir = file.Directory;
			if (!dir.Exists)
			{
				dir.Create();
				// DirectoryInfo caches Exists, so Refresh is needed for the check below to see a
				// newly created directory instead of a stale false.
				dir.Refresh();
			}

			// Still missing means Create did not take effect, so the default file is used.
			if (!dir.Exists)
			{
				m_log.Error("File path is illegal. Default value will be used.");
				monitorFilePath = "monitor.log";
			}
			else
			{
				monitorFilePath = filePath;
			}
		}

		if (m_log.IsDebugEnabled)
			m_log.Debug("Monitor log file location : " + monitorFilePath);

		bool append = props.GetBoolProperty("MONITOR.Append", false);
		bool immediateFlush = props.GetBoolProperty("MONITOR.ImmediateFlush", true);

		timePattern = props.GetProperty("MONITOR.TimePattern", "yyyy-MM-dd HH:mm:ss.fff");

		m_log.Debug("monitor log time pattern : " + timePattern);

		monitorWriter = zabZ.Instance;

		// A RollingStyle equal to zZeZ.xoCQ selects daily output with the log manager's date
		// pattern. Any other style rolls by size, 10MB and 5 backups unless configured.
		if (OZLogManager.RollingStyle == zZeZ.xoCQ)
		{
			monitorWriter.SetDailyFileOut(monitorFilePath, zWjZ.LogManager.FileEncoding, append,
				OZLogManager.DatePattern, immediateFlush, 0);
		}
		else
		{
			long maxFileSize = props.GetSizeProperty("MONITOR.MaxFileSize", "10MB");
			int maxBackupIndex = props.GetIntProperty("MONITOR.MaxBackupIndex", 5);
			monitorWriter.SetFileOut(monitorFilePath, zWjZ.LogManager.FileEncoding, append, maxBackupIndex,
				maxFileSize, immediateFlush);
		}

		// A failing user appender only produces a warning, and setup continues.
		bool useUserAppender = props.GetBoolProperty("MONITOR.USER_APPENDER", false);
		if (useUserAppender)
		{
			string className = props.GetProperty("MONITOR.USER_CLASSNAME", "");
			if (!OZString.IsNullOrEmpty(className))
			{
				try
				{
					monitorWriter.SetUserTypeOut(className, props);
					m_log.Debug("User Defined Monitor Logging Appender success.");
				}
				catch (Exception e)
				{
					m_log.Warn("User Defined Monitor Logging Appender error : " + e.Message, e);
				}
			}
		}

		// Created last, on the same path the writer uses, so the explorer reads the file being
		// written.
		explorer = new LogFileExplorer(monitorFilePath);
	}

	internal override void Release()
	{
		// Monitor logging 객체도 소멸시함
		if (monitorWriter != null)
		{
			monitorWriter.Release();
			monitorWriter = null;
		}
	}


	/// <summary>
	/// When neither log is on, now stays 0, status keeps its default and no StartTime is set. The
	/// memory figures are bytes turned into whole megabytes, so 536870912 free bytes prints as
	/// 512MB.
	/// </summary>
	public void StartHandler(z9eZ target)
	{
		Interlocked.Increment(ref activeHandlerCount);

		oz.util.MemoryStatus status = new oz.util.MemoryStatus();
		long now = 0;

		if (udlManager == null)
			udlManager = zWjZ.UDLManager;

		if (active || udlManager.IsMonitorLoggerActivated)
		{
			status = OZSystem.CurrentMemoryStatus;
			now = OZSystem.CalculateTimeInMillis(DateTime.Now);

			// Saved on the target so EndHandler can work out the elapsed time.
			target.StartTime = now;
		}

		if (active)
		{
			lastTime = OZSystem.ToDateTime(now);

			// The null columns fill fields that only the end line knows.
			monitorWriter.Info("start" + "\t" + "[" + target.ThreadName + "]" + "\t" + lastTime.ToString(timePattern) + "\t" + status.FreeMemory / 1024 / 1024 + "MB" + "\t" + status.TotalMemory / 1024 / 1024 + "MB" + "\t" + "null" + "\t" + "null" + "\t" + "null" + "\t" + "null" + "\t" + "null" + "\t" + "null" + "\t" + "\n");
		}

		if (udlManager.IsMonitorLoggerActivated)
		{
			// false marks a start event; EndHandler passes true.
			OZMonitorLogTarget logTarget = new OZMonitorLogTarget(target, false, now, status.FreeMemory, status.TotalMemory);
			udlManager.TraceMonitor(logTarget);
		}

		// Called on every start, whether or not any monitor log is on.
		zWjZ.LogManager.PrepareMail(target);
	}

	public void EndHandler(z9eZ target)
	{
		Interlocked.Decrement(ref activeHandlerCount);

		oz.util.MemoryStatus status = new oz.util.MemoryStatus();
		long now = 0;
		if (udlManager == null)
			udlManager = zWjZ.UDLManager;

		if (active || udlManager.IsMonitorLoggerActivated)
		{
			status = OZSystem.CurrentMemoryStatus;
			now = OZSystem.CurrentTimeInMillis;

		}

		if (active)
		{
			lastTime = OZSystem.ToDateTime(now);
			// The elapsed column is now minus the StartTime set in StartHandler; a start at 1000
			// and an end at 1500 print 500.
			monitorWriter.Info("end  " + "\t" + "[" + target.ThreadName + "]" + "\t" + lastTime.ToString(timePattern) + "\t" + status.FreeMemory / 1024 / 1024 + "MB" + "\t" + status.TotalMemory / 1024 / 1024 + "MB" + "\t" + target.ServiceCode + "\t" + target.ServiceStatus + "\t" + target.ServiceParameters + "\t" + target.ClientIP + "\t" + target.DBSessionIDs + "\t" + (now - target.StartTime) + "\t" + target.DBConns + "\t\n");
		}

		if (udlManager.IsMonitorLoggerActivated)
		{
			OZMonitorLogTarget logTarget = new OZMonitorLogTarget(target, true, now, status.FreeMemory, status.TotalMemory);
			udlManager.TraceMonitor(logTarget);
		}

		zWjZ.LogManager.SendMail(target);
	}

	protected internal override void save(Stream @out)
	{
		using (StreamWriter writer = new StreamWriter(@out))
		{
			writer.WriteLine("###");
			writer.WriteLine("###    configuraion of VALNOLIN Trasaction Monotior log");

			writer.WriteLine("###    Last Modified : " + DateTime.Now);
			writer.WriteLine("###");

			foreach (StringDictionaryEntry entry in m_props)
			{
				writer.WriteLine(entry.Key + "=" + entry.Value);
			}

			writer.WriteLine("###    End.");
			writer.Flush();
			m_log.Info("End save properties.");
		}
	}


	public int ActiveHandlerCount
	{
		get
		{
			return activeHandlerCount;
		}
	}

	public string Configuration
	{
		get
		{
			// A read failure is logged and rethrown as zLjZ with the read-configuration code.
			using (StreamReader reader = new StreamReader(m_filePath, System.Text.Encoding.UTF8))
			{
				try
				{
					return reader.ReadToEnd();
				}
				catch (Exception e)
				{
					string m = "Failed to read configuration file.";
					m_log.Error(m, e);
					throw new zLjZ(oz.framework.errorcode.OZErrorCode.MNGR_LOG_GENERAL_READ_CONF_FILE, "Monitor Manager", m, e);
				}
			}
		}
		set
		{
			StreamWriter writer = new StreamWriter(OZFile.CreateFile(m_filePath), System.Text.Encoding.UTF8);
			bool written = false;
			try
			{
				writer.Write(value);
				written = true;
			}
			catch (Exception e)
			{
				string m = "Failed to write configuration file.";
				m_log.Error(m, e);
				throw new zLjZ(oz.framework.errorcode.OZErrorCode.MNGR_LOG_GENERAL_SAVE_CONF_FILE, "Monitor Manager", m, e);
			}
			finally
			{
				writer.Close();

				// Reloads only after a successful write, and initialize runs with throwOnError
				// true on the freshly loaded properties.
				if (written)
				{
					OZProperties props = new OZProperties();
					// A relative m_filePath is made absolute under PathFinder.HOME, and the field
					// keeps that absolute value afterwards.
					if (Path.IsPathRooted(m_filePath) == false)
						m_filePath = PathFinder.HOME + Path.DirectorySeparatorChar + m_filePath;

					props.Load(m_filePath, true);	

					initialize(props, true);
				}
			}
		}
	}
}
