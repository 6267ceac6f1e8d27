using System;
namespace oz.framework.ws
{
	/// <summary>
	/// OZWebServiceException has taken responsiblity for the common error that thrown from web services
	/// </summary>
	public class OZWebServiceException : System.ApplicationException
	{
		private oz.framework.errorcode.OZErrorCode m_errorCode ;

		/// <summary>
		/// Without an explicit code the error is reported as UNDEFINED.
		/// </summary>
		public OZWebServiceException(string msg):this(oz.framework.errorcode.OZErrorCode.UNDEFINED , msg)
		{
		}

		public OZWebServiceException(oz.framework.errorcode.OZErrorCode code , string msg):base(msg)
		{
			m_errorCode = code ;
		}

		/// <summary>
		/// Internal, so only this assembly reads the code; other callers see just the message.
		/// </summary>
		internal oz.framework.errorcode.OZErrorCode ErrorCode
		{
			get
			{
				return m_errorCode ;
			}
		}
	}
}
