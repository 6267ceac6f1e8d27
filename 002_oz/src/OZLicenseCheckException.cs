/*
 * A separate OZCPException type for license check failures, with an optional error code.
 */
using oz.framework.cp;
using oz.framework.errorcode;
internal sealed class OZLicenseCheckException : OZCPException
{
	public OZLicenseCheckException(string msg):base(msg)
	{
	}
	public OZLicenseCheckException(OZErrorCode code, string msg):base(code, msg)
	{
	}
}
