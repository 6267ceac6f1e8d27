/*
 * An OZCPException with the same two constructors that also implements NoLoggable, adding no
 * members of its own.
 */
using oz.framework.cp;
using oz.framework.errorcode;
using com.jaltalin.log4oz;
internal class OZCPNoLogException : OZCPException, NoLoggable
{
	public OZCPNoLogException(string msg):base(msg)
	{
	}
	public OZCPNoLogException(OZErrorCode errorCode, string msg):base(errorCode, msg)
	{
	}
}
