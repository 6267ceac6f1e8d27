/*
 * Drives report-module work on a remote server: setting module and ODI parameters, fetching OZD
 * and OZU content for a report item, registering reports and querying ODM metadata. Module
 * forwards each call to _Module_, which inherits ServerConnector. For each call, _Module_ creates
 * a FrameworkRequestModule or FrameworkRequestODM, fills it with fillEssentialInformation and a
 * command constant, sets the call's fields and sends it with Process. Parameter setters each go
 * out as a separate request, in the order they are called. Calls that produce output either return
 * a stream taken from the response or pass a stream as the request's ResponseStream.
 */
using System.Collections;
using System.IO ;

using valnolin.framework.cp.message;
using valnolin.util;
using oz.util;
using valnolin.framework.odm ;
using oz.framework.odm;
using _OZFrameworkAPI = ServerConnector;
using IReportInfo = oz.framework.api.IReportInfo;
using OZParameter = oz.framework.odm.OZParameter;
using OZFrameworkConst = oz.framework.cp.message.OZFrameworkConst;
using StreamUtil = IOUtil;

namespace valnolin.framework.api
{
	public class Module
	{
		#region == PRIVATE MEMBER FIELDS ==
		/// <summary>
		/// The one connector created by the constructor; every member shares its connection and
		/// credentials.
		/// </summary>
		private _Module_ api ;
		#endregion

		#region == CONSTRUCTOR ==
		public Module( string url, string id, string password, bool autoLogin, bool useUSL )
		{
			api = new _Module_( url, id, password, autoLogin, useUSL ) ;
		}

		public Module( string ip, int port, string id, string password, bool autoLogin, bool useUSL  )
		{
			api = new _Module_( ip, port, id, password, autoLogin, useUSL ) ;
		}
		#endregion

		#region == CONFIGURATION ==

		/// <summary>
		/// Write-only; each assignment immediately sends its own ADD_PARAMETER request through the
		/// connector.
		/// </summary>
		public bool MemoAllowed
		{
			set { api.MemoAllowed = value ; }
		}

		public string Password
		{
			set { api.Password = value ; }
		}

		/// <summary>
		/// OZ Report Server가 모듈을 생성하기 위해 매개변수로 받는 값을 추가한다.
		/// </summary>
		/// <example>
		///	<code>
		/// module.AddParameter( "com.ozjava.ozservlet.argno.schedulepreview.cache", "0");
		/// module.AddParameter( "com.ozjava.ozservlet.mode.web", "true" );
		/// </code>
		/// </example>
		public void AddParameter( string key, string value )
		{
			api.AddParameter( key, value ) ;
		}

		/// <summary>
		/// Sends ADD_APP_PARAMETER instead of ADD_PARAMETER, with the same key/value pair shape.
		/// </summary>
		public void AddApplicationParameter( string key, string value )
		{
			api.AddApplicationParameter( key, value ) ;
		}

		public void AddODIParameter( string odiName, string key, string value )
		{
			api.AddODIParameter( odiName, key, value ) ;
		}

		public void RedirectODIPath( string odiName, string path )
		{
			api.RedirectODI( odiName, path ) ;
		}

		/// <summary>
		/// With exactly three string arguments, C# picks this overload over the params version
		/// below, because a match in normal form beats one in expanded form. This overload copies
		/// the response's File stream into the new file, rather than handing the file stream to the
		/// request.
		/// </summary>
		public void SaveOZD( string fileName, string itemName, string categoryName )
		{
			using( Stream stream = OZFile.CreateFile( fileName ) )
			{
				Stream input = api.GetOZD( itemName, categoryName ) ;
				StreamUtil.Transfer( input, stream ) ;
			}
		}

		/// <summary>
		/// Sends all entries of parameters in one ADD_ODI_PARAM request tied to the named report,
		/// unlike the three-string overload, which sends a single pair.
		/// </summary>
		public void AddODIParameter(string odiName, string itemName, string categoryName, IDictionary parameters)
		{
			api.AddODIParameter(odiName, itemName, categoryName, parameters);
		}

		#endregion

		#region == OZD/OZU ==
		public Stream GetOZD( string itemName, string categoryName )
		{
			return api.GetOZD( itemName, categoryName) ;
		}

		public void SaveOZD( string fileName, string itemName, string categoryName, params string[] urls )
		{
			using( Stream stream = OZFile.CreateFile( fileName ) )
			{
				api.GetOZD( stream, itemName, categoryName, urls ) ;
			}
		}

		public void SaveOZU( string fileName, string itemName, string categoryName, params string[] urls )
		{
			using( Stream stream = OZFile.CreateFile( fileName ) )
			{
				api.GetOZU( stream, itemName, categoryName, urls ) ;
			}
		}

		public Stream GetOZD( string itemName, string categoryName, params string[] urls )
		{
			Stream stream = new MemoryStream() ;
			api.GetOZD( stream, itemName, categoryName, urls ) ;
			// Rewinds after the request has used the memory stream as its output, so the caller
			// reads from the first byte rather than from the end.
			stream.Position = 0 ;
			return stream ; 
		}

