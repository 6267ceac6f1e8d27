/*
 * Public entry point for the server's cache configuration. Both constructors build one CacheImpl
 * from the connection arguments, and each method forwards to it, so its results and errors come
 * from that object.
 */
using oz.framework.cp.message;
using oz.util;

namespace oz.framework.api
{
	/// <summary>
	/// Summary description for Cache.
	/// </summary>
	public class Cache
	{
		#region constructor
		
		public Cache(string url, string id, string password, bool autoLogin, bool useUSL)
		{
			api = new CacheImpl(url, id, password, autoLogin, useUSL);
		}
		
		public Cache(string ip, int port, string id, string password, bool autoLogin, bool useUSL)
		{
			api = new CacheImpl(ip, port, id, password, autoLogin, useUSL);
		}
		
		#endregion
		
		#region methods
		
		public OZAttributeList GetConfiguration()
		{
			return api.GetConfiguration();
		}
		
		public void SetConfiguration(OZAttributeList config)
		{
			api.SetConfiguration(config);
		}
		
		#endregion
		
		#region fields
		
		private CacheImpl api;
		
		#endregion
	}

}
