using System;

using oz.framework.cp;
using oz.framework.errorcode;

/// <summary>
/// A mail configuration (alias or Mail.* settings) is missing, duplicated or cannot be used.
/// </summary>
internal class z5eZ : OZCPException
{
	public z5eZ(string msg) : base(OZErrorCode.UNDEFINED, "MailManager", msg, null)
	{
	}
}
