using oz.framework.cp.io;
using oz.util;

namespace oz.usl
{
	/// <summary>
	/// Client half of a USL plug-in. A secure stream method that returns null leaves the stream
	/// as it is.
	/// </summary>
	public abstract class OZUSLClient
	{
		public string ServerIP;
		public string ServerURL;

		public abstract OZDataStream CreateSecureInputStream(OZDataStream input, OZAttributeList parameters);

		public abstract OZDataStream CreateSecureOutputStream(OZDataStream output, OZAttributeList parameters);
	}
}
