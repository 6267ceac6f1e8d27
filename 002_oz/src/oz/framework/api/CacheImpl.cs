/*
 * Turns cache calls into FrameworkRequestCache messages. Each method creates a fresh request,
 * stamps it through fillEssentialInformation with an operation constant, sets that operation's
 * payload, and sends it through Process inherited from ServerConnector.
 */
using oz.framework.cp.message;
using oz.util;
using ServerApiImpl = ServerConnector;

namespace oz.framework.api
{
	/// <summary>
	/// Doing cache user's request.
	/// </summary>
	internal class CacheImpl : ServerApiImpl 
	{
		public CacheImpl(string url, string id, string password, bool autoLogin, bool useUSL) :
			base(url, id, password, autoLogin, useUSL) 
		{
		}

		internal CacheImpl(string ip, int port, string id, string password, bool autoLogin, bool useUSL) :
			base(ip, port, id, password, autoLogin, useUSL) 
		{
		}
		
		
		public OZAttributeList GetConfiguration()
		{
			FrameworkRequestCache request = new FrameworkRequestCache();
			fillEssentialInformation(request, OZFrameworkConst.GET_CACHE_CONFIG);
			// The reply is cast to FrameworkResponseCache, so a reply of any other type raises
			// InvalidCastException here.
			FrameworkResponseCache response = (FrameworkResponseCache)Process(request);
			return response.Configuration;
		}
		
		public void SetConfiguration(OZAttributeList conf) 
		{
			FrameworkRequestCache request = new FrameworkRequestCache();
			fillEssentialInformation(request, OZFrameworkConst.SET_CACHE_CONFIG);
			// The attribute list travels as properties, so a null conf throws before anything is
			// sent.
			request.Properties = conf.ToProperties();
			Process(request);
		}
		
		public void DeleteCachedData(string key)
		{
			FrameworkRequestCache request = new FrameworkRequestCache();
			fillEssentialInformation(request, OZFrameworkConst.DELETE_CACHE_DATA);
			request.CacheKey = key;
			Process(request);
		}
	}

}
