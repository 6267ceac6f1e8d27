/*
 * One method takes a connection, log and OZUDRInfo and returns an OZUDRResult.
 */
using oz.framework.db;
using oz.framework.log;

namespace oz.udr
{
	public interface IOZUserDefinedResource
	{
	    OZUDRResult syncResource(OZConnection ozconn, OZLog log, OZUDRInfo info);
	}
}