		public Stream GetOZU( string itemName, string categoryName, params string[] urls )
		{
			Stream stream = new MemoryStream() ;
			api.GetOZU( stream, itemName, categoryName, urls ) ;
			stream.Position = 0 ;
			return stream ; 
		}

		/// <summary>
		/// The wrapper takes item then category, but _Module_.AddReport takes category then name,
		/// so the arguments are swapped here. The two-argument form reuses the item name as the
		/// display name.
		/// </summary>
		public IReportInfo AddReport( string itemName, string categoryName )
		{
			return api.AddReport( categoryName, itemName ) ;
		}

		public IReportInfo AddReport( string itemName, string categoryName, string displayName )
		{
			return api.AddReport( categoryName, itemName, displayName ) ;
		}
		#endregion

		#region == ODM ==
		/// <summary>
		/// Despite its name, this overload sends GET_ODM_XML rather than GET_OZD, and returns that
		/// content rewound to position 0.
		/// </summary>
		public Stream GetOZD()
		{
			Stream stream = new MemoryStream() ;
			api.GetOZD( stream ) ;
			stream.Position = 0 ;
			return stream ;
		}

		public void SaveOZD( string fileName )
		{
			using( Stream stream = OZFile.CreateFile( fileName ) )
			{
				api.GetOZD( stream ) ;
			}
		}
		
		public OZReportParameter GetOZReportParameter(string category, string reportName)
		{
			return api.GetOZReportParameter(category, reportName);
		}

		public OZParameter[] GetODIParameter(string category, string odiName)
		{
			return api.GetODIParameter(category, odiName);
		}

		public OZODIItem[] GetOZQReportParameter(string category, string ozqItemName)
		{
			return api.GetOZQReportParameter(category, ozqItemName);
		}

		public OZDataSetInfo[] GetReportDataSetInfo(string category, string reportName)
		{
			return api.GetReportDataSetInfo(category, reportName);
		}
		#endregion
	}
}


namespace valnolin.framework.api
{
	#region Inherited for Report Server
	/// <summary>
	/// Internal use only!
	/// </summary>
	class _Module_ : _OZFrameworkAPI
	{
		#region Constructor
		public _Module_( string url, string id, string password, bool autoLogin, bool useUSL ) : base( url, id, password, autoLogin, useUSL )
		{
		}
	
		internal _Module_( string ip, int port, string id, string password, bool autoLogin, bool useUSL ) : base( ip, port, id, password, autoLogin, useUSL )
		{
		}
		#endregion

		#region == Public Service ==
		#region == Configuration ==
		/// <summary>
		/// Key and value travel as one KeyValuePair; MemoAllowed reuses this method with a fixed
		/// key.
		/// </summary>
		public void AddParameter( string key, string value )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.ADD_PARAMETER ) ;
			req.Parameter = new System.Collections.Generic.KeyValuePair<string,string>( key, value ) ;

