/*
 * Holds one product's license record: the product name, three key lines, and a case-insensitive,
 * sorted attribute dictionary that the named properties read through the indexer. The indexer
 * sends KEY, KEY1 and KEY2 to the key fields and every other name to the attributes. Reads return
 * an empty string for a missing value, so flag properties parse to false when the attribute is
 * absent. GetCurrentSystemInstance builds a record for the running machine. Write serializes a
 * record as a pair count followed by name/value string pairs, with a shorter field set for SPECIAL
 * products.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;
using oz.util;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.errorcode;
using oz.system2;
using OZClientInfo = ViewerLicenseChecker;
using OZClientManager = LicenseHandler;

namespace oz.framework.license
{
	internal class OZLicenseInfo
	{
		/// <summary>
		/// Fields that Write emits after PRODUCT and PRODUCT-VERSION: this default list for
		/// ordinary products, the special list below for SPECIAL ones.
		/// </summary>
		private static string[] s_defaultNames = new string[] {"OS-NAME", "IP", "EXPIRE-DATE"};
		private static string[] s_specialNames = new string[] {"MODULEPATH", "MAIN"};
		
		private string m_productName;      //  Product-Name
		private string m_key;          //  KEY
		private string m_key1;         // Second line of key
		private string m_key2;         // Third line of key
		private bool m_isSpecial;
		private IDictionary m_attributes = null;  // Attributes

		public bool IsSpecial {
			get {
				return m_isSpecial;
			}
		}
		
		public OZLicenseInfo(string product)
		{
			this.m_productName = product;
			// Because the list is case-insensitive, "ip" and "IP" name one entry; because it is
			// sorted, Write emits the remaining attributes in key order.
			this.m_attributes = CollectionsUtil.CreateCaseInsensitiveSortedList();
			// Any product name containing SPECIAL switches Write to the short special field set.
			this.m_isSpecial = (product.IndexOf("SPECIAL") >= 0);
		}

		
		public string ProductName
		{
			get
			{
				return m_productName;
			}

			set
			{
				this.m_productName = value;
			}
		}

		public string Key
		{
			get
			{
				return m_key;
			}

			set
			{
				this.m_key = value;
			}
		}

		public string Key1
		{
			get
			{
				return m_key1;
			}

			set
			{
				this.m_key1 = value;
			}
		}

		public string Key2
		{
			get
			{
				return m_key2;
			}

			set
			{
				this.m_key2 = value;
			}
		}

		public IDictionary Attributes
		{
			get
			{
				return m_attributes;
			}

			set
			{
				this.m_attributes = value;
			}
		}

		public string IPAddress
		{
			get
			{
				return this["IP"];
			}

			set
			{
				this["IP"] = value;
			}
		}

		public string OSName
		{
			get
			{
				return this["OS-NAME"];
			}

			set
			{
				this["OS-NAME"] = value;
			}
		}

		public string ExpireDate
		{
			get
			{
				return this["EXPIRE-DATE"];
			}

			set
			{
				this["EXPIRE-DATE"] = value;
			}
		}

		public string ProductVersion
		{
			get
			{
				return this["PRODUCT-VERSION"];
			}

			set
			{
				this["PRODUCT-VERSION"] = value;
			}
		}

		public bool UseWebService
		{
			get
			{
				return OZString.ParseBool(this["USE-WEBSERVICE"], false);
			}
		}

		public bool UseClearQuest
		{
			get
			{
				return OZString.ParseBool(this["USE-CLEARQUEST"], false);
			}
		}

		public string CPUCount
		{
			get
			{
				return this["CPU-COUNT"];
			}
		}

		public string MaxClient
		{
			get
			{
				return this["MAX-CLIENT"];
			}
		}

		/// <summary>
		/// Reads the dictionary directly, so an absent HOSTNAME gives null rather than the empty
		/// string the indexer returns.
		/// </summary>
		public string HostName
		{
			get
			{
				return m_attributes[ "HOSTNAME" ] as string;
			}
		}

		public bool ServerBind
		{
			get
			{
				return OZString.ParseBool(this["USE-SERVERBIND"], false);
			}
		}

		public bool UseEform 
		{
			get
			{
				return OZString.ParseBool(this["USE-EFORM"], false);
			}
		}

		public string UseSubMonitor
		{
			get
			{
				return m_attributes[ "USE-SUBMONITOR" ] as string;
			}
		}

		public string REQUESTURI
		{
			get
			{
				return this["REQUEST-URI"];
			}
		}

		public bool UseDIAOGUEFLOW
		{
			get
			{
				return OZString.ParseBool(this["USE-DIALOGUEFLOW"], false);
			}
		}
		public bool UseHANDWRITING
		{
			get
			{
				return OZString.ParseBool(this["USE-HANDWRITING"], false);
			}
		}
		
		public bool UseBRAILLE
		{
			get
			{
				return OZString.ParseBool(this["USE-BRAILLE"], false);
			}
		}

		public bool UseMultiScreenChat
		{
			get
			{
				return OZString.ParseBool(this["USE-MULTISCREEN-CHAT"], false);
			}
		}

		/// <summary>
		/// A value stored as a non-string type also reads as empty here.
		/// </summary>
		public string this[ string key ]
		{
			get
			{
				string s = m_attributes[ key ] as string;
				
				if (s != null)
					return s;
				
				return string.Empty;
			}

			set
			{
				// Only the exact upper-case names are routed to the key fields. The getter has no
				// such routing, so read the key lines through Key, Key1 and Key2.
				if ("KEY".Equals(key))
				{
					m_key = value;
				}
				else if ("KEY1".Equals(key))
				{
					m_key1 = value;
				}
				else if ("KEY2".Equals(key))
				{
					m_key2 = value;
				}
				else
				{
					m_attributes[ key ] = value;
				}
			}
		}

		public bool IsIPExist(string ip_dst)
		{
			string ip = this["IP"];
			return ip.IndexOf(ip_dst) >= 0;
		}
		
		// get field of current machin. 
		public static OZLicenseInfo GetCurrentSystemInstance(string pname, string pversion)
		{
			OZLicenseInfo inst = new OZLicenseInfo(pname);
			inst["PRODUCT-VERSION"] = pversion;
			inst["OS-NAME"] = OZSystem.OperatingSystemName;

			try
			{
				// Stores the host name and all of its addresses as comma-joined lists. A lookup
				// failure becomes an OZInitialException that includes the cause's message.
				inst["HOSTNAME"] = OZString.ToString(",", new string[] { Dns.GetHostName() });
				inst["IP"] = OZString.ToString(",", Dns.GetHostByName(Dns.GetHostName()).AddressList);
			}
			catch (Exception e)
			{
                 throw new OZInitialException(OZErrorCode.UNDEFINED, "OZ License Error. Can't detect Hostname or IP Address of this machine : " + e.Message);
			}

			// A host that resolves to no address is rejected as well.
			if (OZString.IsNullOrEmpty(inst["IP"]))
			{
				throw new OZInitialException(OZErrorCode.UNDEFINED, "OZ License Error. Can't detect IP Address of this machine.");
			}

			// EXPIRE-DATE is set to today's date in yyyy-MM-dd form.
			inst["EXPIRE-DATE"] = DateTime.Now.ToString( "yyyy-MM-dd" );
			return inst;
		}
		
		public void Write(OZDataStream @out, int length, int position)
		{
			OZClientInfo clientInfo = OZClientManager.ClientInfo;
			// For ordinary products the written count is the attribute count, plus three for the
			// device-count pairs when the client checker reports max client. SPECIAL products
			// instead write 5: the two special names plus PRODUCT, PRODUCT-VERSION and KEY.
			int capacity = Attributes.Count;
			if (clientInfo.IsMaxClient)
			{
				capacity += 3;
			}

			@out.WriteInt(IsSpecial ? s_specialNames.Length + 3 : capacity);
			// With length 3 and position 0, each name gets the prefix "1.", as in "1.PRODUCT";
			// with a length of 1 or less, names are written bare.
			@out.WriteString(attachCountPrefix(length, position, "PRODUCT"));
			@out.WriteString(ProductName);
			@out.WriteString(attachCountPrefix(length, position, "PRODUCT-VERSION"));
			@out.WriteString(ProductVersion);

			string[] names = (IsSpecial) ? s_specialNames : s_defaultNames;
			for (int i = 0; i < names.Length; i++)
			{
				@out.WriteString(attachCountPrefix(length, position, names[i]));
				@out.WriteString(this[names[i]]);
			}

			if (!IsSpecial)
			{
				IDictionary attrs = Attributes;
				foreach (DictionaryEntry e in attrs)
				{
					string ek = e.Key as string;
					// Skips names already written above, along with the two extra key lines and
					// UUID.
					if (!OZString.IsIncluded(ek, 
						new string[] { "PRODUCT", "PRODUCT-VERSION", "OS-NAME", "IP", "EXPIRE-DATE", "KEY1", "KEY2", "UUID" }))
					{
						@out.WriteString(attachCountPrefix(length, position, ek));
						@out.WriteString(e.Value as string);
					}
				}
			}
			else
			{
				@out.WriteString(attachCountPrefix(length, position, "KEY"));
				@out.WriteString(this.Key);
			}

			if (clientInfo.IsMaxClient)
			{
				// These three names are written without the count prefix.
				@out.WriteString("REGISTERED-ANDROID-COUNT");
				@out.WriteString("" + clientInfo.RegisteredAndroid);
				@out.WriteString("REGISTERED-IOS-COUNT");
				@out.WriteString("" + clientInfo.RegisteredIOS);
				@out.WriteString("REGISTERED-WINRT-COUNT");
				@out.WriteString("" + clientInfo.RegisteredWinRT);
			}
		}

		private static string attachCountPrefix(int count, int index, string value)
		{
			if (count <= 1)
			{
				return value;
			}
			
			return "" + (index + 1) + "." + value;
		}

		internal ServiceTarget Target
		{
			get
			{
				// Only these two exact product names narrow the target; any other product, SPECIAL
				// ones included, maps to All.
				switch (this.m_productName)
				{
					case "OZ-SERVER-FRAMEWORK-.NET-REPORT":
						return ServiceTarget.Report;
					case "OZ-SERVER-FRAMEWORK-.NET-APPLICATION":
						return ServiceTarget.Application;
				}

				return ServiceTarget.All;
			}
		}
	}
}
