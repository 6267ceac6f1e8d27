namespace oz.framework.db
{
	/// <summary>
	/// Gives data stores their connections, by pool key or by alias, and takes them back.
	/// </summary>
	internal interface IDBConnectionManager
	{
		OZConnection GetConnection(string key, string passwd);

		OZConnection GetConnectionByAlias(string alias);

		OZConnection GetConnectionByAlias(string alias, string aliasFileName);

		void FreeConnection(string key, OZConnection con);

		void FreeConnectionByAlias(string alias, OZConnection con);

		ConnectionPoolInfo GetConnectionPoolInfo(string alias, bool useAlias);
	}
}
