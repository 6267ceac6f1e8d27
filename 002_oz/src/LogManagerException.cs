using System;

using oz.util; 
using oz.framework.errorcode; 
using oz.framework.cp;

/// <summary>
/// Throws when major fatal exception occurs in OpenZone C/F.
/// </summary>
/// <remarks>
/// Constructor initialized with 2 string param (message log source class name and the messaage).
/// </remarks>
internal class LogManagerException : OZCPException {
	/// <summary>
	/// Every constructor ends in the four-argument one. An omitted code becomes UNDEFINED, an
	/// omitted source or message becomes empty, and an omitted inner exception becomes null.
	/// </summary>
	public LogManagerException():  this(OZErrorCode.UNDEFINED, string.Empty, string.Empty, null) {}
	public LogManagerException(string source, string msg) : this(OZErrorCode.UNDEFINED, source, msg, null) {}
	public LogManagerException(string msg) : this(string.Empty, msg) {}
	public LogManagerException(string source, string msg, Exception inner) : this(OZErrorCode.UNDEFINED, source, msg, inner) {}

	public LogManagerException(OZErrorCode code) : this(code, string.Empty, string.Empty) {}
	public LogManagerException(OZErrorCode code, string source, string msg) : this(code, source, msg, null)  { }
	public LogManagerException(OZErrorCode code, string source, string msg, Exception inner) : base(code, source, msg, inner) {}
}