			Process( req ) ;
		}

		public void AddApplicationParameter( string key, string value )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.ADD_APP_PARAMETER ) ;
			req.Parameter = new System.Collections.Generic.KeyValuePair<string,string>( key, value ) ;

			Process( req ) ;
		}

		public void AddODIParameter( string odiName, string key, string value )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.ADD_PARAMETER_TO_ODI) ;
			req.ODI			= odiName ;
			req.Parameter	= new System.Collections.Generic.KeyValuePair<string,string>( key, value ) ;

			Process( req ) ;
		}

		public void RedirectODI( string odiName, string value )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.REDIRECT_ODI ) ;
			req.ODI			= odiName ;
			// The ODI name is both set on the request and prefixed to the key. For example,
			// odiName "sales" with path "/data" yields the pair ("sales.dirpath", "/data").
			req.Parameter	= new System.Collections.Generic.KeyValuePair<string,string>( odiName + ".dirpath", value ) ;

			Process( req ) ;
		}

		public bool MemoAllowed
		{
			set 
			{ 
				AddParameter( "com.ozjava.ozservlet.memo.reporterror.on", value ? ( "true" ) : ( "false" ) ) ;
			}
		}

		/// <summary>
		/// Write-only; assignment sends a SET_PASSWORD request at once with the value in Value,
		/// instead of storing it locally.
		/// </summary>
		public string Password
		{
			set 
			{ 
				FrameworkRequestModule req = new FrameworkRequestModule() ;
				fillEssentialInformation( req, OZFrameworkConst.SET_PASSWORD ) ;
				req.Value	= value ;

				Process( req ) ;
			}
		}

		public void AddODIParameter(string odiName, string itemName, string categoryName, IDictionary parameters)
		{
			FrameworkRequestModule req = new FrameworkRequestModule();
			fillEssentialInformation(req, OZFrameworkConst.ADD_ODI_PARAM);
			req.ODI = odiName;
			req.ReportName = itemName;
			req.ReportCategory = categoryName;
			req.Dictionary = parameters;
			Process(req);
		}
		#endregion

		#region == OZD/OZU ==

		public Stream GetOZD( string itemName, string categoryName )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_OZD ) ;

			req.ReportName		= itemName ;
			req.ReportCategory	= categoryName ;

			// Here the content comes back as the response's File stream instead of going to a
			// supplied output stream.
			FrameworkResponseModule rsp = (FrameworkResponseModule)Process( req ) ;
			return rsp.File ;
		}

		public void GetOZD( Stream output, string itemName, string categoryName,  params string[] urls )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_OZD ) ;

			req.ReportName		= itemName ;
			req.ReportCategory	= categoryName ;
			req.Urls			= urls ;
			// Output goes through the stream set as ResponseStream, and Urls is passed along. A
			// call with no urls sends a zero-length array, because that is what params yields.
			req.ResponseStream	= output ;

			FrameworkResponseModule rsp = (FrameworkResponseModule)Process( req ) ;
		}

		public void GetOZU( Stream output, string itemName, string categoryName, params string[] urls )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_OZU ) ;

			req.ReportName		= itemName ;
			req.ReportCategory	= categoryName ;
			req.Urls			= urls ;
			req.ResponseStream	= output ;

			FrameworkResponseModule rsp = (FrameworkResponseModule)Process( req ) ;
		}

		public IReportInfo AddReport( string category, string name, string displayName )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.ADD_REPORT_INFO ) ;

			// Fixed three-slot layout: index 0 is the category, 1 the name and 2 the display name.
			// For example, AddReport("c", "r") sends ["c", "r", "r"].
			req.Parameters		= new string[3] ;
			req.Parameters[0]	= category ;
			req.Parameters[1]	= name ;
			req.Parameters[2]	= displayName ;

			FrameworkResponseModule rsp = (FrameworkResponseModule)Process( req ) ;
			return rsp.ReportInfo ;
		}

		public IReportInfo AddReport( string category, string name )
		{
			return AddReport( category, name, name ) ;
		}
		#endregion

		#region == ODM ==
		public void GetOZD( Stream output )
		{
			FrameworkRequestModule req = new FrameworkRequestModule() ;
			fillEssentialInformation( req, OZFrameworkConst.GET_ODM_XML ) ;
			req.ResponseStream = output ;

			FrameworkResponseModule rsp = (FrameworkResponseModule)Process( req ) ;
		}
		
		/// <summary>
		/// The command and the method name differ: this sends GET_OZQ_PARAMETERS and returns
		/// OZReportParameter. Every ODM query puts the category in ODMCategory and the item name in
		/// ODIQName.
		/// </summary>
		public OZReportParameter GetOZReportParameter(string odmCategory, string reportName)
		{
			FrameworkRequestODM req = new FrameworkRequestODM();
			fillEssentialInformation(req, OZFrameworkConst.GET_OZQ_PARAMETERS);
			req.ODMCategory = odmCategory;
			req.ODIQName = reportName;
			FrameworkResponseODM response = (FrameworkResponseODM)Process(req);
			return response.OZReportParameter;
		}

		public OZParameter[] GetODIParameter(string odmCategory, string odiName)
		{
			FrameworkRequestODM req = new FrameworkRequestODM();
			fillEssentialInformation(req, OZFrameworkConst.GET_ODI_PARAMETERS);
			req.ODMCategory = odmCategory;
			req.ODIQName = odiName;
			FrameworkResponseODM response = (FrameworkResponseODM)Process(req);
			// Returns only the ODI's parameters, which the response carries as ODIParameter.
			return response.ODIParameter ;
		}

		/// <summary>
		/// Sends GET_ODI_ITEM_ARRAY and returns the response's ODIItemArray, although the method's
		/// name mentions report parameters.
		/// </summary>
		public OZODIItem[] GetOZQReportParameter(string odmCategory, string ozqItemName)
		{
			FrameworkRequestODM req = new FrameworkRequestODM();
			fillEssentialInformation(req, OZFrameworkConst.GET_ODI_ITEM_ARRAY);
			req.ODMCategory = odmCategory;
			req.ODIQName = ozqItemName;
			FrameworkResponseODM response = (FrameworkResponseODM)Process(req);
			return response.ODIItemArray;
		}

		/// <summary>
		/// Sends GET_ODI_ITEM_REQUIRED and returns the response's ODIItemInfoArray as the data set
		/// info.
		/// </summary>
		public OZDataSetInfo[] GetReportDataSetInfo(string odmCategory, string reportName)
		{
			FrameworkRequestODM req = new FrameworkRequestODM();
			fillEssentialInformation(req, OZFrameworkConst.GET_ODI_ITEM_REQUIRED);
			req.ODMCategory = odmCategory;
			req.ODIQName = reportName;
			FrameworkResponseODM response = (FrameworkResponseODM)Process(req);
			return response.ODIItemInfoArray;
		}
		#endregion
		#endregion
	}
	#endregion
}
