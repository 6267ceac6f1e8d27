using oz.framework.cp;
using oz.framework.errorcode;

/// <summary>
/// Failure that carries an OZErrorCode, e.g. a missing password for an encrypted item.
/// </summary>
internal class ErrorCodeException : OZCPException
{
	public ErrorCodeException(OZErrorCode code, string msg) : base(code, msg)
	{
	}
}
