/// <summary>
/// Keys for the monitor log, all prefixed MONITOR.: activation, file and rolling settings,
/// timestamp pattern, and a user appender with its class name.
/// </summary>
internal sealed class OZMonitorLogKeys
{
	internal const string Active = "MONITOR.Active";
	internal const string File = "MONITOR.File";
	internal const string Append = "MONITOR.Append";
	internal const string ImmediateFlush = "MONITOR.ImmediateFlush";
	internal const string MaxFileSize = "MONITOR.MaxFileSize";
	internal const string MaxBackupIndex = "MONITOR.MaxBackupIndex";
	internal const string TimePattern = "MONITOR.TimePattern";
	internal const string UserAppender = "MONITOR.USER_APPENDER";
	internal const string UserClassName = "MONITOR.USER_CLASSNAME";
}
