/*
 * Reads a data set's text from a URL. SetupDataSource stores the raw URL and the DOPOST and
 * URLENCODE flags. Each GetStream call resolves parameter references in the URL and can move the
 * query string into a form POST body. It then buffers the whole response in memory and passes it
 * to track, so Release closes it. A query designer run that has a design-time file reads that file
 * instead.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using oz.framework.errorcode;
using oz.framework.policy;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Statement that reads its text from an http(s) URL (tag OZHTTPSTATEMENT): URL, DOPOST,
	/// URLENCODE; with DOPOST the query part of the URL is sent as the request body.
	/// </summary>
	public sealed class OZHTTPStatement : OZStatement
	{
		private string m_url;
		private bool m_doPost;
		private bool m_urlEncode;

		public OZHTTPStatement() : base()
		{
		}

		[oz.script.js.JScriptProperty("URL")]
		public string URL
		{
			get { return Attribute["URL"]; }
			set { Attribute["URL"] = value; }
		}

		internal override string SourceLocation
		{
			get { return m_url; }
		}

		internal override void SetupDataSource(IStringDictionary attrs)
		{
			base.SetupDataSource(attrs);
			// Parameters in the URL are resolved only in GetStream, so each read uses the values
			// current at that moment.
			m_url = attrs["URL"];
			m_doPost = OZString.ParseBool(attrs["DOPOST"], false);
			m_urlEncode = OZString.ParseBool(attrs["URLENCODE"], false);
		}

		public override Stream GetStream()
		{
			if (UseDesignTimeFile)
			{
				return getDesignTimeFile();
			}

			string url = getValueDynamically(m_url);
			try
			{
				string body = null;
				int q = url.IndexOf('?');
				if (m_doPost && q >= 0)
				{
					body = url.Substring(q + 1);
					url = url.Substring(0, q);
				}
				if (m_urlEncode && body != null)
				{
					body = encodeQuery(body);
				}

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				if (body != null)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					request.ContentLength = bytes.Length;
					using (Stream rs = request.GetRequestStream())
					{
						rs.Write(bytes, 0, bytes.Length);
					}
				}

				WebResponse response = request.GetResponse();
				// The response is copied whole into memory so it can be closed here. The caller
				// gets a seekable stream at position 0.
				MemoryStream mem = new MemoryStream();
				using (Stream s = response.GetResponseStream())
				{
					s.CopyTo(mem);
				}
				response.Close();
				mem.Position = 0;
				return track(mem);
			}
			catch (WebException e)
			{
				// Only WebException is logged and rethrown as a bind exception; other exceptions
				// pass through unchanged.
				string msg = "Failed to read " + url + "; " + e.Message;
				log.Error(Name, msg, e);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.UNDEFINED, Name, msg, e);
			}
		}

		private static string encodeQuery(string query)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string pair in query.Split('&'))
			{
				if (sb.Length > 0)
				{
					sb.Append('&');
				}
				// Only the first '=' splits a pair, so "a=b=c" becomes "a=b%3Dc". A pair without
				// '=' is escaped whole. An empty pair keeps its place: "a=1&&b=2" stays
				// "a=1&&b=2".
				int eq = pair.IndexOf('=');
				if (eq < 0)
				{
					sb.Append(Uri.EscapeDataString(pair));
				}
				else
				{
					sb.Append(Uri.EscapeDataString(pair.Substring(0, eq))).Append('=').Append(Uri.EscapeDataString(pair.Substring(eq + 1)));
				}
			}
			return sb.ToString();
		}
	}
}
