using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;

namespace oz.server
{
	/// <summary>
	/// Lets an ASP.NET-style handler (System.Web.HttpContext) answer a request that came in on an
	/// HttpListener, as the HTML5/SVG viewer handler does in the bare HTTP server. The body is read
	/// at once; the handler's response goes out through the listener's response, which the caller
	/// closes after Complete.
	/// </summary>
	internal sealed class HttpListenerWorkerRequest : HttpWorkerRequest
	{
		private readonly HttpListenerContext m_context;
		private readonly byte[] m_body;

		internal HttpListenerWorkerRequest(HttpListenerContext context)
		{
			m_context = context;
			MemoryStream body = new MemoryStream();
			context.Request.InputStream.CopyTo(body);
			m_body = body.ToArray();
		}

		/// <summary>
		/// A context for the request, set as HttpContext.Current on this thread (the viewer
		/// handler writes some headers through it).
		/// </summary>
		internal static HttpContext CreateContext(HttpListenerContext context)
		{
			HttpContext current = new HttpContext(new HttpListenerWorkerRequest(context));
			// Mono's HttpRequest parses the form from the input stream on first use; the viewer
			// handler disposes that stream after reading the body, so the form is read first.
			System.Collections.Specialized.NameValueCollection form = current.Request.Form;
			HttpContext.Current = current;
			return current;
		}

		/// <summary>
		/// Sends what the handler left in the response buffer and clears HttpContext.Current.
		/// </summary>
		internal static void Complete(HttpContext current)
		{
			try
			{
				current.Response.Flush();
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		public override string GetUriPath() { return m_context.Request.Url.AbsolutePath; }
		public override string GetQueryString()
		{
			string query = m_context.Request.Url.Query;
			return query.Length > 0 ? query.Substring(1) : string.Empty;
		}
		public override string GetRawUrl() { return m_context.Request.RawUrl; }
		public override string GetHttpVerbName() { return m_context.Request.HttpMethod; }
		// HTTP/1.0 keeps System.Web from chunking the body itself; the listener frames the reply.
		public override string GetHttpVersion() { return "HTTP/1.0"; }
		public override string GetRemoteAddress() { return m_context.Request.RemoteEndPoint.Address.ToString(); }
		public override int GetRemotePort() { return m_context.Request.RemoteEndPoint.Port; }
		public override string GetLocalAddress() { return m_context.Request.LocalEndPoint.Address.ToString(); }
		public override int GetLocalPort() { return m_context.Request.LocalEndPoint.Port; }
		public override string GetServerName() { return m_context.Request.Url.Host; }
		public override string GetFilePath() { return GetUriPath(); }
		public override string GetPathInfo() { return string.Empty; }
		public override string GetAppPath() { return "/"; }
		public override string GetAppPathTranslated() { return PathFinder.HOME; }
		public override string GetFilePathTranslated() { return Path.Combine(PathFinder.HOME, GetUriPath().TrimStart('/')); }
		public override string GetKnownRequestHeader(int index)
		{
			return m_context.Request.Headers[GetKnownRequestHeaderName(index)];
		}
		public override string GetUnknownRequestHeader(string name) { return m_context.Request.Headers[name]; }
		public override string[][] GetUnknownRequestHeaders()
		{
			List<string[]> headers = new List<string[]>();
			foreach (string name in m_context.Request.Headers.AllKeys)
			{
				if (GetKnownRequestHeaderIndex(name) < 0)
					headers.Add(new string[] { name, m_context.Request.Headers[name] });
			}
			return headers.ToArray();
		}
		public override byte[] GetPreloadedEntityBody() { return m_body; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

		public override void SendStatus(int statusCode, string statusDescription)
		{
			m_context.Response.StatusCode = statusCode;
			m_context.Response.StatusDescription = statusDescription;
		}
		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}
		public override void SendUnknownResponseHeader(string name, string value)
		{
			if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
				m_context.Response.ContentType = value;
			else if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
				m_context.Response.ContentLength64 = long.Parse(value);
			else if (!string.Equals(name, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
				&& !string.Equals(name, "Connection", StringComparison.OrdinalIgnoreCase)
				&& !string.Equals(name, "Keep-Alive", StringComparison.OrdinalIgnoreCase))
				m_context.Response.AddHeader(name, value);
		}
		public override void SendResponseFromMemory(byte[] data, int length)
		{
			m_context.Response.OutputStream.Write(data, 0, length);
		}
		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			byte[] data = File.ReadAllBytes(filename);
			m_context.Response.OutputStream.Write(data, (int)offset, (int)length);
		}
		public override void SendResponseFromFile(IntPtr handle, long offset, long length)
		{
			throw new NotSupportedException();
		}
		public override void FlushResponse(bool finalFlush) { m_context.Response.OutputStream.Flush(); }
		public override void EndOfRequest() { }
	}
}
