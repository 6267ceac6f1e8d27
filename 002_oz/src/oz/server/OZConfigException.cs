using oz.framework.cp;
using oz.framework.errorcode;

namespace oz.server
{
	/// <summary>
	/// A settings entry that is missing, duplicated or does not fit the request.
	/// </summary>
	internal class OZConfigException : OZCPException
	{
		internal OZConfigException(string message) : base(message)
		{
		}

		internal OZConfigException(OZErrorCode code, string message) : base(code, message)
		{
		}
	}
}
