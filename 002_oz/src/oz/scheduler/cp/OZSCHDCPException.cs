/*
 * Exception type for scheduler protocol errors that passes an error code and message to
 * OZCPException.
 */
using oz.framework.cp;
using oz.framework.errorcode;
using System;

namespace oz.scheduler.cp
{
    class OZSCHDCPException : OZCPException
    {
        public OZSCHDCPException(OZErrorCode errorCode, String msg)
            : base(errorCode, msg)
        { }
    }
}
