using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

using oz.util;
using oz.framework.errorcode;
using oz.framework.license;
using oz.framework.log;
using LicenseManager = oz.script.LicenseInfo;

/// <summary>
/// Reads the licence XML and checks every entry in it against this machine and the signing
/// certificates. Every element that carries a PRODUCT attribute is one entry; its other XML
/// attributes, and the text of its attribute-less child elements, are the licence attributes
/// (KEY, KEY1 and KEY2 go to the key fields). Only entries that pass are published in
/// LicenseManager.LicenseAttributes, so a failing entry grants nothing.
/// </summary>
internal class LicenseChecker
{
	internal const string SPECIAL_PRODUCT = "OZ-SERVER-FRAMEWORK-SPECIAL";

	private static string s_expireDate = string.Empty;

	/// <summary>
	/// EXPIRE-DATE of the last entry that passed, or the registry fallback date.
	/// </summary>
	internal static string ExpireDate
	{
		get { return s_expireDate; }
		set { s_expireDate = value; }
	}

	/// <summary>
	/// One column per entry: row 0 holds the error text, or null when the entry passed, and row 1
	/// the entry's product name. A missing file throws MDUL_LICENSE_FILENOTFOUND; an unreadable
	/// file or an undetectable host throws with UNDEFINED.
	/// </summary>
	public string[,] Check(string fileName, string name, string version, IDictionary info)
	{
		OZLog log = (info == null) ? null : info[OZLicenseConst.OZLOG] as OZLog;

		if (OZString.IsNullOrEmpty(fileName) || !File.Exists(fileName))
		{
			throw new OZLicenseCheckException(OZErrorCode.MDUL_LICENSE_FILENOTFOUND, "OZ License Error. License file not found : " + fileName);
		}

		ArrayList entries = Load(fileName);
		if (entries.Count == 0)
		{
			throw new OZLicenseCheckException(OZErrorCode.UNDEFINED, "OZ License Error. No license entry in " + fileName);
		}

		OZLicenseInfo system;
		try
		{
			system = OZLicenseInfo.GetCurrentSystemInstance(name, version);
		}
		catch (Exception e)
		{
			throw new OZLicenseCheckException(OZErrorCode.UNDEFINED, e.Message);
		}

		string[,] result = new string[2, entries.Count];
		ArrayList passed = new ArrayList();
		for (int i = 0; i < entries.Count; i++)
		{
			OZLicenseInfo attrs = (OZLicenseInfo)entries[i];
			string error;
			try
			{
				error = CheckEntry(attrs, system, name, version, info);
			}
			catch (Exception e)
			{
				error = "OZ License Error. [" + attrs.ProductName + "] " + e.Message;
			}
			result[0, i] = error;
			result[1, i] = attrs.ProductName;
			if (error == null)
			{
				passed.Add(attrs);
				s_expireDate = attrs.ExpireDate;
			}
			else if (log != null)
			{
				log.Warn(error);
			}
		}

		LicenseManager.LicenseAttributes = (OZLicenseInfo[])passed.ToArray(typeof(OZLicenseInfo));
		return result;
	}

