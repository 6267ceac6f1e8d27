using oz.framework.cp;
using oz.framework.errorcode;

/// <summary>
/// Failure of an HTML5/SVG viewer call. The viewer service turns it into the JSON
/// {"errcode", "errmsg"} reply (or a 404 for downloads).
/// </summary>
internal class zggZ : OZCPException
{
	public zggZ(OZErrorCode code, string msg) : base(code, msg)
	{
	}
}
