/*
 * Names the four kinds of data source: file, HTTP, SOAP or XML.
 */
using oz.util;

namespace oz.framework.ds {
	[DenyObfuscation]
	internal enum Vendor {
		File, Http, Soap, Xml
	}
}
