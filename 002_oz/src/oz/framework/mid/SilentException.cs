/*
 * Exception that carries an error code, source and message like its base OZCPException, and also
 * marks itself NoLoggable. Constructors without a code use OZErrorCode.UNDEFINED, and those
 * without a source or message pass empty strings.
 */
using System;
using oz.framework.errorcode;
using FrameworkException = oz.framework.cp.OZCPException;

namespace oz.framework.mid
{
	/// <summary>
	/// This exception is do not reported to developer. All exceptional cases must be reported
	/// to caller.
	/// </summary>
	internal class SilentException : FrameworkException, com.jaltalin.log4oz.NoLoggable
	{
		public SilentException() : base(OZErrorCode.UNDEFINED, String.Empty, String.Empty, null)
		{
		}

		public SilentException(string source, string msg) : base(OZErrorCode.UNDEFINED, source, msg, null)
		{
		}
		
		public SilentException(string source, string msg, Exception inner) : base(OZErrorCode.UNDEFINED, source, msg, inner)
		{
		}

		/// <summary>
		/// Chains to the three-argument constructor, so source and message become empty strings and
		/// no inner exception is kept.
		/// </summary>
		public SilentException(OZErrorCode code) : this(code, String.Empty, String.Empty)
		{
		}

		public SilentException(OZErrorCode code, string source, string msg) : base(code, source, msg, null)
		{
		}
		
		public SilentException(OZErrorCode code, string source, string msg, Exception inner) : base(code, source, msg, inner)
		{
		}
	}
}
