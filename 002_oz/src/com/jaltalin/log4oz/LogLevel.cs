namespace com.jaltalin.log4oz
{
	/// <summary>
	/// Log priorities, lowest first. LogWriterManager keeps entries whose level is at or above
	/// its threshold, which starts at 1 (DEBUG).
	/// </summary>
	public enum LogLevel
	{
		DEBUG = 1,
		INFO = 2,
		WARN = 3,
		ERROR = 4,
		FATAL = 5
	}
}
