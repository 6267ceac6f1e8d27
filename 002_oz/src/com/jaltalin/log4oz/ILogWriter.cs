namespace com.jaltalin.log4oz
{
	/// <summary>
	/// One log output (file, console or a user class named in the log settings).
	/// </summary>
	public interface ILogWriter
	{
		void WriteLog(OZLogPacket packet);

		/// <summary>
		/// Settings of the log configuration, given to user writers after loading.
		/// </summary>
		void SetProperties(oz.util.IStringDictionary props);

		void Release();
	}
}
