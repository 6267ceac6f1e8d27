/*
 * Exception for assembly load failures, built from a message alone or from an error code plus a
 * message.
 */
using System;
using oz.framework.cp;
using oz.framework.errorcode;

internal class AssemblyLoadException : OZCPException
{
    internal AssemblyLoadException(String msg) : base(msg)
    {
    }

    internal AssemblyLoadException(OZErrorCode code, String msg) : base(code, msg)
    {
    }
}
