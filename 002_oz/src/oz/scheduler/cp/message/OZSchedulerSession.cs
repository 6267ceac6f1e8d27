using System;

namespace oz.scheduler.cp.message
{
	/// <summary>
	/// One scheduler session and its progress: Current of Total steps done.
	/// </summary>
	internal class OZSchedulerSession
	{
		private string m_ip;
		private int m_port;
		private string m_alias;
		private string m_serverURL;
		private int m_current = 0;
		private int m_total = 1;

		internal OZSchedulerSession(string ip, int port, string alias, string serverURL)
		{
			m_ip = ip;
			m_port = port;
			m_alias = alias;
			m_serverURL = serverURL;
		}

		internal string IP
		{
			get { return m_ip; }
		}

		internal int Port
		{
			get { return m_port; }
		}

		internal string Alias
		{
			get { return m_alias; }
		}

		internal string ServerURL
		{
			get { return m_serverURL; }
		}

		internal int Current
		{
			get { return m_current; }
			set { m_current = value; }
		}

		/// <summary>
		/// Never below 1, so Current / Total is defined.
		/// </summary>
		internal int Total
		{
			get { return m_total; }
			set { m_total = value < 1 ? 1 : value; }
		}
	}
}
