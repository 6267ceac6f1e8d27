/*
 * Binding error type built on OZCPException. Its constructors only choose defaults:
 * OZErrorCode.UNDEFINED when no code is given, and empty strings when no source or message is
 * given.
 */
using System;

using oz.framework.cp;
using oz.framework.errorcode;

public class OZBindException : OZCPException
{
    public OZBindException()
        : base(OZErrorCode.UNDEFINED, string.Empty, string.Empty, null)
    {
    }
    public OZBindException(string source, string msg)
        : base(OZErrorCode.UNDEFINED, source, msg, null)
    {
    }
    public OZBindException(string source, string msg, Exception inner)
        : base(OZErrorCode.UNDEFINED, source, msg, inner)
    {
    }
    /// <summary>
    /// Chains to the three-argument constructor, so the inner exception is null.
    /// </summary>
    public OZBindException(OZErrorCode code)
        : this(code, string.Empty, string.Empty)
    {
    }
    public OZBindException(OZErrorCode code, string source, string msg)
        : base(code, source, msg, null)
    {
    }
    public OZBindException(OZErrorCode code, string source, string msg, Exception inner)
        : base(code, source, msg, inner)
    {
    }
}
