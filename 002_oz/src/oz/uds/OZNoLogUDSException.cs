namespace oz.uds
{
	/// <summary>
	/// Summary description for OZNoLogUDSException.
	/// </summary>
	/// <remarks>
	/// This class can do no log.
	/// </remarks>
	public class OZNoLogUDSException : OZUDSException, com.jaltalin.log4oz.NoLoggable
	{
		/// <summary>
		/// The NoLoggable marker is its only difference from OZUDSException.
		/// </summary>
		public OZNoLogUDSException(string msg): base(msg){}
	}
}
