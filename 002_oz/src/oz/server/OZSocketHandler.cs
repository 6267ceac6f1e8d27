/*
 * Serves one accepted socket and always shuts it down and closes it afterwards, whether the
 * request succeeded or threw. The socket's stream is both the request input and the reply output
 * for MessageHandler.
 */
using System;
using System.Net;
using System.Net.Sockets;
using oz.framework.log;

namespace oz.server
{
	/// <summary>
	/// Serves one accepted connection: one request, handed to MessageHandler, then the socket is
	/// closed.
	/// </summary>
	internal sealed class OZSocketHandler
	{
		private static OZLog log = OZLogManager.GetLogger("SocketHandler");

		private Socket m_socket;

		internal OZSocketHandler(Socket socket)
		{
			m_socket = socket;
		}

		internal void Run()
		{
			try
			{
				// Passing false leaves the socket open when the stream is disposed; the finally
				// block closes it.
				using (NetworkStream stream = new NetworkStream(m_socket, false))
				{
					string clientIP = ((IPEndPoint)m_socket.RemoteEndPoint).Address.ToString();
					new MessageHandler().FetchMessage(stream, stream, clientIP, m_socket, null, false, null);
					stream.Flush();
				}
			}
			catch (Exception e)
			{
				log.Error("Failed to handle the connection. ", e);
			}
			finally
			{
				try
				{
					// A peer that has already gone can make Shutdown throw, and Close must still
					// run.
					m_socket.Shutdown(SocketShutdown.Both);
				}
				catch (SocketException)
				{
				}
				m_socket.Close();
			}
		}
	}
}
