namespace com.jaltalin.log4oz
{
	/// <summary>
	/// Marker for exceptions that loggers drop without writing an entry.
	/// </summary>
	public interface NoLoggable
	{
	}
}
