using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using oz.util;
using DataService;

namespace oz.server
{
	/// <summary>
	/// The bare HTTP server's viewer routes. A query naming an HTML5/SVG viewer operation goes to
	/// the viewer relay (SVGViewerHandler). A request carrying "ozserverexport" (query or form
	/// post) runs the report on the server: "ozserverexport=export" through ServerExport,
	/// "ozserverexport=print" through ServerPrint, with the keys those classes read (doc.cnt,
	/// ozd1..N, param1..N, export.filename, export.format, zip.encoding,
	/// OZ-Content-Disposition-Type). Failures answer 404 with the message, as the two classes do.
	/// </summary>
	internal static class OZHttpViewerRoutes
	{
		/// <summary>
		/// True when the request was one of these routes and has been answered. A form post
		/// without the export key has had its body read; body is then a copy of it, for the next
		/// handler.
		/// </summary>
		internal static bool Handle(HttpListenerContext context, ref Stream body)
		{
			HttpListenerRequest request = context.Request;
			string query = request.Url.Query;
			if (query.Length > 1 && Regex.IsMatch(query, SVGViewerHandler.AllCommands))
			{
				HttpContext current = HttpListenerWorkerRequest.CreateContext(context);
				try
				{
					new SVGViewerHandler().FetchMessage(current, query.Substring(1));
				}
				finally
				{
					HttpListenerWorkerRequest.Complete(current);
				}
				return true;
			}

			Dictionary<string, string> form = readForm(request, ref body);
			string command;
			if (form == null || !form.TryGetValue(DataServiceConstants.ServerExport, out command))
			{
				return false;
			}
			try
			{
				if (OZString.EqualsIgnoreCase(command, "export"))
				{
					ServerExport export = new ServerExport(context, form);
					Hashtable map = export.get_param_map();
					copy(form, map, "export.filename");
					copy(form, map, "export.format");
					export.MakeExport(map);
				}
				else if (OZString.EqualsIgnoreCase(command, "print"))
				{
					ServerPrint print = new ServerPrint(context, form);
					Hashtable map = print.get_param_map();
					copy(form, map, "export.filename");
					print.MakePDF(map);
				}
				else
				{
					IOUtil.SendMessage(context.Response, HttpStatusCode.NotFound, "Unknown command; " + DataServiceConstants.ServerExport + "=" + command);
				}
			}
			catch (Exception e)
			{
				// Bad document parameters (ServerExport/ServerPrint constructors) and a failed
				// report binary key end here.
				IOUtil.SendMessage(context.Response, HttpStatusCode.NotFound, e.Message);
			}
			return true;
		}

		/// <summary>
		/// Query parameters, and for a form post the body's parameters too (a body value wins).
		/// Null when neither can carry the export key.
		/// </summary>
		private static Dictionary<string, string> readForm(HttpListenerRequest request, ref Stream body)
		{
			bool isForm = request.HttpMethod == "POST" && request.ContentType != null
				&& request.ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase);
			if (!isForm && request.QueryString[DataServiceConstants.ServerExport] == null)
			{
				return null;
			}
			Dictionary<string, string> form = new Dictionary<string, string>();
			add(form, HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8));
			if (isForm)
			{
				MemoryStream copy = new MemoryStream();
				request.InputStream.CopyTo(copy);
				add(form, HttpUtility.ParseQueryString(Encoding.UTF8.GetString(copy.ToArray()), Encoding.UTF8));
				copy.Position = 0;
				body = copy;
			}
			return form;
		}

		private static void add(Dictionary<string, string> form, System.Collections.Specialized.NameValueCollection values)
		{
			foreach (string key in values.AllKeys)
			{
				if (key != null)
				{
					form[key] = values[key];
				}
			}
		}

		private static void copy(Dictionary<string, string> form, Hashtable map, string key)
		{
			string value;
			if (form.TryGetValue(key, out value) && !OZString.IsNullOrEmpty(value))
			{
				map[key] = value;
			}
		}
	}
}
