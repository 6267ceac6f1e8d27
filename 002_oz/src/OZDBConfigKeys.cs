/*
 * Names the property keys read for a database alias: connection location, credentials, pool sizes
 * and timeouts, connection health checks, character sets, fetch size, and SQL run on open and
 * close. Changing a value changes which configuration entry is read.
 */
using oz.framework.db;
using oz.framework.errorcode;
using oz.util;
internal sealed class OZDBConfigKeys
{
	public const string Alias = "alias";
	public const string Key = "key";
	/// <summary>
	/// The same suffix appears on the encrypted Mail keys in OZLogConfigKeys.
	/// </summary>
	public const string EncryptedSuffix = "_encrypted";
	public const string Url = "url";
	public const string Driver = "driver";
	public const string Props = "props";
	public const string ServerAddress = "serverAddress";
	public const string PortNo = "portNo";
	public const string ServerName = "serverName";
	public const string DbName = "dbName";
	public const string SubProtocol = "subProtocol";
	public const string InitSqls = "initSqls";
	public const string CloseSqls = "closeSqls";
	public const string Vendor = "vendor";
	public const string Dsn = "dsn";
	public const string UseIJava = "useIJava";
	public const string Sid = "sid";
	public const string User = "user";
	public const string Password = "password";
	public const string MaxConns = "maxconns";
	public const string InitConns = "initconns";
	public const string Timeout = "timeout";
	public const string SessionQuery = "sessionQuery";
	public const string DoAutoCommit = "doAutoCommit";
	public const string DoConnectionCheck = "doConnectionCheck";
	public const string TestQueryString = "testQueryString";
	public const string UseDotNetConnectionPool = "useDotNetConnectionPool";
	public const string Assembly = "assembly";
	public const string EncodeCharset = "encodecharset";
	public const string DecodeCharset = "decodecharset";
	public const string FetchRow = "fetchrow";
	/// <summary>
	/// Lower and upper bounds for connection checking, used alongside DoConnectionCheck.
	/// </summary>
	public const string DoConnectionCheckMinTime = "doConnectionCheckMinTime";
	public const string DoConnectionCheckMaxTime = "doConnectionCheckMaxTime";
	public const string QueryTimeout = "querytimeout";
	public const string IgnoreQueryError = "ignoreQueryError";
}
