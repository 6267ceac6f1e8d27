/*
 * An OZCPException for failures during server setup, such as loading command resources or
 * detecting this machine's host name and IP address. Each constructor passes its code, message and
 * inner exception to the base class.
 */
using System;

using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.dm.meta;
using oz.util;

namespace oz.framework.cp.message
{
	internal class OZInitialException : OZCPException
	{
		public OZInitialException(OZErrorCode eCode, string msg, Exception inner) : base( eCode, null, msg, inner )
		{
		}

		public OZInitialException(OZErrorCode eCode, string msg) : base( eCode, msg)
		{

		}

		public OZInitialException(OZErrorCode eCode, Exception inner)
            : base(eCode, string.Empty, string.Empty, inner)
		{
		}

		public OZInitialException(string msg, Exception inner)
            : base(msg,inner)
		{
		}

		public OZInitialException(string msg)
            : base(msg)
		{
		}
	}
}
