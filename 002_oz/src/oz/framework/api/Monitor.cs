using System;
using oz.util;
using oz.framework.monitor;
using oz.framework.cp.mobjects;


namespace oz.framework.api {
	
	/// <summary>
	/// This class has methods to monitor server.
	/// </summary>
	/// 
	/// <example><code>
	///   /* Connect to server */
	///   Monitor mon = new Monitor("URL of Server", "Administrator Login ID", "Password", false, true);
	///   
	///   /* Get memory status of server. */
	///   MemoryStatus memStatus = mon.GetMemoryInfo();
	///   
	///   /* Get server information. */
	///   OZServerInfo serverInfo = mon.GetServerInfo();
	/// </code></example>
	public class Monitor
	{
		/// <summary>
		/// Every public method forwards to this one client, so all calls go out with the
		/// credentials given to the constructor.
		/// </summary>
		private MonitorClient m_api;

		/// <summary>
		/// Construct a Monitor object with given url and login information.
		/// Only Administrator can instantiate this class.
		/// </summary>
		/// 
		/// <param name="url">
		///   protocol://ip_address:port
		/// </param>
		/// <param name="id">User id of Administrator</param>
		/// <param name="password">Password of Administrator</param>
		/// <param name="autoLogin">
		///   Reserved field.
		/// </param>
		/// <param name="useUSL">
		///   Determines use of USL.
		/// </param>
		public Monitor(String url, String id, String password, bool autoLogin, bool useUSL)
		{
			m_api = new MonitorClient(url, id, password, autoLogin, useUSL);
		}

		/// <summary>
		/// Construct a Monitor object with given ip, port and login
		/// information.
		/// When you can not set url because of some reason, you should
		/// use this constructor.
		/// Only Administrator can instantiate Monitor. 
		/// </summary>
		/// 
		/// <param name="ip">IP address</param>
		/// <param name="port">Framework port</param>
		/// <param name="id">User id of Administrator</param>
		/// <param name="password">Password of Administrator</param>
		/// <param name="autoLogin">
		///   Reserved field.
		/// </param>
		/// <param name="useUSL">
		///   Determines use of USL.
		/// </param>
		public Monitor(String ip, int port, String id, String password, bool autoLogin, bool useUSL)
		{
			// The ip and port take the place of a URL. The other arguments mean the same as in the
			// URL constructor.
			m_api = new MonitorClient(ip, port, id, password, autoLogin, useUSL);
		}

		/// <summary>
		/// Get memory status of server.
		/// </summary>
		public MemoryStatus GetMemoryInfo()
		{
			// Each of these methods sends one request per call. Keep the result rather than
			// calling in a tight loop.
			return m_api.GetMemoryInfo();
		}

		/// <summary>
		/// Get server status of server.
		/// </summary>
		/// <example><code> 
		///    OZServerInfo serverInfo = mon.GetServerInfo();
		///    Console.WriteLine(serverInfo.ToString());
		/// </code></example>
		public OZServerInfo GetServerInfo()
		{
			return m_api.GetServerInfo();
		}

		/// <summary>
		/// Get log of server.
		/// </summary>
		public System.IO.Stream DownloadLog()
		{
			// The stream comes straight from the response and this class does not close it, so the
			// caller must.
			return m_api.DownloadLog();
		}
	}
}
