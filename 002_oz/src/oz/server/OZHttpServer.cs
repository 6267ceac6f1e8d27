/*
 * Runs the listener on a background accept thread that hands each request to the thread pool.
 * handle tries the routes in a fixed order: viewer and export routes first, then multipart POST,
 * then any other POST as a protocol message, and a file for everything else. Whatever happens, the
 * response is closed in finally. Stop closes the listener and clears the field, which ends the
 * accept loop.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using oz.framework.log;

namespace oz.server
{
	/// <summary>
	/// The bare server's HTTP mode, on HttpListener: protocol requests posted as a binary body go to
	/// MessageHandler, multipart posts to MultipartRequestHandler, and GET serves the files under
	/// the document root.
	/// </summary>
	internal sealed class OZHttpServer
	{
		private static OZLog log = OZLogManager.GetLogger("HttpServer");

		private string m_docRoot;
		private string m_host;
		private int m_port;
		private string m_ozdPath;
		private HttpListener m_listener;

		internal OZHttpServer(string docRoot, string host, int port, string ozdPath)
		{
			m_docRoot = docRoot;
			m_host = host;
			m_port = port;
			m_ozdPath = ozdPath;
		}

		internal void Start()
		{
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://" + m_host + ":" + m_port + "/");
			m_listener.Start();
			Thread thread = new Thread(new ThreadStart(acceptLoop));
			thread.IsBackground = true;
			thread.Name = "HttpServer";
			thread.Start();
		}

		internal void Stop()
		{
			if (m_listener != null)
			{
				m_listener.Close();
				m_listener = null;
			}
		}

		private void acceptLoop()
		{
			// After Stop, GetContext throws and the catch returns. Any other failure of GetContext
			// also ends the loop.
			while (m_listener != null && m_listener.IsListening)
			{
				try
				{
					HttpListenerContext context = m_listener.GetContext();
					// Each request runs on a pool thread, so a slow handler does not hold up
					// accepting the next one.
					ThreadPool.QueueUserWorkItem(new WaitCallback(handle), context);
				}
				catch (Exception)
				{
					return;
				}
			}
		}

		private void handle(object state)
		{
			HttpListenerContext context = (HttpListenerContext)state;
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				MultipartRequestHandler multipart = new MultipartRequestHandler();
				Stream body = request.InputStream;
				// Handle may have already read a form-post body. It then replaces body with a
				// copy, so the POST branch below reads that copy instead of the used-up input
				// stream.
				if (OZHttpViewerRoutes.Handle(context, ref body))
				{
					// HTML5/SVG viewer relay, server export and print.
				}
				else if (request.HttpMethod == "POST" && multipart.IsMultipartContent(request))
				{
					multipart.ParseRequest(request, response);
				}
				else if (request.HttpMethod == "POST")
				{
					response.ContentType = "application/octet-stream";
					new MessageHandler().FetchMessage(body, response.OutputStream, request.RemoteEndPoint.Address.ToString(), null, null, false, null);
				}
				else
				{
					serveFile(request, response);
				}
			}
			catch (Exception e)
			{
				log.Error("Failed to handle " + request.Url, e);
				// Writing the error can itself fail, for example once output has begun. That
				// failure is ignored so the finally block still closes the response.
				try
				{
					IOUtil.SendMessage(response, HttpStatusCode.InternalServerError, e.Message);
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				try
				{
					response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private void serveFile(HttpListenerRequest request, HttpListenerResponse response)
		{
			string relative = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
			string root = Path.GetFullPath(m_docRoot);
			string path = Path.GetFullPath(Path.Combine(root, relative));
			// The decoded path is resolved to a full path and must start with the root plus a
			// separator. With root /srv/doc, "/../etc/x" resolves to /etc/x and gets 404.
			if (!path.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(path))
			{
				IOUtil.SendMessage(response, HttpStatusCode.NotFound, "Cannot find " + request.Url.AbsolutePath);
				return;
			}
			// The whole file is read into memory so that ContentLength64 can be set before the
			// body is written.
			byte[] data = File.ReadAllBytes(path);
			response.ContentType = System.Web.MimeMapping.GetMimeMapping(path);
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
		}
	}
}
