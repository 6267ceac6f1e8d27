/*
 * An OZCPException subtype for log errors, with an optional error code.
 */
using oz.framework.cp;
using oz.framework.errorcode;
internal sealed class OZLogException : OZCPException
{
	public OZLogException(string msg):base(msg)
	{
	}
	public OZLogException(OZErrorCode code, string msg):base(code, msg)
	{
	}
}
