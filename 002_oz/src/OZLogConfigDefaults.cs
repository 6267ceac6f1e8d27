/*
 * Default values for the log settings whose keys live in OZLogConfigKeys, matched by constant
 * name: the rolling file, the HTTP and XML stores, console output, and mail alerts. Paths contain
 * the %OZ_HOME% placeholder rather than a resolved directory.
 */
using oz.framework.log;
internal sealed class OZLogConfigDefaults
{
	/// <summary>
	/// Values accepted for the rolling type: size-based or daily.
	/// </summary>
	internal sealed class RollingTypes
	{
		internal const string SizeRolling = "RollingFile";
		internal const string DailyRolling = "DailyRollingFile";
	}
	internal sealed class Mail
	{
		/// <summary>
		/// Filter modes applied to the service codes listed under Mail.FilterServiceCode.
		/// </summary>
		internal sealed class FilterTypes
		{
			internal const string Positive = "positive";
			internal const string Negative = "negative";
		}
		internal const bool Activated = false;
		/// <summary>
		/// 25 is the standard SMTP port.
		/// </summary>
		internal const int ServerPort = 25;
		internal const int RetryCount = 1;
		internal const int RetryPeriod = 0;
	}
	/// <summary>
	/// A .NET date format in which the quoted dot is a literal, so it produces a dot followed by
	/// the four-digit year, month and day.
	/// </summary>
	internal const string DatePattern = "'.'yyyy-MM-dd";
	internal const string Level = "DEBUG";
	internal const string FilePath = "%OZ_HOME%/logs/server.log";
	internal const bool Append = false;
	internal const bool ImmediateFlush = true;
	internal const string MaxFileSize = "10MB";
	internal const int MaxBackupIndex = 5;
	internal const LogType HttpStoreLogType = LogType.Manual;
	internal const string HttpStoreLocation = "%OZ_HOME%/logs";
	internal const LogType XmlStoreLogType = LogType.Manual;
	internal const string XmlStoreLocation = "%OZ_HOME%/logs";
	internal const int XmlStoreMaxCount = 0;
	internal const string ConsoleType = "Stdout";
	internal const bool BuiltinLoggingUser = false;
	internal const int MaxHistory = 0;
}
