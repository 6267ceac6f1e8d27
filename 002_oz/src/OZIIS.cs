using System;
using System.Web;

/// <summary>
/// Helpers for requests that arrive through IIS/ASP.NET.
/// </summary>
internal static class OZIIS
{
	/// <summary>
	/// The URL of the current request without its query, e.g.
	/// "http://host:8080/oz/server?newFrame" gives "http://host:8080/oz/server".
	/// </summary>
	internal static string RequestURI(HttpContext context)
	{
		if (context == null || context.Request == null || context.Request.Url == null)
			return string.Empty;
		return context.Request.Url.GetLeftPart(UriPartial.Path);
	}
}
