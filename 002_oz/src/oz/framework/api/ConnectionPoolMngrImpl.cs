/*
 * Handles each call by building one FrameworkRequestConnectionPool and filling the common fields
 * through fillEssentialInformation with an operation constant. It then adds the alias or pool info
 * that operation needs and sends the request through the inherited Process. Query methods cast the
 * reply to FrameworkResponseConnectionPool and return one of its fields, while AddPool, RemovePool
 * and Save ignore the reply. Apart from the base connector, no state is kept between calls.
 */
using oz.framework.cp.message;
using oz.framework.db;
using oz.util;
using ServerApiImpl = ServerConnector;
using ConnectionPoolStatus = valnolin.framework.db.ConnectionPoolStatus;

namespace oz.framework.api
{
	/// <summary>
	/// Doing connection pool user's request.
	/// </summary>
	internal class ConnectionPoolMngrImpl : ServerApiImpl
	{
		public ConnectionPoolMngrImpl(string url, string id, string password, bool autoLogin, bool useUSL) :
			base(url, id, password, autoLogin, useUSL) 
		{
		}

		internal ConnectionPoolMngrImpl(string ip, int port, string id, string password, bool autoLogin, bool useUSL) :
			base(ip, port, id, password, autoLogin, useUSL) 
		{
		}
		
		public ConnectionPoolInfo GetPoolInfo(string alias)
		{
			FrameworkRequestConnectionPool request = new FrameworkRequestConnectionPool();
			base.fillEssentialInformation(request, OZFrameworkConst.GET_POOL_INFO);
			request.Alias = alias;
			// Only the field that matches the requested operation is read from the response. The
			// cast fails with InvalidCastException if Process returns another response type.
			FrameworkResponseConnectionPool response = (FrameworkResponseConnectionPool)Process(request);
			return response.PoolInfo;
		}
		
		public ConnectionPoolStatus[] GetPoolStatuses()
		{
			FrameworkRequestConnectionPool request = new FrameworkRequestConnectionPool();
			base.fillEssentialInformation(request, OZFrameworkConst.GET_POOL_STATUS_LIST);
			FrameworkResponseConnectionPool response = (FrameworkResponseConnectionPool)Process(request);
			return response.PoolStatuses;
		}
		
		public ConnectionPoolInfo[] GetPoolInfos()
		{
			FrameworkRequestConnectionPool request = new FrameworkRequestConnectionPool();
			base.fillEssentialInformation(request, OZFrameworkConst.GET_POOL_INFO_LIST);
			FrameworkResponseConnectionPool response = (FrameworkResponseConnectionPool)Process(request);
			return response.PoolInfos;
		}
		
		public void AddPool(ConnectionPoolInfo info)
		{
			FrameworkRequestConnectionPool request = new FrameworkRequestConnectionPool();
			base.fillEssentialInformation(request, OZFrameworkConst.ADD_POOL);
			// The info object is put on the request as given; nothing here checks it before
			// sending.
			request.ConnectionPoolInfo = info;
			Process(request);
		}
		
		public void RemovePool(string alias)
		{
			FrameworkRequestConnectionPool request = new FrameworkRequestConnectionPool();
			base.fillEssentialInformation(request, OZFrameworkConst.REMOVE_POOL);
			request.Alias = alias;
			Process(request);
		}
		
		public void Save()
		{
			FrameworkRequestConnectionPool request = new FrameworkRequestConnectionPool();
			base.fillEssentialInformation(request, OZFrameworkConst.SAVE);
			Process(request);
		}
	}

}
