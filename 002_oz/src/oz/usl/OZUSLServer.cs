using System.IO;
using System.Web;
using oz.util;

namespace oz.usl
{
	/// <summary>
	/// Server half of a user security logic (USL) plug-in, loaded by class name through the
	/// assembly settings. A secure stream method that returns null leaves the stream as it is.
	/// </summary>
	public abstract class OZUSLServer
	{
		public HttpContext CurrentHttpContext;
		public string ClientIP;
		public OZAttributeList ClientParameter = new OZAttributeList();
		public string RequestClassName;
		public int RequestFunctionType;

		public abstract Stream CreateSecureInputStream(Stream input);

		public abstract Stream CreateSecureOutputStream(Stream output);
	}
}
