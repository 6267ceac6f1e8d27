using oz.framework.cp;
using oz.framework.errorcode;

namespace oz.dms
{
	/// <summary>
	/// A manager (such as the connection pools) failed; source names the manager.
	/// </summary>
	internal class ManagerException : OZCPException
	{
		internal ManagerException(OZErrorCode code, string source, string message) : base(code, source, message, null)
		{
		}
	}
}
