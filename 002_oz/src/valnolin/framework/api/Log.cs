/*
 * Handles remote log administration: reading and replacing the log configuration as a string,
 * downloading log data as streams, and listing log file names. Log is a thin facade that forwards
 * to _Log_. For each call, _Log_ builds one request, stamps it with fillEssentialInformation and a
 * command constant, and sends it through the inherited Process. Configuration calls and the plain
 * log download use FrameworkRequestLog, while named files, file lists and recent-log polling use
 * FrameworkRequestLogEx. Each response is cast to the matching response type.
 */
using System.IO ;
using valnolin.framework.cp.io ;
using oz.framework.cp.io ;
using valnolin.framework.cp.message ;
using valnolin.util;
using oz.util;
using oz.framework.cp.message;
using _OZFrameworkAPI = ServerConnector;


namespace valnolin.framework.api
{
	public class Log
	{
		#region == PRIVATE MEMBER FIELDS ==
		private _Log_		api ;
		#endregion

		public Log( string url, string id, string password, bool autoLogin, bool useUSL  )
		{
			api = new _Log_( url, id, password, autoLogin, useUSL ) ;
		}

		public Log( string ip, int port, string id, string password, bool autoLogin, bool useUSL )
		{
			api = new _Log_( ip, port, id, password, autoLogin, useUSL ) ;
		}

		#region == LOG CONFIGURATION ==

		public string GetConfiguration()
		{
			return api.GetConfiguration() ;
		}

		public void SetConfiguration( string config )
		{
			api.SetConfiguration( config ) ;
		}

		#endregion

		#region == LOG DOWNLOAD ==

		/// <summary>
		/// Sends GET_FILE_APPENDER_FILE and returns the response's LogFile stream; unlike the
		/// overload below, it names no file.
		/// </summary>
		public Stream DownloadLog()
		{
			return api.GetLog() ; 
		}

		public Stream DownloadLog( string fileName )
		{
			return api.GetLogFile( fileName ) ; 
		}

		#endregion

		#region == EDIT LOG FILE ==

		public string[] GetFileNames()
		{
			return api.GetFileNames() ;
		}
		#endregion
	}
}

namespace valnolin.framework.api
{
	#region Inherited for Log
	class _Log_ : _OZFrameworkAPI
	{
		#region Constructor
		public _Log_( string url, string id, string password, bool autoLogin, bool useUSL ) : base( url, id, password, autoLogin, useUSL )
		{
		}

		internal _Log_( string ip, int port, string id, string password, bool autoLogin, bool useUSL ) : base( ip, port, id, password, autoLogin, useUSL )
		{
		}
		#endregion

		#region PUBLIC SERVICES
		public string GetConfiguration()
		{
			FrameworkRequestLog req = new FrameworkRequestLog() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_CONFIG ) ;

			FrameworkResponseLog rsp = (FrameworkResponseLog)Process( req ) ;
			return rsp.Configuration ;
		}

		public void SetConfiguration( string config )
		{
			FrameworkRequestLog req = new FrameworkRequestLog() ;
			// Setting uses the CONFIGURE_STRING command rather than a counterpart of GET_CONFIG,
			// and the configuration string is sent as given.
			fillEssentialInformation( req, OZFrameworkConst.CONFIGURE_STRING ) ;
			req.Configuration	= config ;

			Process( req ) ;
		}

		public Stream GetLog()
		{
			FrameworkRequestLog req = new FrameworkRequestLog() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_FILE_APPENDER_FILE ) ;

			FrameworkResponseLog rsp = (FrameworkResponseLog)Process( req ) ;
			return rsp.LogFile ;
		}

		/// <summary>
		/// Works as a cursor. Both ref values go out in the request and are overwritten from the
		/// response, so passing the updated pair into the next call continues from where the
		/// previous reply ended.
		/// </summary>
		public Stream GetRecentLog( ref long lastSentTime, ref int offset )
		{
			FrameworkRequestLogEx req = new FrameworkRequestLogEx() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_RECENT_LOG ) ;
			req.LastSentTime	= lastSentTime ;
			req.Offset			= offset ;

			FrameworkResponseLogEx rsp = (FrameworkResponseLogEx) Process( req ) ;
			lastSentTime	= rsp.LastSentTime ;
			offset			= rsp.Offset ;

			return rsp.Data ;
		}

		public Stream GetLogFile( string name )
		{
			FrameworkRequestLogEx req = new FrameworkRequestLogEx() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_LOG_FILE ) ;
			req.FileName		= name ;

			FrameworkResponseLogEx rsp = (FrameworkResponseLogEx) Process( req ) ;
			return rsp.Data ;
		}

		public string[] GetFileNames()
		{
			FrameworkRequestLogEx req = new FrameworkRequestLogEx() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_LOG_LIST ) ;

			FrameworkResponseLogEx rsp = (FrameworkResponseLogEx)Process( req ) ;
			return rsp.LogFileList ;
		}
		#endregion
	}
	#endregion
}
