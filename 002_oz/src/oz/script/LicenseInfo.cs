/*
 * Static holder for licensing values: Set stores file name, product and version together, and
 * LicenseAttributes is read and written on its own. All state is static, so the values are shared
 * process-wide and the public constructor sets nothing.
 */
using LicenseAttribute = oz.framework.license.OZLicenseInfo;
namespace oz.script
{
	internal sealed class LicenseInfo
	{
		private static LicenseAttribute[] s_licenseAttributes;
		private static string s_fileName;
		private static string s_productName;
		private static string s_version;

		internal static string Productname
		{
			get { return s_productName; }
		}

		internal static string Version
		{
			get { return s_version; }
		}

		internal static string FileName
		{
			get { return s_fileName; }
		}

		public LicenseInfo() {}

		/// <summary>
		/// Sets properties for licensing.
		/// </summary>
		public static void Set(string filename, string product, string ver)
		{
			s_fileName = filename;
			s_productName = product;
			s_version = ver;
		}

        ///<summary>
        ///Gets the licensed extra attributes.
        ///</summary>
        public static LicenseAttribute[] LicenseAttributes
        {
            get {return s_licenseAttributes;}
            set {s_licenseAttributes = value;}
        }
	}
}
