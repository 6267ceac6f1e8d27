using System;
using System.Collections;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Web;
using oz.framework.log;
using oz.util;
using OZServerContext = zWjZ;
using LicenseAgent = LicenseHandler;

namespace oz.server
{
	/// <summary>
	/// The page that IIS (or any ASP.NET host) runs for the server. The first request starts the
	/// server context once per application domain, behind the licence check; each request is then
	/// routed: SOAP and data service calls to the web service, viewer commands to the SVG viewer,
	/// multipart posts to the upload handler, other posts to the protocol handler, and GET of an
	/// item to the repository.
	/// </summary>
	public class OZIISPage : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		private const string PRODUCT_NAME = "OZ-SERVER-FRAMEWORK-.NET";

		private static readonly object s_syncRoot = new object();
		private static string s_startError;

		private static OZLog log = OZLogManager.GetLogger("IISPage");

		public override void ProcessRequest(HttpContext context)
		{
			startContext();
			if (s_startError != null)
			{
				IOUtil.SendMessage(context.Response, System.Net.HttpStatusCode.ServiceUnavailable, s_startError);
				return;
			}

			HttpRequest request = context.Request;
			MultipartRequestHandler multipart = new MultipartRequestHandler();
			if (request.HttpMethod == "GET" && String.Equals(request.Url.Query, "?wsdl", StringComparison.OrdinalIgnoreCase))
			{
				// "<page>/ODIService?wsdl": the last path segment names the service.
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.ContentEncoding = System.Text.Encoding.UTF8;
				context.Response.Write(oz.framework.ws.WSDLGenerator.GenerateWSDL(request.Url.GetLeftPart(UriPartial.Path)));
			}
			else if (request.Headers["SOAPAction"] != null || request.Params["ozds.enable"] != null)
			{
				new WSHandler().ProcessRequest(context, this);
			}
			else if (Regex.IsMatch(request.Url.Query, SVGViewerHandler.AllCommands))
			{
				new SVGViewerHandler().FetchMessage(context, request.Url.Query.TrimStart('?'));
			}
			else if (request.HttpMethod == "POST" && multipart.IsMultipartContent(request))
			{
				multipart.ParseRequest(request, context.Response);
			}
			else if (request.HttpMethod == "POST")
			{
				context.Response.ContentType = "application/octet-stream";
				new MessageHandler().FetchMessage(null, context.Response.OutputStream, request.UserHostAddress, null, context, false, null);
			}
			else
			{
				new MessageHandler().FetchItemAcquisition(request.QueryString, context);
			}
		}

		/// <summary>
		/// Runs the server start once: settings home, managers, licence check, activation. A failure
		/// is kept and every later request is answered with it.
		/// </summary>
		private static void startContext()
		{
			lock (s_syncRoot)
			{
				if (OZServerContext.Initialized || s_startError != null)
				{
					return;
				}
				try
				{
					PathFinder.Initialize(ConfigurationSettings.AppSettings["ozserver.properties"]);
					OZServerContext.Initialize();
					string err = LicenseAgent.Check(PathFinder.LicenseFileName, PRODUCT_NAME, oz.framework.version.ServerVersion.Major, new Hashtable());
					if (err != null)
					{
						throw new Exception(err);
					}
					OZServerContext.Activate();
				}
				catch (Exception e)
				{
					log.Fatal("OZ Server failed to start. " + e.Message);
					OZServerContext.Release();
					// The reply names the error but carries no stack trace.
					s_startError = e.Message.Split('\n')[0].Trim();
				}
			}
		}
	}
}
