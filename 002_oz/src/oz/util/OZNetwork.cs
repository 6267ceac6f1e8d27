using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace oz.util
{
	/// <summary>
	/// Network facts of this machine.
	/// </summary>
	internal sealed class OZNetwork
	{
		private OZNetwork()
		{
		}

		/// <summary>
		/// The IPv4 addresses of this host, in the order the resolver gives them.
		/// </summary>
		internal static string[] GetSystemIPs()
		{
			ArrayList ips = new ArrayList();
			foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
			{
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					ips.Add(address.ToString());
				}
			}
			return (string[])ips.ToArray(typeof(string));
		}
	}
}
