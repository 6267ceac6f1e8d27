using System.Collections;
using System.Xml;
using System.Web.Services.Protocols;
using WSResponse = oz.framework.ws.WSResponse;
using IOZWSProtocolHandler = WebServiceWrapper;
using DataModuleHandler = oz.framework.ws.impl.DataModuleWrapper;
using DACHandler = DataActionWrapper;
using DAC2Handler = ExtendedDataActionWrapper;
using DataModuleJSONHandler = JSONDataServiceWrapper;
using DataModuleXMLHandler = zNgZ;

/// <summary>
/// OZ Dataservice를 포함하는 client로 Web Service를 통하여
/// OZ Dataservice를 제공한다.
/// </summary>
internal sealed class OZWSHandler : OZWSHandlerBase
{
	// external service description
	private static IDictionary handlers, serviceCodes;

	// register service handlers

	static OZWSHandler()
	{
		#region 서비스 핸들러 등록
		// One handler per request type; FetchMessage gives each request its own of that type.
		handlers = new Hashtable();

		// message fetchers (existed)
		handlers["requestDataModule"] = new DataModuleHandler();
		handlers["requestDAC"] = new DACHandler();
		handlers["requestDAC2"] = new DAC2Handler();

		// DataService
		handlers["requestDataModuleCSV"] = new DataModuleCSVHandler();
		handlers["requestDataModuleJSON"] = new DataModuleJSONHandler();
		handlers["requestDataModuleXML"] = new DataModuleXMLHandler();
		#endregion

		#region 서비스 핸들러별 service code 등록 
		serviceCodes = new Hashtable();

		// 외부 단에서 호출 시 식별을 위하여 사용됨(log에서 활용됨)

		// OZ Dataservice DataModule
		serviceCodes["requestDataModule"] = 1400;
		// OZ Dataservice DataModule CSV
		serviceCodes["requestDataModuleCSV"] = 1403;
		// OZ Dataservice DataModule JSON
		serviceCodes["requestDataModuleJSON"] = 1403;
		// OZ Dataservice DataModule XML
		serviceCodes["requestDataModuleXML"] = 1403;

		serviceCodes["requestDAC"] = 1401;
		serviceCodes["requestDAC2"] = 1402;
		#endregion
	}

	internal override WSResponse FetchMessage(XmlTextReader reader, string requestType)
	{
		#region Logging
		// Code 1403 marks the CSV, JSON and XML Dataservice types; requestDataModule's 1400 logs
		// as a web service.
		object code = serviceCodes[requestType];
		if (code != null && (int)code == 1403)
		{
			log.Info("Start to fetch OZ Dataservice; " + requestType);
		}
		else
		{
			// for logging
			log.Info("Start to fetch web service; " + requestType);
		}
		#endregion

		// unwrap OZ protocol messages
		IOZWSProtocolHandler handler = handlers[requestType] as IOZWSProtocolHandler;
		// Unknown types fail as a client fault before ServiceCode is set.
		if (handler == null)
		{
			throw new System.Web.Services.Protocols.SoapException("Unknown service type; " + requestType, System.Web.Services.Protocols.SoapException.ClientFaultCode);
		}
		// A handler keeps what Wrap read until Unwrap, so each request gets its own of that type.
		handler = (IOZWSProtocolHandler)System.Activator.CreateInstance(handler.GetType(), true);

		ServiceCode = (int)serviceCodes[requestType];

		// Wrap's requests run through the base FetchMessage, whose responses Unwrap turns into the
		// WSResponse.
		return handler.Unwrap(FetchMessage(handler.Wrap(reader)));
	}
}