	/// <summary>
	/// Parses the licence file into one OZLicenseInfo per element with a PRODUCT attribute.
	/// </summary>
	private static ArrayList Load(string fileName)
	{
		XmlDocument doc = new XmlDocument();
		try
		{
			doc.Load(fileName);
		}
		catch (Exception e)
		{
			throw new OZLicenseCheckException(OZErrorCode.UNDEFINED, "OZ License Error. Can't read license file " + fileName + " : " + e.Message);
		}

		ArrayList entries = new ArrayList();
		foreach (XmlNode node in doc.SelectNodes("//*[@PRODUCT]"))
		{
			XmlElement element = (XmlElement)node;
			OZLicenseInfo attrs = new OZLicenseInfo(element.GetAttribute("PRODUCT").Trim());
			foreach (XmlAttribute attribute in element.Attributes)
			{
				if (attribute.Name != "PRODUCT")
				{
					attrs[attribute.Name] = attribute.Value;
				}
			}
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement != null && childElement.Attributes.Count == 0 && childElement.SelectNodes("*").Count == 0)
				{
					attrs[childElement.Name] = childElement.InnerText.Trim();
				}
			}
			entries.Add(attrs);
		}
		return entries;
	}

	/// <summary>
	/// Null when the entry is for this product and version, this machine, not expired, and signed;
	/// otherwise the reason it fails.
	/// </summary>
	private static string CheckEntry(OZLicenseInfo attrs, OZLicenseInfo system, string name, string version, IDictionary info)
	{
		string product = attrs.ProductName;
		bool special = SPECIAL_PRODUCT.Equals(product);
		string prefix = "OZ License Error. [" + product + "] ";

		if (!special && product != name && product != name + "-REPORT" && product != name + "-APPLICATION")
		{
			return prefix + "The license is not for " + name + ".";
		}

		// version
		if (OZString.IsNullOrEmpty(attrs.ProductVersion))
		{
			return prefix + "PRODUCT-VERSION is missing.";
		}
		if (MajorOf(attrs.ProductVersion) != MajorOf(version))
		{
			return prefix + "The license is for version " + attrs.ProductVersion + ", not " + version + ".";
		}

		// operating system
		string osName = attrs.OSName;
		if (OZString.IsNullOrEmpty(osName))
		{
			return prefix + "OS-NAME is missing.";
		}
		if (!system.OSName.StartsWith(osName.Trim(), StringComparison.OrdinalIgnoreCase))
		{
			return prefix + "The license is for OS " + osName + ", this machine runs " + system.OSName + ".";
		}

		// host name
		string hostName = attrs.HostName;
		if (!OZString.IsNullOrEmpty(hostName) && !ContainsAny(hostName, system["HOSTNAME"]))
		{
			return prefix + "The license is for host " + hostName + ", this machine is " + system["HOSTNAME"] + ".";
		}

		// IP address
		string ip = attrs.IPAddress;
		if (OZString.IsNullOrEmpty(ip))
		{
			return prefix + "IP is missing.";
		}
		if (!ContainsAny(ip, system.IPAddress))
		{
			return prefix + "The license is for IP " + ip + ", this machine has " + system.IPAddress + ".";
		}

		// CPU count
		string cpuCount = attrs.CPUCount;
		if (!OZString.IsNullOrEmpty(cpuCount))
		{
			int licensedCpus;
			if (!int.TryParse(cpuCount.Trim(), out licensedCpus))
			{
				return prefix + "CPU-COUNT " + cpuCount + " is not a number.";
			}
			if (OZSystem.CPUCount > licensedCpus)
			{
				return prefix + "The license is for " + licensedCpus + " CPUs, this machine has " + OZSystem.CPUCount + ".";
			}
		}

		// expiry
		DateTime expire;
		if (!ParseDate(attrs.ExpireDate, out expire))
		{
			return prefix + "EXPIRE-DATE is missing or not a date (yyyy-MM-dd).";
		}
		DateTime today;
		ParseDate(system.ExpireDate, out today);
		if (today > expire)
		{
			return prefix + "The license expired on " + attrs.ExpireDate + ".";
		}

		// signature
		if (OZString.IsNullOrEmpty(attrs.Key1) || OZString.IsNullOrEmpty(attrs.Key2))
		{
			return prefix + "KEY1 or KEY2 is missing.";
		}
		bool signed;
		try
		{
			signed = LicenseCertificateVerifier.certVerifyCheck70(attrs, attrs.Key1, attrs.Key2);
		}
		catch (ArgumentNullException)
		{
			// certAppend never supplied the root, CA and issuer certificates.
			return prefix + "The license key can't be verified : no signing certificate is loaded.";
		}
		catch (Exception e)
		{
			return prefix + "The license key can't be verified : " + e.Message;
		}
		if (!signed)
		{
			return prefix + "The license key is not valid.";
		}

		if (special)
		{
			return CheckSpecial(attrs, name, version, info, prefix);
		}
		return null;
	}

	/// <summary>
	/// A special licence names a plug-in (MODULEPATH, MAIN) whose file fingerprint must equal KEY.
	/// The plug-in is loaded only after the entry's signature has passed.
	/// </summary>
	private static string CheckSpecial(OZLicenseInfo attrs, string name, string version, IDictionary info, string prefix)
	{
		string modulePath = attrs["MODULEPATH"];
		if (OZString.IsNullOrEmpty(modulePath) || OZString.IsNullOrEmpty(attrs["MAIN"]))
		{
			return prefix + "MODULEPATH or MAIN is missing.";
		}
		modulePath = oz.server.PathFinder.ReplaceOZHOME(modulePath);
		if (!File.Exists(modulePath))
		{
			return prefix + "The module " + modulePath + " is not found.";
		}
		string fingerprint = attrs.Attributes.Contains("SPECIAL-VERSION")
			? LicenseCertificateVerifier.GetSpecialKeyEx(modulePath, attrs)
			: LicenseCertificateVerifier.GetSpecialKey(modulePath);
		if (!OZString.EqualsIgnoreCase(fingerprint, attrs.Key))
		{
			return prefix + "The module " + modulePath + " does not match the license key.";
		}
		string error = OZLicense.Load(modulePath, attrs, name, version, info);
		return (error == null) ? null : prefix + error;
	}

	private static int MajorOf(string version)
	{
		if (version == null)
		{
			return -1;
		}
		string major = version.Trim();
		int dot = major.IndexOf('.');
		if (dot >= 0)
		{
			major = major.Substring(0, dot);
		}
		int value;
		return int.TryParse(major, out value) ? value : -1;
	}

	/// <summary>
	/// True when one of the comma-separated licensed values equals, ignoring case, one of the
	/// comma-separated values of this machine.
	/// </summary>
	private static bool ContainsAny(string licensed, string current)
	{
		if (OZString.IsNullOrEmpty(current))
		{
			return false;
		}
		string[] have = current.Split(',');
		foreach (string want in licensed.Split(','))
		{
			string w = want.Trim();
			if (w.Length == 0)
			{
				continue;
			}
			foreach (string h in have)
			{
				if (string.Equals(w, h.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
		}
		return false;
	}

	private static bool ParseDate(string text, out DateTime date)
	{
		date = DateTime.MinValue;
		if (OZString.IsNullOrEmpty(text))
		{
			return false;
		}
		return DateTime.TryParseExact(text.Trim(), new string[] { "yyyy-MM-dd", "yyyyMMdd", "yyyy/MM/dd" },
			CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
	}
}
