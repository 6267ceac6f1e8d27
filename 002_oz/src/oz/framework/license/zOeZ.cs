/*
 * Key names for license data: initial configuration, version parts, log settings, service
 * handlers, client IP and request, database alias and properties, and UDS_CLASSNAME.
 */
namespace oz.framework.license
{
	public sealed class OZLicenseConst
	{
		public const string INIT_CONFIG = "INIT_CONFIG";
		public const string MAJOR_VERSION = "MAJOR_VERSION";
		public const string MINOR_VERSION = "MINOR_VERSION";
		public const string VERSION = "VERSION";
		public const string OZLOG = "OZLOG";
		public const string SERVICE_HANDLER_COUNT = "SERVICE_HANDLER_COUNT";
		public const string SERVICE_HANDLER = "SERVICE_HANDLER";
		public const string SERVICE_CLIENT_IP = "SERVICE_CLIENT_IP";
		public const string SERVICE_REQUEST = "SERVICE_REQUEST";
		public const string DB_ALIAS = "DB_ALIAS";
		public const string DB_PROPERTY = "DB_PROPERTY";
		public const string UDS_CLASSNAME = "UDS_CLASSNAME";
	}
}
/// <summary>
/// A separate internal holder for the license's vendor key.
/// </summary>
internal sealed class OZLicenseKeys
{
	internal const string Vendor = "VENDOR";
}
