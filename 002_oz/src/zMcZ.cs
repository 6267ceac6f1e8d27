using System;
using oz.framework.errorcode;
using com.jaltalin.log4oz;

/// <summary>
/// OZBindException that carries the NoLoggable marker, so loggers drop it. SecureLevelFactory
/// returns it when the inner exception is itself NoLoggable.
/// </summary>
internal class zMcZ : OZBindException, NoLoggable
{
	public zMcZ(OZErrorCode code, string source, string msg, Exception inner)
		: base(code, source, msg, inner)
	{
	}
}
