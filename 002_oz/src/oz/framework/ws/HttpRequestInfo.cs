/*
 * Carries an HTTP request's URL, method, body and timeout together.
 */
namespace oz.framework.ws
{
	internal class HttpRequestInfo
	{
		internal string RequestUrl;
		internal string RequestMethod;
		internal string RequestBody;
		internal int Timeout;
	}
}
