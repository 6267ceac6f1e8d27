/*
 * Loads an XML client list into three case-insensitive lookup tables, keyed by MAC address, IP
 * address and HDD serial, each pointing at the zhfZ record of the client that listed the key. It
 * then decides whether a requesting environment belongs to a listed client. The base constructor
 * calls initialize while the object is built. IsValidClient later splits the environment's key
 * strings, finds a client through lookupClientInfo, and applies checkItem to each group in
 * all-or-any mode. While the list is inactive, every environment is accepted.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Xml;
using oz.framework.errorcode;
using oz.server;
using oz.util;
using zXdZ = oz.framework.cp.message.OZEnvironment;
using zLjZ = LogManagerException;
internal class ClientInfo : OZXmlConfigFile
{
	private const string ATTR_USE = "use";
	private const string ATTR_CHECK_ALL = "checkAll";
	private const string ELEM_CLIENT_LIST = "ClientList";
	private const string ELEM_CLIENT = "Client";
	private const string ELEM_MAC_ADDRESS = "MACAddress";
	private const string ELEM_IP_ADDRESS = "IPAddress";
	private const string ELEM_HDD_SERIAL = "HDDSerial";
	private const string ELEM_ITEM = "Item";
	private const int GROUP_MAC_ADDRESS = 1;
	private const int GROUP_IP_ADDRESS = 2;
	private const int GROUP_HDD_SERIAL = 3;
	private const string KEY_DELIMITER = "%OZ%";
	private const string ERROR_KEY = "error";
	/// <summary>
	/// Stays false unless initialize reads to the end of the document. A missing file, use=false,
	/// or an exception caught in the base constructor (this class passes throwOnError false) all
	/// leave it false, and IsValidClient then accepts everything.
	/// </summary>
	private bool _isActive;
	/// <summary>
	/// Each table maps a key string to the client that registered it. A key never belongs to two
	/// clients, because a client whose key is already registered is rejected when its Client
	/// element closes.
	/// </summary>
	private IDictionary _macAddressMap;
	private IDictionary _ipAddressMap;
	private IDictionary _hddSerialMap;
	internal override string Name
	{
		get
		{
			return "ClientInfo";
		}
	}
	/// <summary>
	/// throwOnError is false, so a missing or malformed client list is logged by the base class
	/// rather than thrown.
	/// </summary>
	internal ClientInfo():base(PathFinder.ClientInfoConfigFileName, false)
	{
	}
	/// <summary>
	/// Walks the reader once. Group elements choose which pending list receives Item text, and the
	/// closing Client tag commits the pending lists to the tables. The tables are created at entry,
	/// so they are non-null even when use=false returns early.
	/// </summary>
	protected internal override void initialize(XmlTextReader reader, bool throwOnError)
	{
		this._macAddressMap = CollectionsUtil.CreateCaseInsensitiveHashtable();
		this._ipAddressMap = CollectionsUtil.CreateCaseInsensitiveHashtable();
		this._hddSerialMap = CollectionsUtil.CreateCaseInsensitiveHashtable();
		// current is not reset between clients, so an Item is added to whichever group element was
		// opened last.
		IList current = null;
		IList macs = new ArrayList();
		IList ips = new ArrayList();
		IList hdds = new ArrayList();
		zhfZ client = null;
		int clientIndex = 0;
		while (reader.Read())
		{
			switch (reader.NodeType)
			{
			case XmlNodeType.Element:
				switch (reader.Name)
				{
				// use=false stops reading at once, leaving the tables empty and the list inactive.
				case ELEM_CLIENT_LIST:
					bool use = OZString.ParseBool(reader.GetAttribute(ATTR_USE));
					if (!use)
					{
						this._isActive = false;
						return;
					}
					break;
				// Client records are numbered from zero in document order. The index is used up
				// even if the client is later dropped as a duplicate.
				case ELEM_CLIENT:
					client = new zhfZ(clientIndex++);
					client.NeedToCheckAllClientInfo = OZString.ParseBool(reader.GetAttribute(ATTR_CHECK_ALL));
					break;
				case ELEM_MAC_ADDRESS:
					client.NeedToCheckAllMacAddress = OZString.ParseBool(reader.GetAttribute(ATTR_CHECK_ALL));
					current = macs;
					break;
				case ELEM_IP_ADDRESS:
					client.NeedToCheckAllIPAddress = OZString.ParseBool(reader.GetAttribute(ATTR_CHECK_ALL));
					current = ips;
					break;
				case ELEM_HDD_SERIAL:
					client.NeedToCheckAllHDDSerial = OZString.ParseBool(reader.GetAttribute(ATTR_CHECK_ALL));
					current = hdds;
					break;
				case ELEM_ITEM:
					current.Add(reader.ReadString());
					break;
				// Any element name outside the known set aborts loading. The base constructor
				// catches the exception, so the list stays inactive.
				default:
					throw new zLjZ(OZErrorCode.MNGR_CIM_GENERAL, null, "clientlist.xml format is wrong");
				}
				break;
			case XmlNodeType.EndElement:
				{
					string name = reader.Name;
					// The closing Client tag accepts or rejects the whole client as a unit. If any
					// of its keys is already owned by an earlier client, none of its keys are
					// registered.
					if (name != null && name == ELEM_CLIENT)
					{
						bool duplicated = false;
						int i = 0;
						int macCount = macs.Count;
						while (!duplicated && i < macCount)
						{
							duplicated = this._macAddressMap.Contains(macs[i]);
							i++;
						}
						int j = 0;
						int ipCount = ips.Count;
						while (!duplicated && j < ipCount)
						{
							duplicated = this._ipAddressMap.Contains(ips[j]);
							j++;
						}
						int k = 0;
						int hddCount = hdds.Count;
						while (!duplicated && k < hddCount)
						{
							duplicated = this._hddSerialMap.Contains(hdds[k]);
							k++;
						}
						// Example: client 0 lists MAC A, and client 1 lists MAC a plus IP B. The
						// tables ignore case, so client 1 collides on A, is only logged, and B
						// stays unregistered.
						if (duplicated)
						{
							this.logErrMessage(macs, ips, hdds);
						}
						else
						{
							client.MacAddressCount = macs.Count;
							client.IPAddressCount = ips.Count;
							client.HddSerialCount = hdds.Count;
							int l = 0;
							int macTotal = macs.Count;
							while (l < macTotal)
							{
								this._macAddressMap[macs[l]] = client;
								l++;
							}
							int m = 0;
							int ipTotal = ips.Count;
							while (m < ipTotal)
							{
								this._ipAddressMap[ips[m]] = client;
								m++;
							}
							int n = 0;
							int hddTotal = hdds.Count;
							while (n < hddTotal)
							{
								this._hddSerialMap[hdds[n]] = client;
								n++;
							}
						}
						// Both branches end here, so the next Client starts with empty lists.
						macs.Clear();
						ips.Clear();
						hdds.Clear();
					}
					break;
				}
			}
		}
		this._isActive = true;
	}
	private void logErrMessage(IList macs, IList ips, IList hdds)
	{
		StringBuilder stringBuilder = new StringBuilder(1024);
		stringBuilder.Append(Environment.NewLine);
		stringBuilder.Append("Duplicated Client Information");
		stringBuilder.Append(Environment.NewLine);
		stringBuilder.Append("MACAddress : ");
		OZString.BuildString(stringBuilder, macs);
		stringBuilder.Append(Environment.NewLine);
		stringBuilder.Append("IPAddress : ");
		OZString.BuildString(stringBuilder, ips);
		stringBuilder.Append(Environment.NewLine);
		stringBuilder.Append("HDDSerial : ");
		OZString.BuildString(stringBuilder, hdds);
		stringBuilder.Append(Environment.NewLine);
		xEnQ.Warn(stringBuilder.ToString());
	}
	/// <summary>
	/// Any environment passes while the list is inactive. Otherwise the first table hit picks the
	/// client, and an environment matching no key is refused.
	/// </summary>
	public bool IsValidClient(zXdZ environment)
	{
		if (!this._isActive)
		{
			return true;
		}
		string[] macs = this.parseClientKey(environment.MACAddresses);
		string[] ips = this.parseClientKey(environment.IPAddresses);
		string[] hdds = this.parseClientKey(environment.HDDSerials);
		zhfZ client = this.lookupClientInfo(macs, ips, hdds);
		if (client == null)
		{
			return false;
		}
		// With the client-wide flag, all three groups must pass; without it, one passing group is
		// enough. A group the client configured with no keys always passes checkItem.
		if (client.NeedToCheckAllClientInfo)
		{
			return this.checkItem(1, macs, client) && this.checkItem(2, ips, client) && this.checkItem(3, hdds, client);
		}
		return this.checkItem(1, macs, client) || this.checkItem(2, ips, client) || this.checkItem(3, hdds, client);
	}
	/// <summary>
	/// Searches MAC keys first, then IP, then HDD serial, and returns the first client found. A MAC
	/// hit therefore decides the client even if a supplied IP is registered to another one.
	/// </summary>
	private zhfZ lookupClientInfo(string[] macs, string[] ips, string[] hdds)
	{
		for (int i = 0; i < macs.Length; i++)
		{
			if (this._macAddressMap.Contains(macs[i]))
			{
				return (zhfZ)this._macAddressMap[macs[i]];
			}
		}
		for (int j = 0; j < ips.Length; j++)
		{
			if (this._ipAddressMap.Contains(ips[j]))
			{
				return (zhfZ)this._ipAddressMap[ips[j]];
			}
		}
		for (int k = 0; k < hdds.Length; k++)
		{
			if (this._hddSerialMap.Contains(hdds[k]))
			{
				return (zhfZ)this._hddSerialMap[hdds[k]];
			}
		}
		return null;
	}
	/// <summary>
	/// Null, empty, or the literal error (in any case) yields no keys; otherwise the string is
	/// split on the %OZ% delimiter. Example: "A%OZ%B" gives the two keys A and B.
	/// </summary>
	private string[] parseClientKey(string key)
	{
		if (OZString.IsNullOrEmpty(key) || OZString.EqualsIgnoreCase(key, ERROR_KEY))
		{
			return new string[0];
		}
		return OZString.Split(key, KEY_DELIMITER);
	}
	/// <summary>
	/// Groups 1, 2 and 3 select the MAC, IP and HDD tables, each with its configured count and
	/// per-group flag; any other group fails.
	/// </summary>
	private bool checkItem(int group, string[] keys, zhfZ client)
	{
		bool checkAll = false;
		int count = 0;
		IDictionary map = null;
		switch (group)
		{
		case 1:
			count = client.MacAddressCount;
			map = this._macAddressMap;
			checkAll = client.NeedToCheckAllMacAddress;
			break;
		case 2:
			count = client.IPAddressCount;
			map = this._ipAddressMap;
			checkAll = client.NeedToCheckAllIPAddress;
			break;
		case 3:
			count = client.HddSerialCount;
			map = this._hddSerialMap;
			checkAll = client.NeedToCheckAllHDDSerial;
			break;
		default:
			return false;
		}
		if (checkAll)
		{
			// All-keys mode: every configured key of this group must appear among the supplied
			// keys. Example: a client configured with MACs A and B. Supplying A, B, C gives
			// matched 2, equal to count 2, so true. Supplying A alone fails early, because 2
			// exceeds 1.
			if (count > keys.Length)
			{
				return false;
			}
			int matched = 0;
			for (int i = 0; i < keys.Length; i++)
			{
				// A key absent from the table yields null from the indexer, which is not counted
				// as a match.
				if (client.Equals(map[keys[i]]))
				{
					matched++;
				}
			}
			return matched == count;
		}
		else
		{
			// Any-key mode: a group with no configured keys passes; otherwise one supplied key
			// owned by this client is enough.
			if (count == 0)
			{
				return true;
			}
			for (int j = 0; j < keys.Length; j++)
			{
				if (client.Equals(map[keys[j]]))
				{
					return true;
				}
			}
			return false;
		}
	}
}
