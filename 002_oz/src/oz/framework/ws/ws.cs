/*
 * Handles SOAP web-service requests over HTTP and defines the XML-serializable types those
 * requests and responses carry. ProcessRequest first checks that the service is on.
 * DeserializeRequest then checks the session and builds a seekable stream, either from the raw
 * request body or from a SOAP envelope built out of form and query values when ozds.enable is set.
 * It also reads the action from the first element inside the SOAP Body and reads the SOAP headers.
 * Invoke passes the message to a handler from WSHandlerFactory. The result goes out as raw
 * csv/json/xml bytes or as a SOAP envelope, and any exception goes to SerializeFault. A
 * RequestMessage carries the stream, reader, action and result between these steps.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using System.Web.Services;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Web.Services.Description;
using System.Collections.Specialized;
using oz.framework.log;
using oz.framework.errorcode;
using oz.framework.ws;
using oz.framework.ws.modules;
using oz.framework.ws.protocols;
using oz.framework.soap.config;
using System.Web.Services.Protocols;
using oz.server;
using oz.framework;
using oz.util;
using OZServerSecurity = zWjZ;
using DataModuleBase = oz.framework.ws.WSResponse;
using WSContext = OZWSHandlerBase;
using WSContextFactory = oz.framework.ws.WSHandlerFactory;
using OZException = oz.framework.ws.OZWebServiceException;
using OZApplication = oz.server.OZService;
using StreamHelper = IOUtil;
using WSFault = oz.framework.ws.protocols.SOAPFault;

namespace oz.framework.ws
{
	/// <summary>
	/// 웹서비스에서 XML의 형식으로 주고받는 데이터
	/// </summary>
	[XmlType(Namespace="http://meta.ws.jaltalin.com")]
	public class OZData
	{
		/// <summary>버젼 (내부 사용)</summary>
		[XmlElement(ElementName="VER", Form=XmlSchemaForm.Qualified)]
		public string Version;
		/// <summary>
		/// 파라미터 정보
		/// </summary>
		[XmlArrayItem(ElementName="PARAM", Form=XmlSchemaForm.Qualified, Namespace="http://ws.jaltalin.com")]
		[XmlArray("OZPARAMS", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public Param[] Parameters = null;
        /// <summary>Dataset 정보</summary>
        [XmlArrayItem(ElementName = "DATASETINFO", Form = XmlSchemaForm.Qualified, Namespace = "http://ws.jaltalin.com")]
        [XmlArray("OZDATASETINFOS", Form = XmlSchemaForm.Qualified, IsNullable = true)]
        public DataSetInfo[] DataSetInfos = null;
		/// <summary>
		/// 데이터
		/// </summary>
		[XmlArray("OZDATARESULT", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		[XmlArrayItem(ElementName="OZDATASET", Form=XmlSchemaForm.Qualified, Namespace="http://ws.jaltalin.com")]
		public OZDataSet[] Results = null;
        /// <summary>
        /// DataAction의 정상적인 종료시 전해지는 메세지
        /// </summary>
        [XmlArrayItem(ElementName = "DATAACTIONINFO", Form = XmlSchemaForm.Qualified, Namespace = "http://ws.jaltalin.com")]
        [XmlArray("OZDATAACTIONS", Form = XmlSchemaForm.Qualified, IsNullable = true)]
        public DataActionInfo[] DataActionInformations = null;
	}

    /// <summary>
    /// Holds data-service output as a raw memory stream. Invoke casts the handler result to this
    /// type when ozds.format is csv and returns Data, which DataServiceResponse writes to the
    /// response unchanged.
    /// </summary>
    public class CSVDataModule : DataModuleBase
    {
        public System.IO.MemoryStream Data;
        public CSVDataModule() : base() { }
        public CSVDataModule(MemoryStream data) : base() { Data = data; }
    }
    /// <summary>
    /// The JSON counterpart of CSVDataModule, chosen by Invoke when ozds.format is json.
    /// </summary>
    public class JSONDataModule : DataModuleBase
    {
        public System.IO.MemoryStream Data;
        public JSONDataModule() : base() { }
        public JSONDataModule(MemoryStream data) : base() { Data = data; }
    }
    /// <summary>
    /// Chosen by Invoke for any data-service format other than csv or json. It is also registered
    /// in the static serializer table under requestDataModuleXML.
    /// </summary>
    public class XMLDataModule : DataModuleBase
    {
        public System.IO.MemoryStream Data;
        public XMLDataModule() : base() { }
        public XMLDataModule(MemoryStream data) : base() { Data = data; }
    }
	/// <summary>DataAction RequestParam</summary>
	[XmlRoot(ElementName="responseDAC", Namespace="http://ws.jaltalin.com", IsNullable=false)]
	[XmlType(Namespace="http://ws.jaltalin.com")]
	public class DataAction : DataModuleBase
    {
		/// <summary>XML 데이터</summary>
		[XmlElement(ElementName="OZDATA", Form=XmlSchemaForm.Qualified)]
		public OZData Data;
		/// <summary>
		/// 기본 생성자
		/// </summary>
		public DataAction() : base() {}
		/// <summary>
		/// 생성자
		/// </summary>
		/// <param name="data">데이타 정보</param>
		public DataAction(OZData data) : base()
		{
			Data = data;
		}
	}

	/// <summary>
	/// Same shape as DataAction, but serialized under the root element responseDAC2. The static
	/// serializer table maps the requestDAC2 action to this type, so SerializeResponse writes
	/// requestDAC2 results with it.
	/// </summary>
	[XmlRoot(ElementName="responseDAC2", Namespace="http://ws.jaltalin.com", IsNullable=false)]
	[XmlType(Namespace="http://ws.jaltalin.com")]
	public class DataActionEx : DataModuleBase
	{
		/// <summary>XML 데이터</summary>
		[XmlElement(ElementName="OZDATA", Form=XmlSchemaForm.Qualified)]
		public OZData Data;
		/// <summary>
		/// 기본 생성자
		/// </summary>
		public DataActionEx() : base() {}
		/// <summary>
		/// 생성자
		/// </summary>
		/// <param name="data">데이타 정보</param>
		public DataActionEx(OZData data) : base()
		{
			Data = data;
		}
	}

    /// <summary>
    /// Web Service 확장 정보
    /// </summary>
    [XmlRoot(ElementName = "OZATTRIBUTES", Namespace = "http://ws.jaltalin.com", IsNullable = false)]
    [XmlType(Namespace = "http://ws.jaltalin.com")]
    public class OZWSHeader : System.Web.Services.Protocols.SoapHeader
    {
        /// <summary>
        /// 속성 리스트 
        /// </summary>
        [XmlArray(ElementName = "OZATTRIBUTE", Form = XmlSchemaForm.Qualified, IsNullable = true)]
        [XmlArrayItem(ElementName = "OZATTRIBUTE", Form = XmlSchemaForm.Qualified)]
        public OZAttribute[] Attributes = null;
    }

	/// <summary>Key - Value 쌍을 갖는 속성 정보</summary>
	[XmlType(Namespace="http://meta.ws.jaltalin.com")]
	public class OZAttribute
	{
		/// <summary>Key</summary>
		[XmlElement(ElementName="NAME", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string NAME;
		/// <summary>Value</summary>
		[XmlElement(ElementName="VALUE", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string VALUE;
	}

    /// <summary>
    /// One entry of OZData.DataActionInformations, written as a MESSAGE element inside
    /// DATAACTIONINFO.
    /// </summary>
    [XmlType(Namespace = "http://meta.ws.jaltalin.com")]
    public class DataActionInfo
    {
        [XmlElement(ElementName = "MESSAGE", Form = XmlSchemaForm.Qualified, IsNullable = true)]
        public string Message;
    }

    /// <summary>파라미터 정보</summary>
	[XmlType(Namespace="http://meta.ws.jaltalin.com")]
	public class Param
	{
		/// <summary>파라미터명 - 파라미터명은 SQL의 bind변수와 일치하여야 합니다.</summary>
		[XmlElement(ElementName="NAME", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string Name;
		/// <summary>파라미터값</summary>
		[XmlElement(ElementName="VALUE", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string Value;
	}

	/// <summary>Event-driven Details 요청에서 상세 자료를 가지는 Dataset Record 정보</summary>
	[XmlType(Namespace="http://meta.ws.jaltalin.com")]
	public class Record
	{
        /// <summary>COL 정보 - 컬럼리스트</summary>
        [XmlArrayItem(ElementName = "COL", Form = XmlSchemaForm.Qualified, Namespace = "http://ws.jaltalin.com")]
		[XmlArray("COLS", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string[] Columns = null;
		/// <summary>Event-driven Details 정보</summary>
		[XmlArrayItem(ElementName="OZDATASET", Form=XmlSchemaForm.Qualified, Namespace="http://ws.jaltalin.com")]
		[XmlArray("DETAILS", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public OZDataSet[] Details = null;
		
		/// <summary>
		/// This field is internal, so XmlSerializer skips it and it never appears in the RECORD
		/// XML.
		/// </summary>
		internal ArrayList DetailSets = new ArrayList();
	}

	/// <summary>데이터셋</summary>
	[XmlType(Namespace="http://meta.ws.jaltalin.com")]
	public class OZDataSet
	{
		/// <summary>데이터셋명</summary>
		[XmlElement(ElementName="NAME", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string Name;
		/// <summary>레코드 리스트</summary>
		[XmlArrayItem(ElementName="RECORD", Form=XmlSchemaForm.Qualified, Namespace="http://ws.jaltalin.com")]
		[XmlArray("RECORDS", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public Record[] Records = null;
	}

    /// <summary>
    /// 필드 정보
    /// </summary>
	[XmlType(Namespace="http://meta.ws.jaltalin.com")]
    public class Field
    {
        ///<summary>필드명</summary>
        [XmlElement(ElementName = "NAME", Form = XmlSchemaForm.Qualified, IsNullable = true)]
        public string Name;
        ///<summary>필드의 타입</summary>
        [XmlElement(ElementName = "TYPE", Form = XmlSchemaForm.Qualified)]
        public string Type;
    }

	/// <summary>Dataset의 메타 정보</summary>
	[XmlType(Namespace="http://meta.ws.jaltalin.com")]
	public class DataSetInfo
	{
		/// <summary>Dataset의 이름</summary>
		[XmlElement(ElementName="NAME", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string Name;
		/// <summary>Master Dataset의 이름 - Master Dataset이 없는 경우는 이 값이 null 이다.</summary>
		[XmlElement(ElementName="MASTERSET", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		public string MasterSetName;
        /// <summary>
        /// 필드 정보
        /// </summary>
		[XmlArray("FIELDINFO", Form=XmlSchemaForm.Qualified, IsNullable=true)]
		[XmlArrayItem(ElementName="FIELD", Form=XmlSchemaForm.Qualified, Namespace="http://ws.jaltalin.com")]
		public Field[] FieldInfos = null;
	}
}

/// <summary> 웹서비스의 기능 및 타입을 web method 명과 투명하게 
/// 매핑해주는 클래스이다.
/// </summary>
internal class WSHandler
{
	/// <summary>
	/// One logger shared by all instances, used for debug tracing of each stage and for error
	/// logging in the catch blocks.
	/// </summary>
	static private readonly OZLog log = OZLogManager.GetLogger("WSHandler");
	/// <summary>
	/// Per-request state, overwritten at the start of every ProcessRequest call. The requestMessage
	/// field is what SerializeFault receives, so it stays null if deserialization fails before it
	/// is assigned.
	/// </summary>
	private HttpContext context = null;
	private RequestMessage requestMessage;

    /// <summary>
    /// Maps an action name (the local name of the first element in the SOAP Body) to the
    /// XmlSerializer for that action's response type. Hashtable returns null for an unknown key,
    /// and getSerializer turns that null into a server fault.
    /// </summary>
    private static System.Collections.IDictionary _serializers;

    /// <summary>
    /// Builds every serializer once per application domain, so requests do not construct an
    /// XmlSerializer each time. The requestDataModule action maps to DataModule here.
    /// </summary>
    static WSHandler()
    {
        _serializers = new Hashtable();
        _serializers["requestDataModule"] = new XmlSerializer(typeof(DataModule));
        _serializers["requestDAC"] = new XmlSerializer(typeof(DataAction));
        _serializers["requestDAC2"] = new XmlSerializer(typeof(DataActionEx));
        _serializers["requestDataModuleXML"] = new XmlSerializer(typeof(XMLDataModule));
    }

    #region ProcessRequest

	/// <summary>
	/// Runs one request from start to finish: availability check, deserialize, invoke, write the
	/// response. Any exception from these steps is logged and handed to SerializeFault together
	/// with the requestMessage field.
	/// </summary>
	public void ProcessRequest(HttpContext context, OZIISPage page) 
    {
		this.context = context;
		this.requestMessage = null;

        // This local shadows the field. On the data-service path it stays null and
        // outputMessageMemory holds the result. Otherwise it holds the message returned by Invoke,
        // which SerializeResponse writes.
        RequestMessage requestMessage = null;
		try 
        {
			if (!OZApplication.WebServiceIsInService)
				throw new OZException(OZErrorCode.WEBSERVICE_NOT_SERVICE, "WebService is not in service");
			
            // web service request 발생-!>
            /// OZDataService 로 web service 요청이 있을 경우 request stream 확인
			this.requestMessage = DeserializeRequest(context, page);
			if (log.IsDebugEnabled)
				log.Debug("Success to deserialize message");

            // HttpRequest.Params merges query string, form, cookies and server variables, so
            // ozds.enable and ozds.format may come from any of them. Any non-empty ozds.enable
            // value selects the data-service path.
            string strOZDS = context.Request.Params["ozds.enable"];
            string strOZDSFormat = context.Request.Params["ozds.format"];

            // Null or empty values become "" so the ToLower comparisons below never run on null.
            if (OZString.IsNullOrEmpty(strOZDS))
                strOZDS = "";
            if (OZString.IsNullOrEmpty(strOZDSFormat))
                strOZDSFormat = "";

            MemoryStream outputMessageMemory = null;
            if (!OZString.IsNullOrEmpty(strOZDS))
            {
                // The fixed path "ODIService" picks the handler, instead of the request's PathInfo
                // used by the SOAP overload.
                outputMessageMemory = Invoke(context, this.requestMessage, "ODIService");
            }
            else
            {
                requestMessage = Invoke(context, this.requestMessage);
            }

			if (log.IsDebugEnabled)
				log.Debug("Success to invoke message");

            // ozds.format 추가
            if (strOZDSFormat.ToLower().Equals("csv") || strOZDSFormat.ToLower().Equals("json") || strOZDSFormat.ToLower().Equals("xml"))
            {
                // Only the Content-Type header differs between the three formats. CSV is labelled
                // text/html, and every format declares utf-8.
                if (strOZDSFormat.ToLower().Equals("csv"))
                {
                    context.Response.ContentType = "text/html; charset=utf-8";
                }
                else if (strOZDSFormat.ToLower().Equals("json"))
                {
                    context.Response.ContentType = "application/json; charset=utf-8";
                }
                else
                {
                    context.Response.ContentType = "text/xml; charset=utf-8";
                }

                // The bytes produced by the handler go out as they are, with no SOAP envelope
                // around them.
                DataServiceResponse(context.Response, outputMessageMemory);
            }
            else
            {
                SerializeResponse(context.Response, requestMessage);
            }

			if (log.IsDebugEnabled)
				log.Debug("Success to send response");
		} catch (Exception ex) 
        {
            // The message and the stack trace are logged as two separate error entries before the
            // fault is written.
            log.Error(ex.Message);
            log.Error(ex.StackTrace);
			SerializeFault(context, this.requestMessage, ex);
		}
	}

	/// <summary>
	/// 데이터를 해석하는 method
	/// </summary>
	/// <param name="context"></param>
	/// <param name="page"></param>
	/// <returns></returns>
    private RequestMessage DeserializeRequest(HttpContext context, OZIISPage page)
    {
        // session check
        string[] sessionKeys = OZServerSecurity.SecurityManager.WebserviceSessionKey;
        /// wsh.sessionkey 에 들어있는 값을 시스템기본키로 인식하여 구문을 침
        /// 이경우 세션에 저장된 키가 하나도 없는 경우 error 발생 
        if (sessionKeys.Length == 0)
        {
            // An empty key list turns the session check off entirely.
            log.Debug("Session does\tnot\tcheck.");
        }
        else
        {
            System.Web.SessionState.HttpSessionState session = context.Session;
            // isNewSession 확인
            if (!session.IsNewSession)
            {
                // The check passes as soon as any one key has a non-null session value. It throws
                // only when the last key is also null, and the error names that last key. Example:
                // keys {"a","b"} with only "b" set: i=0 finds null but is not the last index; i=1
                // finds a value and breaks.
                for (int i = 0; i < sessionKeys.Length; i++)
                {
                    object sessionValue = session[sessionKeys[i]];
                    if (sessionValue != null)
                        break;
                    if (i == sessionKeys.Length - 1)
                    {
                        string strError = "Session key [" + sessionKeys[i] + "] is null.";
                        log.Error(strError);
                        throw new HttpException(strError);
                    }
                }
            }
            else
            {
                // A new session cannot hold any of the required keys yet, so it is rejected
                // outright.
                string strError = "session is null.";
                log.Error(strError);
                throw new HttpException(strError);
            }
            log.Debug("session check is\tsuccessed.");
        }

        Stream stream = null;

        // The same ozds.enable test that ProcessRequest uses decides which kind of request this
        // is.
        string strOZDS = context.Request.Params["ozds.enable"];

        string contentType;
        string webServiceName = string.Empty;

        // This encoding is used both to turn the generated envelope into bytes and to read the
        // stream back, so the two stay consistent.
        Encoding encoding = OZServerHelper.GetContentEncoding(context.Request.ContentType, out contentType);
        // data service 요청
        if (!OZString.IsNullOrEmpty(strOZDS))
        {
            NameValueCollection col = null;

            col = context.Request.Form;

            // Every form and query value except "submit" is logged at debug level, URL-decoded.
            foreach (string key in col)
            {
                if (!OZString.EqualsIgnoreCase(key, "submit"))
                {
                    log.Debug(key + "=" + HttpUtility.UrlDecode(col[key]));
                }
            }
            col = context.Request.QueryString;            
            foreach (string key in col)
            {
                if (!OZString.EqualsIgnoreCase(key, "submit"))
                {
                    log.Debug(key + "=" + HttpUtility.UrlDecode(col[key]));
                }
            }
            webServiceName = "OZ Dataservice";
            // Builds a SOAP envelope from the request with ConvertUtil.GetSOAPMessage and encodes
            // it with the request encoding. The rest of the method can then read a data-service
            // request the same way as a posted SOAP body.
            stream = new MemoryStream(encoding.GetBytes(ConvertUtil.GetSOAPMessage(context, "guest")));
        }
        // web service 요청
        else
        {
            webServiceName = "webservice";
            stream = context.Request.InputStream;
        }

        // Remembers where the envelope starts. Reading the action consumes the stream, and reading
        // the headers must restart from this point.
        long streamPosition = stream.Position;
        
        // The request input stream may not support seeking. In that case it is copied into a
        // MemoryStream and rewound to 0, so it can be read twice.
        if (!stream.CanSeek)
        {
            if (log.IsDebugEnabled)
                log.Debug("Transforming stream into seekable stream");
            MemoryStream ms = new MemoryStream();
            StreamHelper.Transfer(stream, ms);
            streamPosition = 0;
            ms.Position = streamPosition;
            stream = ms;
        }
        
        // The constructor sets Action from the SOAPAction header. The line after next replaces it
        // with the element name found in the Body.
        RequestMessage message = new RequestMessage(context.Request, stream);
        message.ContentType = contentType;
        message.ContentEncoding = encoding.WebName;

        message.Action = readActionFromRequestElement(stream, encoding);
        // Only three action names are accepted, each gated by its availability flag. Any other
        // name raises a client fault before the headers are read.
        switch (message.Action)
        {
            case "requestDataModule":
                if (!OZApplication.ReportWebServiceAvailable)
                    throw new OZException(OZErrorCode.WEBSERVICE_NOT_SERVICE, "Request service is not available");
                break;
            case "requestDAC":
            case "requestDAC2":
                if (!OZApplication.ApplicationWebServiceAvailable)
                    throw new OZException(OZErrorCode.WEBSERVICE_NOT_SERVICE, "Request service is not available");
                break;
            default:
                throw new System.Web.Services.Protocols.SoapException("Not supported web method; " + message.Action, SoapException.ClientFaultCode);
        }

        if (log.IsDebugEnabled)
            log.Debug("Received " + webServiceName + " request of " + message.Action);

        // read headers
        stream.Position = streamPosition;
		// A fresh reader over the rewound stream starts again at the envelope's root. Passing
		// false for encoding detection keeps the encoding found above.
		StreamReader reader = new StreamReader(stream, encoding, false);
        XmlTextReader xmlReader = new XmlTextReader(reader);
        // A null XmlResolver stops the reader from fetching external resources referenced in the
        // document.
        xmlReader.XmlResolver = null;
        try
        {
            SoapHeaderCollection headers;
            // Reads the SOAP headers through the reader. The same reader is then stored on the
            // message, and Invoke's handler reads the body from it later.
            OZServerHelper.ReadSoapMessage(xmlReader, out headers, page);
            message.Reader = xmlReader;
            message.SetHeaders(headers);
            return message;
        }
        catch (OZException)
        {
            // OZException passes through unchanged so its error code survives. Every other failure
            // is wrapped as a client-fault SoapException with the original as its inner exception.
            throw;
        }
        catch (Exception ex)
        {
            log.Error(ex.Message);
            throw new SoapException("Could not deserialize Soap message", SoapException.ClientFaultCode, ex);
        }
    }

    //20090723 Data Service 
    private void DataServiceResponse(HttpResponse response, MemoryStream message)
    {
        // Copies the whole memory stream into a byte array, closes it, then writes and flushes the
        // bytes to the response output.
        Stream output = response.OutputStream;

        byte[] bytes = message.ToArray();            
        
        message.Close();
        message = null;

        output.Write(bytes, 0, bytes.Length);        
        output.Flush();

        bytes = null;
    }


    private void SerializeResponse(HttpResponse response, RequestMessage message)
    {
        // The SOAP path always declares text/xml utf-8. A message that carries an exception is
        // marked with HTTP status 500.
        response.ContentType = "text/xml; charset=utf-8";
        if (message.Exception != null)
            response.StatusCode = 500;

        Stream responseStream = response.OutputStream;
        Stream actualStream = responseStream;
        // OZServerHelper.CreateXmlWriter builds the writer over the response output stream. It is
        // flushed below after the envelope is written.
        XmlTextWriter writer = OZServerHelper.CreateXmlWriter(actualStream);
        if (message.Exception == null)
        {
            // On success the handler's OutParameter is written with the serializer registered for
            // the message's action. The request's SOAP headers are written back with it.
            OZServerHelper.WriteSoapMessage(writer, 
                getSerializer(message.Action), message.OutParameter, message.Headers);
        }
        else
        {
            // A fault wraps the stored exception in WSFault and is written with no headers.
            OZServerHelper.WriteSoapMessage(writer, WSFault.Serializer, new WSFault(message.Exception), null);
        }
        writer.Flush();
    }

    private XmlSerializer getSerializer(string action)
    {
        // The as cast yields null both for an action missing from the table and for a value that
        // is not an XmlSerializer. Both cases end in a server fault.
        XmlSerializer serializer = _serializers[action] as XmlSerializer;
        if (serializer == null)
        {
            throw new SoapException("Failed to get serializer", SoapException.ServerFaultCode);
        }
        return serializer;
    }

    /// <summary> 작업의 수행도중에 발생한 exception을 web service의
    /// fault로 만들어주는 method이다.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="requestMessage">요청된 message</param>
    /// <param name="ex"></param>
    private void SerializeFault(HttpContext context, RequestMessage requestMessage, Exception ex)
    {
        // A data-service request with ozds.enable equal to "true" in any case and a non-empty
        // ozds.format gets no SOAP fault. A new Exception carrying only the message is thrown
        // instead, and it leaves ProcessRequest because this method is called from its catch
        // block.
        string strOZDS = context.Request.Params["ozds.enable"];
        string strOZDSFormat = context.Request.Params["ozds.format"];

        if (!OZString.IsNullOrEmpty(strOZDS) && OZString.EqualsIgnoreCase(strOZDS, "true") && !OZString.IsNullOrEmpty(strOZDSFormat))
        {
            throw new Exception(ex.Message);
        }

        /// 기존의 soap fault 가 있을 경우
        /// soap fault 를 다시 재정의
        SoapException soapException;
        // An existing SoapException is reused, so its fault code is kept. Any other exception
        // becomes a server fault with the original as its inner exception.
        soapException = ex as SoapException;
        if (soapException == null)
            soapException = new SoapException(ex.Message, SoapException.ServerFaultCode, ex);

        RequestMessage outputMessage;
        // The original request stream is attached when deserialization got far enough to create a
        // message. Otherwise the fault message has no stream.
        if (requestMessage != null)
            outputMessage = new RequestMessage(context.Request, soapException, requestMessage.Stream);
        else
            outputMessage = new RequestMessage(context.Request, soapException, null);

        SerializeResponse(context.Response, outputMessage);

        // HttpResponse.End stops processing of the request once the fault has been written.
        context.Response.End();
    }

    #endregion ProcessRequest

    #region Invoke webService

    /// <summary>
    /// Collects form values, then query values, into one "key=value," string for the handler,
    /// skipping "submit" and URL-decoding each value. Example: form a=1 and query b=x%20y give
    /// "a=1,b=x y,", including the trailing comma.
    /// </summary>
    private MemoryStream Invoke(HttpContext ctx, RequestMessage requestMessage, string pathInfo)
    {
        ///// Web method 를 실행하는 부분
        WSContext wsContext = WSContextFactory.GetHandler(pathInfo);

        StringBuilder strParams = new StringBuilder(256);

        NameValueCollection col = null;

        col = ctx.Request.Form;
        foreach (string key in col)
        {
            if (!OZString.EqualsIgnoreCase(key, "submit"))
            {
                strParams.Append(key);
                strParams.Append("=");
                strParams.Append(HttpUtility.UrlDecode(col[key]));
                strParams.Append(",");
            }
        }
        col = ctx.Request.QueryString;
        foreach (string key in col)
        {
            if (!OZString.EqualsIgnoreCase(key, "submit"))
            {
                strParams.Append(key);
                strParams.Append("=");
                strParams.Append(HttpUtility.UrlDecode(col[key]));
                strParams.Append(",");
            }
        }

        // ServiceParameters must be set before FetchMessage is called so the handler can see the
        // parameters.
        wsContext.ServiceParameters = strParams.ToString();

        //// 서비스 호출 부분 -->
        string strOZDSFormat = ctx.Request.Params["ozds.format"];

        // ozds.format 파라미터 추가
        if (strOZDSFormat.ToLower().Equals("csv"))
        {
            // The action passed to FetchMessage comes from ozds.format, not from message.Action.
            // The cast on the next line must match the type the handler returns for that action.
            requestMessage.OutParameter = wsContext.FetchMessage(requestMessage.Reader, "requestDataModuleCSV");
            return ((CSVDataModule)requestMessage.OutParameter).Data;
        }
        else if (strOZDSFormat.ToLower().Equals("json"))
        {
            requestMessage.OutParameter = wsContext.FetchMessage(requestMessage.Reader, "requestDataModuleJSON");
            return ((JSONDataModule)requestMessage.OutParameter).Data;            
        }
        else
        {
            requestMessage.OutParameter = wsContext.FetchMessage(requestMessage.Reader, "requestDataModuleXML");
            return ((XMLDataModule)requestMessage.OutParameter).Data;
        }            
        //// <-- 서비스 호출 부분
    }

    /// <summary>
    /// 웹서비스에서 내부의 핸들러를 호출하는 method
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="requestMessage">요청된 message</param>
    /// <returns>Invoke된 수행의 결과가 반영된 message</returns>
    private RequestMessage Invoke(HttpContext ctx, RequestMessage requestMessage)
    {
        ///// Web method 를 실행하는 부분
        WSContext wsContext = WSContextFactory.GetHandler(ctx.Request.PathInfo);
        
        //// 서비스 호출 부분 -->
        requestMessage.OutParameter = wsContext.FetchMessage(requestMessage.Reader, requestMessage.Action);
        //// <-- 서비스 호출 부분

        return requestMessage;
    }

    #endregion

	/// <summary>
	/// Returns the local name of the first element inside the SOAP 1.1 Body. Example: Envelope,
	/// Header, Body, requestDAC returns "requestDAC". The reader consumes the shared stream, so the
	/// caller rewinds it afterwards.
	/// </summary>
	private string readActionFromRequestElement(Stream stream, Encoding encoding) 
	{
		try 
		{
			StreamReader reader = new StreamReader(stream, encoding, false);
			XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader); 
			xmlReader.XmlResolver = null;
			xmlReader.MoveToContent();
			xmlReader.ReadStartElement("Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
			// Skip moves past whole sibling subtrees, such as the Header, until the reader stands
			// on a Body element in the SOAP envelope namespace.
			while (xmlReader.NodeType != XmlNodeType.Element || xmlReader.LocalName != "Body" || xmlReader.NamespaceURI != "http://schemas.xmlsoap.org/soap/envelope/")
				xmlReader.Skip();
			xmlReader.ReadStartElement("Body", "http://schemas.xmlsoap.org/soap/envelope/");
			// MoveToContent skips whitespace and comments so LocalName is the first child
			// element's name, without its prefix.
			xmlReader.MoveToContent();
			return xmlReader.LocalName;
		} 
		catch (Exception e) 
		{
			// Any read failure, including a missing Envelope or Body, becomes a server-fault
			// SoapException carrying this explanation and the original exception.
			string message = "The root element for the request could not be determined. ";
			message += "When RoutingStyle is set to RequestElement, SoapExtensions configured ";
			message += "via an attribute on the method cannot modify the request stream before it is read. ";
			message += "The extension must be configured via the SoapExtensionTypes element in web.config ";
			message += "or the request must arrive at the server as clear text.";
			throw new SoapException(
				message,
				SoapException.ServerFaultCode,
				e);
		}
	}

}

/// <summary>
/// Carries one request through the pipeline: the stream, the positioned reader, the action, the
/// SOAP headers, the handler's result, and an optional exception that turns the response into a
/// fault.
/// </summary>
internal sealed class RequestMessage
{
	string _contentEncoding;
	SoapException _exception;
	SoapHeaderCollection _headers;
	Stream _stream;
	XmlTextReader _reader;
	object _bodyObject;
	string _action;
	/// <summary>
	/// Stays text/xml unless DeserializeRequest overwrites it with the parsed request content type.
	/// </summary>
	string _contentType = "text/xml";
	string _requestUrl;
	internal RequestMessage(HttpRequest request, Stream stream) 
	{
		_stream = stream;
		// The SOAPAction header is only the starting value. DeserializeRequest replaces it with
		// the Body element name.
		_action = request.Headers["SOAPAction"];
		_requestUrl = request.Url.ToString();
		// Starts with an empty collection so Headers is never null before SetHeaders runs.
		_headers = new SoapHeaderCollection();
	}

	/// <summary>
	/// Used for fault responses. The stream may be null when the request could not be read.
	/// </summary>
	internal RequestMessage(HttpRequest request, SoapException exception, Stream stream) : this(request, stream)
	{
		this._exception = exception;
	}

	internal XmlTextReader Reader 
	{
		get { return _reader; }
		set { _reader = value; }
	}

	internal object OutParameter 
	{
		get { return _bodyObject; }
		set { _bodyObject = value; }
	}

	internal string ContentType 
	{
		get { return _contentType; }
		set { _contentType = value; }
	}

	/// <summary>
	/// Read-only; it is set only by the fault constructor. SerializeResponse treats a non-null
	/// value as the switch to write a fault with status 500.
	/// </summary>
	internal SoapException Exception 
	{
		get { return _exception; }
	}

	internal SoapHeaderCollection Headers 
	{
		get { return _headers; }
	}
	
	internal Stream Stream 
	{
		get { return _stream; }
	}

	internal string ContentEncoding 
	{
		get { return _contentEncoding; }
		set { _contentEncoding = value; }
	}

	internal string Action 
	{
		get { return _action; }
		set { _action = value; }
	}

	internal string Url 
	{
		get { return _requestUrl; }
	}
    
    /// <summary>
    /// Replaces the whole header collection with the one read from the envelope.
    /// </summary>
    internal void SetHeaders(SoapHeaderCollection headers)
    {
        _headers = headers;
    }
}
namespace oz.framework.ws.protocols 
{
	/// <summary>
	/// An XmlSerializer whose reading and writing are delegated to FaultReader and FaultWriter.
	/// CreateWriter and CreateReader supply the objects that Serialize and Deserialize then cast
	/// back to those types.
	/// </summary>
	class FaultSerializer: XmlSerializer 
	{
		public FaultSerializer() : base () {}
		protected override void Serialize(object o, XmlSerializationWriter writer) 
		{
			// The as cast expects the writer that CreateWriter returned. Any other writer type
			// yields null here.
			FaultWriter faultWriter = writer as FaultWriter;
			faultWriter.WriteRoot_Fault(o);
		}

		protected override XmlSerializationWriter CreateWriter() 
		{
			return new FaultWriter();
		}

		protected override object Deserialize(XmlSerializationReader reader) 
		{
			FaultReader faultReader = reader as FaultReader;
			return faultReader.ReadRoot_Fault();
		}

		protected override XmlSerializationReader CreateReader() 
		{
			return new FaultReader();
		}
	}
}
