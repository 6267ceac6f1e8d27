using System;

namespace oz.uds
{
	/// <summary>
	/// Summary description for OZUDSException.
	/// </summary>
	public class OZUDSException : System.ApplicationException
	{
		/// <summary>
		/// Keeps only the message; no inner exception is stored.
		/// </summary>
		public OZUDSException(string msg): base(msg){}
	}
}
