/*
 * Loads the vendor configuration XML into a case-insensitive table of VendorInfo objects keyed by
 * vendor name. initialize streams through the file: a VENDOR start tag creates a new VendorInfo,
 * the child elements that follow fill it in, and the VENDOR end tag builds its key template and
 * stores it. Child elements therefore only make sense inside a VENDOR element. GetVendorInfo looks
 * a vendor up by name and, by default, throws when none matches.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;

using oz.util;
using oz.server;
using oz.framework.cp;
using oz.framework.db;
using oz.framework.policy;
using oz.framework.errorcode;
using PersistXmlFile = OZXmlConfigFile;

namespace oz.server
{
	internal class VendorConfigException : OZCPException
	{
		public VendorConfigException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// Represents an Vendor configuration file.
	/// </summary>
	internal class VendorConfig : PersistXmlFile
	{
		private const string XML_ELEMENT_VENDOR					= "VENDOR";
		private const string XML_ELEMENT_VENDORINFO_DRIVER		= "DRIVER";
		private const string XML_ELEMENT_VENDORINFO_URL			= "URL";
		private const string XML_ELEMENT_VENDORINFO_ITEM		= "ITEM";
		private const string XML_ELEMENT_PARAMETER_FLAG			= "PARAMETER_FLAG";
		private const string XML_ELEMENT_VENDORINFO_FIELD_TYPE	= "FIELDTYPE";
		private const string XML_ELEMENT_VENDORINFO_EXTRAINFO	= "INFO";
		private const string XML_ELEMENT_HANDLER				= "HANDLER";
		private const string XML_ELEMENT_MARS					= "MARS";
		private const string XML_ELEMENT_COMMAND_PROPERTY		= "ADO_NET_COMMAND_PROPERTY";
		private const string XML_ELEMENT_DBES					= "DBESCAPESTRING";

		internal override string Name
		{
			get
			{
				return "Vendor";
			}
		}

		private IDictionary m_vms;

		// <summary>
		// Initializes a new instance of the <see cref="VendorConfig "/> class.
		// </summary>
		internal VendorConfig() : 
			base(PathFinder.DatabaseVendorConfigFileName, false, OZSystem.IsBareServer) {}

		protected internal override void initialize(XmlTextReader reader, bool throwOnError)
		{
			// Each load starts a fresh table. Names that differ only in case map to one vendor,
			// and a later vendor replaces an earlier one with the same name.
			m_vms = CollectionsUtil.CreateCaseInsensitiveHashtable();

			VendorInfo vendor = null;

			while(reader.Read())
			{
				if(XmlNodeType.EndElement == reader.NodeType)
				{
					if(XML_ELEMENT_VENDOR == reader.Name)
					{
						// Runs at the vendor's end tag, after all of its ITEM elements have been
						// read, because the key template is built from them.
						vendor.InitializeKeyFormat();

						if (logger.IsDebugEnabled)
							logger.Debug(vendor.ToString());

						m_vms[vendor.Name] = vendor;
					}
				}
				else if(XmlNodeType.Element == reader.NodeType)
				{
					switch(reader.Name)
					{
						case XML_ELEMENT_VENDOR:
							vendor = new VendorInfo();
							vendor.Name = reader.GetAttribute("NAME");
							break;

						case XML_ELEMENT_VENDORINFO_DRIVER:
							// SUPPORTFUNCTION is read from the DRIVER element itself, before the
							// reader moves on to its NET child.
							vendor.SupportFunction = OZString.EqualsIgnoreCase("true",reader.GetAttribute("SUPPORTFUNCTION"));
							if(moveToSpecificElement(reader, "NET"))
								vendor.Driver = reader.ReadString();
							break;

						case XML_ELEMENT_VENDORINFO_URL:
							if(moveToSpecificElement(reader, "NET"))
								vendor.UrlFormat = reader.ReadString();
							break;

						case XML_ELEMENT_VENDORINFO_ITEM:
							vendor.Items.Add(reader.GetAttribute("KEY"));
							break;

						case XML_ELEMENT_PARAMETER_FLAG:
							// Reads forward to the first node named NET. Its TYPE attribute
							// selects the parameter style, with Named as the default passed to
							// ParseEnum, and its text is the flag.
							while(reader.Read())
								if("NET" == reader.Name)
									break;

							vendor.ParameterStyle = (ParameterStyle)OZString.ParseEnum(
								reader.GetAttribute("TYPE"), ParameterStyle.Named);
							vendor.ParameterFlag  = reader.ReadString();
							break;

						case XML_ELEMENT_VENDORINFO_FIELD_TYPE:
							vendor.AddFieldType(reader.GetAttribute("NAME"), reader.ReadString());
							break;

						case XML_ELEMENT_VENDORINFO_EXTRAINFO:
							vendor.AddExtraInfo(reader.GetAttribute("KEY"), reader.ReadString());
							break;

						case XML_ELEMENT_HANDLER:
							if(moveToSpecificElement(reader, "NET"))
								vendor.HandlerFullName = reader.ReadString();
							break;
						case XML_ELEMENT_MARS:	
						    if(OZString.ParseBool(reader.GetAttribute("ACTIVE")))
						    {
						        int majorVersion = OZString.ParseInt(reader.GetAttribute("MAJOR_VERSION"));
						        int minorVersion = OZString.ParseInt(reader.GetAttribute("MINOR_VERSION"));
								// Turned on when the runtime's major version is above
								// MAJOR_VERSION, or equal to it with a minor version of at least
								// MINOR_VERSION. On runtime 4.0, a minimum of 2.0 passes and 4.5
								// does not. When ACTIVE is not true the flag keeps its false
								// default.
								vendor.AllowMultipleActiveResultSets = Environment.Version.Major > majorVersion ? true : Environment.Version.Major == majorVersion ? Environment.Version.Minor >= minorVersion: false  ;
						    }

						    break;
						case XML_ELEMENT_COMMAND_PROPERTY:
							vendor.AddCommandProperty(reader.GetAttribute("KEY"), reader.GetAttribute("TYPE"), reader.ReadString());
							break;
						case XML_ELEMENT_DBES:
							vendor.AddDBExpression(reader.GetAttribute("KEY"),reader.ReadString());
							break;
					}
				}
			}
		}

		internal override void Release()
		{
			m_vms.Clear();
			m_vms = null;
		}

		/// <summary>
		/// Moves from the current start tag to the first node inside it named targetNode. Returns
		/// false for a self-closing tag or when the tag's end is reached first.
		/// </summary>
		private bool moveToSpecificElement(XmlTextReader reader, string targetNode)
		{
			if (reader.IsEmptyElement)
				return false;

			string parent = reader.Name;
			while (reader.Read())
			{
				if (XmlNodeType.EndElement == reader.NodeType && reader.Name == parent)
					return false;
				else if (reader.Name == targetNode)
					return true;
			}
			return false;
		}

		internal VendorInfo GetVendorInfo(string vendorName)
		{
			return GetVendorInfo(vendorName, true);
		}

		/// <summary>
		/// Returns null for an unknown vendor only when throwsError is false; otherwise it logs the
		/// problem and throws.
		/// </summary>
		internal VendorInfo GetVendorInfo(string vendorName, bool throwsError)
		{
			VendorInfo vi = m_vms[vendorName] as VendorInfo;
			if(null == vi)
			{
				if(throwsError)
				{
					string msg = "Cannot find matching vendor information of " + vendorName;
					logger.Error(msg);
					throw new OZCPException(msg);
				}
			}

			return vi;
		}

		/// <summary>
		/// Adds a vendor to the same table, or replaces the one with that name.
		/// </summary>
		internal void AddVendorInfo(VendorInfo vi)
		{
			m_vms[vi.Name] = vi;
		}
	}
}
