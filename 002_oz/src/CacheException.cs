/*
 * Exception for cache failures, taking either a message or an error code plus a message.
 */
using System;
using oz.framework.errorcode;
using oz.framework.cp;

internal class CacheException : OZCPException
{
	public CacheException(String msg) : base(msg)
	{
	}

	public CacheException(OZErrorCode code, String msg) : base(code, msg)
	{
	}
}
