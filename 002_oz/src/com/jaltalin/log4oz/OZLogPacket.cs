namespace com.jaltalin.log4oz
{
	

	/// <summary>
	///   Log4 OZ class object that encapsulates all the 
	///   information for logging. It is the unit of work used in 
	///   all loggers.
	/// 
	/// </summary>
	public class OZLogPacket
	{
		public OZLogPacket(string subCategory, string category, LogLevel priority, string message, System.Exception ex)
		{
			m_subCategory = subCategory;
			m_category = category;
			m_priority = priority;
			// A null message is stored as an empty string, so Message never returns null.
			m_message = (message == null)?string.Empty:message;
			// Only the exception's text is kept; with no exception it stays null, which is what
			// ContainsException tests.
			m_stackTrace = (null == ex)?null:ex.ToString();
			// The time is taken when the packet is built, not when it is formatted or written.
			m_timeStamp = oz.util.OZSystem.CalculateTimeInMillis(System.DateTime.Now);
			// This is null when the logging thread was never given a name.
			m_threadName = System.Threading.Thread.CurrentThread.Name;
		}
		
		/// <summary>
		///   Get The time of log server booting time.
		/// </summary>
		public static long ServerBootTime
		{
			get
			{
				return s_bootTime;
			}
			
		}
		/// <summary>
		///   Get The time when the log occurred.
		/// </summary>
		public long TimeStamp
		{
			get
			{
				return m_timeStamp;
			}
			
		}
		/// <summary>
		///   Get The time when the log occurred.
		/// </summary>
		public System.DateTime OccurredDateTime
		{
			get
			{
				return oz.util.OZSystem.ToDateTime(m_timeStamp);
			}
			
		}
		/// <summary>
		///   Returns the thread name
		/// </summary>
		/// <returns>  thread name </returns>
		public string ThreadName
		{
			get
			{
				return m_threadName;
			}
			
		}
		/// <summary>
		///   Returns the logging level
		/// </summary>
		/// <returns>  logging level </returns>
		public LogLevel Priority
		{
			get
			{
				return m_priority;
			}
			
		}
		/// <summary>
		///   Returns the logging subcategory.
		/// 
		///   [subcategory] - log message
		/// </summary>
		/// <returns>  logging subcategory </returns>
		public string SubCategory
		{
			get
			{
				return m_subCategory;
			}
			
		}
		/// <summary>
		///   Returns the log message.
		/// </summary>
		/// <returns>the message object to log
		/// </returns>
		public string Message
		{
			get
			{
				return m_message;
			}
			
		}
		/// <summary>
		///   Returns whether an exception stack trace is recorded
		/// </summary>
		/// <returns>  true if exception information is present </returns>
		public bool ContainsException
		{
			get
			{
				return !(null == m_stackTrace);
			}
			
		}
		/// <summary>
		///   Returns the stack trace of the exception.
		/// 
		///   If this object does not contain an exception, null is returned.
		/// </summary>
		/// <seealso cref="System.Exception.ToString">
		/// </seealso>
		public string StackTrace
		{
			get
			{
				return m_stackTrace;
			}
			
		}
		/// <summary>
		///   Returns the elapsed time since OZServer is booted.
		/// </summary>
		/// <returns>  Time since the log available </returns>
		public long ElapsedTime
		{
			get
			{
				// Both values come from CalculateTimeInMillis, so a boot stamp of 1000 and a
				// packet stamp of 4500 give 3500.
				return m_timeStamp - s_bootTime;
			}
			
		}
		
		private readonly string m_subCategory;
		private readonly string m_category;
		
		/// <summary>
		///   The logging level.
		/// </summary>
		private readonly LogLevel m_priority;
		
		/// <summary>
		///   The log message.
		/// </summary>
		private readonly string m_message;
		
		/// <summary>
		///   The exception stack trace.
		/// </summary>
		private readonly string m_stackTrace;
		
		/// <summary>
		///   Log recorded time.
		/// </summary>
		private readonly long m_timeStamp;
		
		/// <summary>
		///   The name of the thread where log occured.
		/// </summary>
		private readonly string m_threadName;
		
		/// <summary>
		///   The time OZServer is booted, calculated when the class is initialized.
		///   Used for calculating the elapsed time.
		/// </summary>
		private static long s_bootTime = oz.util.OZSystem.CalculateTimeInMillis(System.DateTime.Now);
	}
}
