using ODIServiceHandler = OZWSHandler;
using WSHandlerException = oz.framework.ws.OZWebServiceException;
namespace oz.framework.ws 
{
	// the global WSHandler (ws.cs) is the SOAP front end; handlers here are OZWSHandlerBase
	using WSHandler = global::OZWSHandlerBase;

	internal class WSHandlerFactory
	{
		private static readonly oz.framework.log.OZLog log = 
			oz.framework.log.OZLogManager.GetLogger("WSHandlerFactory") ;

		private static System.Collections.IDictionary handlers = 
			new System.Collections.Hashtable() ;
	
		static WSHandlerFactory()
		{
			// Filled once in the static constructor and only read afterwards; the entries are
			// patterns for GetHandler.
			handlers["ODIService"] = new ODIServiceHandler();

		}

		private WSHandlerFactory()
		{
		}


		internal static WSHandler GetHandler( string service )
		{
			// Accepts a path or a bare name; when ExtractRight returns null the input is the key
			// as it stands.
			string s = oz.util.OZString.ExtractRight( service , "/" ) ;
			if ( s != null )
			{
				service = s ;
			}

			WSHandler handler = handlers[service] as WSHandler ;

			// Unknown names are logged, then reported as a user error.
			if ( handler == null )
			{
				string msg = "Cannot find proper web service handler for " + service;

				log.Error( msg )	;

				throw new WSHandlerException( 
					oz.framework.errorcode.OZErrorCode.WEBSERVICE_USER_ERROR ,
					msg );
			}
			// A handler keeps one request's parameters, client and status for the monitor, so
			// each request gets its own of the registered type.
			return (WSHandler)System.Activator.CreateInstance( handler.GetType(), true ) ; 
		}
	}
} 
