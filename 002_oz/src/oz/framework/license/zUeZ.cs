/*
 * License exceptions. OZSpecialLicenseException derives from ApplicationException and keeps its
 * own code and message, while OZSpecialLicenseCPException is the OZCPException form.
 */
using System;
using oz.framework.cp;
using oz.framework.errorcode;
namespace oz.framework.license
{
	public class OZSpecialLicenseException : ApplicationException
	{
		private OZErrorCode m_errorCode;
		private string m_msg;
		internal OZErrorCode ErrorCode
		{
			get
			{
				return this.m_errorCode;
			}
		}
		/// <summary>
		/// Hides Exception.Message for callers inside the assembly. The base is constructed without
		/// msg, so reading Message through an Exception reference gives the framework's default
		/// text.
		/// </summary>
		internal string Message
		{
			get
			{
				return this.m_msg;
			}
		}
		/// <summary>
		/// Without a code, the error is OZErrorCode.UNDEFINED.
		/// </summary>
		public OZSpecialLicenseException(string msg):this(OZErrorCode.UNDEFINED, msg)
		{
		}
		public OZSpecialLicenseException(OZErrorCode code, string msg)
		{
			this.m_errorCode = code;
			this.m_msg = msg;
		}
	}
}
internal class OZSpecialLicenseCPException : OZCPException
{
	public OZSpecialLicenseCPException(string msg):base(msg)
	{
	}
	internal OZSpecialLicenseCPException(OZErrorCode code, string msg):base(code, msg)
	{
	}
}
