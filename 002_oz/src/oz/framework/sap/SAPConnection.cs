/*
 * Declares the SAP connection contract: SetValue takes the client manager and logon settings, and
 * Release frees the connection.
 */
namespace oz.framework.sap
{
	public abstract class SAPConnection
	{
		public abstract void SetValue(SAPClientManager _manager, bool useAlias, string aliasName, string clientName, string userId, string password, string language, string hostName, string systemNumber);
		public abstract void Release();
	}
}
