/*
 * Public entry point for managing the server's database connection pools. Both constructors build
 * one ConnectionPoolMngrImpl from the connection arguments. Each method passes its argument
 * straight to that object and returns its result, so queries, pool changes and Save all travel as
 * separate server requests.
 */
using oz.framework.cp.message;
using oz.framework.db;
using oz.util;
using ConnectionPoolStatus = valnolin.framework.db.ConnectionPoolStatus;

namespace oz.framework.api
{
	/// <summary>
	/// Summary description for ConnectionPool.
	/// </summary>
	public class ConnectionPool
	{
		#region constructor
		
		public ConnectionPool(string url, string id, string password, bool autoLogin, bool useUSL)
		{
			api = new ConnectionPoolMngrImpl(url, id, password, autoLogin, useUSL);
		}
		
		public ConnectionPool(string ip, int port, string id, string password, bool autoLogin, bool useUSL)
		{
			api = new ConnectionPoolMngrImpl(ip, port, id, password, autoLogin, useUSL);
		}
		
		#endregion
		
		#region methods
		
		public ConnectionPoolInfo GetPoolInfo(string alias)
		{
			return api.GetPoolInfo(alias);
		}
		
		public ConnectionPoolInfo[] GetPoolInfos()
		{
			return api.GetPoolInfos();
		}
		
		
		public ConnectionPoolStatus[] GetPoolStatuses()
		{
			return api.GetPoolStatuses();
		}
		
		public void AddPool(ConnectionPoolInfo info)
		{
			api.AddPool(info);
		}
		
		public void RemovePool(string alias)
		{
			api.RemovePool(alias);
		}
		
		/// <summary>
		/// Issues its own SAVE request; AddPool and RemovePool never call it, so the caller decides
		/// when it is sent.
		/// </summary>
		public void Save()
		{
			api.Save();
		}
		
		#endregion
		
		#region fields
		
		private ConnectionPoolMngrImpl api;
		
		#endregion
	}

}
