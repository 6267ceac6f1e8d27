/*
 * An OZCPException subtype with two constructors: a message alone, or an error code with a
 * message.
 */
using oz.framework.cp;
using oz.framework.errorcode;

internal class OZServerRuntimeException : OZCPException
{
	public OZServerRuntimeException(string msg)
		: base(msg)
	{
	}

	internal OZServerRuntimeException(OZErrorCode code, string msg)
		: base(code, msg)
	{
	}
}
