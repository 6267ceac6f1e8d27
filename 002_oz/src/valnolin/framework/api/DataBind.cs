/*
 * Gets and sets a DataBind configuration on a remote server. The public DataBind class forwards
 * each call to a private _DataBind_ connector, which is built from either a URL or an IP and port,
 * plus credentials. _DataBind_ inherits ServerConnector. For each call it fills a new
 * FrameworkRequestDataBind with the inherited fillEssentialInformation and a command constant,
 * then sends it with Process.
 */
using valnolin.framework.cp.message;
using valnolin.util;
using oz.util;
using _OZFrameworkAPI = ServerConnector;
using OZFrameworkConst = oz.framework.cp.message.OZFrameworkConst;

namespace valnolin.framework.api
{
	public class DataBind
	{
		#region Private Member Field
		/// <summary>
		/// Created once in the constructor, so both configuration calls go through this one
		/// connector and share its connection settings.
		/// </summary>
		private _DataBind_ api ;
		#endregion
		public DataBind( string url, string id, string password, bool autoLogin, bool useUSL )
		{
			api = new _DataBind_( url, id, password, autoLogin, useUSL ) ;
		}

		public DataBind( string ip, int port, string id, string password, bool autoLogin, bool useUSL  )
		{
			api = new _DataBind_( ip, port, id, password, autoLogin, useUSL ) ;
		}

		#region == DataBind Configuration ==

		public OZAttributeList GetConfiguration()
		{
			return api.GetConfiguration() ;
		}

		public void SetConfiguration( OZAttributeList config )
		{
			api.SetConfiguration( config ) ;
		}
		#endregion
	}
}

#region == Inherited for Data Access ==
/// <summary>
/// Internal use only!
/// </summary>
class _DataBind_ : _OZFrameworkAPI
{
	#region Constructor
	public _DataBind_( string url, string id, string password, bool autoLogin, bool useUSL ) : base( url, id, password, autoLogin, useUSL )
	{
	}
	
	internal _DataBind_( string ip, int port, string id, string password, bool autoLogin, bool useUSL ) : base( ip, port, id, password, autoLogin, useUSL )
	{
	}
	#endregion

	#region == Public Service ==
	public OZAttributeList GetConfiguration()
	{
		FrameworkRequestDataBind req = new FrameworkRequestDataBind() ;
		fillEssentialInformation( req, OZFrameworkConst.GET_DATABIND_CONFIG ) ;

		// The reply is cast to FrameworkResponseDataBind, so a reply of any other type throws
		// InvalidCastException here.
		FrameworkResponseDataBind rsp = (FrameworkResponseDataBind)Process( req ) ;
		return rsp.Properties ;
	}

	public void SetConfiguration( OZAttributeList config )
	{
		FrameworkRequestDataBind req = new FrameworkRequestDataBind() ;
		fillEssentialInformation( req, OZFrameworkConst.SET_DATABIND_CONFIG ) ;
		// Only the SET_DATABIND_CONFIG request carries a payload; the GET request carries nothing
		// beyond the essential information.
		req.Properties = config ;

		Process( req ) ;

	}
	#endregion
}
#endregion
