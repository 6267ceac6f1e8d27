using System;

namespace oz.platform.hm
{
	/// <summary>
	/// One HTML5 manager (scheduler) entry of the HTML5/SVG viewer settings: its alias, address,
	/// the server URL it reports back and whether it takes requests.
	/// </summary>
	internal class Html5SchedulerInfo
	{
		private string m_ip;
		private int m_port;
		private string m_alias;
		private string m_serverURL;
		private bool m_active = true;

		internal Html5SchedulerInfo(string ip, int port, string alias, string serverURL)
		{
			m_ip = ip;
			m_port = port;
			m_alias = alias;
			m_serverURL = serverURL == null ? "" : serverURL;
		}

		internal string Alias
		{
			get { return m_alias; }
		}

		internal string ServerURL
		{
			get { return m_serverURL; }
		}

		internal string Html5ManagerIP
		{
			get { return m_ip; }
		}

		internal int Html5ManagerPort
		{
			get { return m_port; }
		}

		internal bool Active
		{
			get { return m_active; }
			set { m_active = value; }
		}
	}
}
