using System;
using oz.framework.errorcode;
using oz.framework.exception;
using oz.framework.cp;
using oz.framework.session;
using oz.util;

namespace oz.framework.cp
{	
    /// <summary>
    /// This exception denotes that processing a client request ends abnormally.
    /// </summary>
    internal class OZCPRequestException : OZCPException
    {
        /// <summary>
        /// The cast selects the base constructor that takes an inner exception, passing none.
        /// </summary>
        public OZCPRequestException(string msg) : base(msg, (Exception)null) { }
        public OZCPRequestException(OZErrorCode code, string msg) : base(code, msg) { }
    }
}
