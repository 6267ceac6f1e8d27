/*
 * An OZCPException for external module errors. Both constructors are internal, so only this
 * assembly creates it.
 */
namespace oz.framework.external
{
	public class OZExternalModuleException : oz.framework.cp.OZCPException
	{

		internal OZExternalModuleException(string msg) : base(msg)
		{
		}

		internal OZExternalModuleException(oz.framework.errorcode.OZErrorCode code, string msg) : base(code, msg)
		{
		}
	}

}
