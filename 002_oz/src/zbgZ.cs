using System;
using System.IO;
using System.Net.Sockets;

using oz.framework.cp.io;
using oz.platform.hm;
using oz.scheduler.cp.message;

/// <summary>
/// TCP channel to one scheduler / HTML5 manager. XQq connects (connection failures come out as
/// IOException, so callers can fail over to the next manager), Process sends one request and
/// reads the reply and closes, ProcessNotClose leaves the channel open so the reply's stream can
/// be read on; XQhq closes.
/// </summary>
internal class zbgZ
{
	private Html5SchedulerInfo m_info;
	private TcpClient m_client;
	private OZDataStream m_stream;

	internal zbgZ(Html5SchedulerInfo info)
	{
		if (info == null)
			throw new ArgumentNullException("info", "No HTML5 manager is available.");
		m_info = info;
	}

	internal void XQq()
	{
		if (m_client != null)
			return;

		// Connect timeout in seconds comes from the health-check settings (1 by default).
		int timeout = 1;
		if (zWjZ.SVGManager != null)
			timeout = zWjZ.SVGManager.Timeout;

		TcpClient client = new TcpClient();
		try
		{
			IAsyncResult ar = client.BeginConnect(m_info.Html5ManagerIP, m_info.Html5ManagerPort, null, null);
			if (!ar.AsyncWaitHandle.WaitOne(timeout * 1000) || !client.Connected)
			{
				client.Close();
				throw new IOException("Cannot connect to HTML5 manager " + m_info.Alias + " (" + m_info.Html5ManagerIP + ":" + m_info.Html5ManagerPort + ")");
			}
			client.EndConnect(ar);
		}
		catch (SocketException e)
		{
			client.Close();
			throw new IOException("Cannot connect to HTML5 manager " + m_info.Alias + "; " + e.Message, e);
		}
		m_client = client;
		m_stream = new OZDataStream(client.GetStream());
	}

	internal OZSCHDResponse Process(OZSCHDRequest request)
	{
		try
		{
			return ProcessNotClose(request);
		}
		finally
		{
			XQhq();
		}
	}

	internal OZSCHDResponse ProcessNotClose(OZSCHDRequest request)
	{
		XQq();
		request.Write(m_stream);
		try
		{
			return OZSCHDResponse.ReadResponse(m_stream);
		}
		catch (oz.scheduler.cp.OZSCHDCPException e)
		{
			// The manager refused the request (an error status): a failed viewer call.
			throw new zggZ(e.ErrorCode, e.Message);
		}
	}

	internal void XQhq()
	{
		if (m_stream != null)
		{
			try { m_stream.Close(); } catch (Exception) { }
			m_stream = null;
		}
		if (m_client != null)
		{
			try { m_client.Close(); } catch (Exception) { }
			m_client = null;
		}
	}
}
