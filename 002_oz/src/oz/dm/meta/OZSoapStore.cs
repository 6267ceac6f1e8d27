/*
 * Fetches the XML for an XPath-based data store by posting a SOAP request over HTTP and loading
 * the reply into an XPathDocument. Assigning Attribute loads the namespace, operation, action,
 * endpoint, service, port and a Base64-encoded UTF-8 request body. createDocument merges in data
 * source settings, substitutes parameters into the body, posts it with optional Basic credentials,
 * and turns each failure type into a bind exception with its own error code. startQuery and
 * endQuery bracket each call to time it. When the UDL logger is active, the object hands itself to
 * the manager, which reads the request, state, timing and data module context through the logging
 * interface properties.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Net;
using System.Collections;
using System.Web;
using oz.util;
using oz.udl;
using oz.framework;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.framework.ds;
using oz.script.js;
using ComponentClassID = oz.dm.meta.OZClassID;
using UDLManager = UDLConfig;
using OZErrorMessage = zikZ;
using UDLContext = zWjZ;

namespace oz.dm.meta
{
	/// <summary>
	/// XML data that wsdl message get.
	/// SOAP xmld data store
	/// </summary>
	public class OZSoapStore : OZXPathStore, oz.udl.ISOAPLogTarget, oz.udl.IDMLogTarget, oz.udl.IUserDefinedLogTarget
	{
		/// <summary>
		/// Filled from the WSDLURL data source attribute in createDocument. In this class it only
		/// appears in the debug connection message.
		/// </summary>
		private string m_wsdlUrl;
		private string m_operation;
		private string m_soapAction;
		private string m_request;
		/// <summary>
		/// Comes from the ENDPOINT attribute, but createDocument replaces it with the data source
		/// value when that value is non-empty.
		/// </summary>
		private string m_endPoint;
		private string m_tns;
        private string _service;
        private string _port;

        //UDLLogger module
        private UDLManager _udlMngr; //UDL manager
        /// <summary>
        /// Holds the request body after parameter substitution; only endQuery sets it.
        /// </summary>
        private string     _requestXML; //service request-SOAP Request
        /// <summary>
        /// Null means success. Each handled failure stores "false:" followed by the exception
        /// message.
        /// </summary>
        private string     _serviceState; //service status
        /// <summary>
        /// Holds the ToFileTime start stamp between startQuery and endQuery. endQuery replaces it
        /// with the difference of two ToFileTime values.
        /// </summary>
        private long       _serviceExecuteTime; //service execution time(msec)


		[JScriptProperty("TargetNamespace")]
		public string TNS
		{ 
			get
			{
				return this.m_tns;
			}
			set
			{
				this.m_tns = value;
			}
		}

		[JScriptProperty("SOAPAction")]
		public string SoapAction
		{
			get
			{
				return this.m_soapAction;
			}
			set
			{
				this.m_soapAction = value;
			}
		}

		public string Request
		{
			get
			{
				return this.m_request;
			}
			set
			{
				this.m_request = value;
			}
		}

		/// <summary>
		/// Reads and writes the attribute list directly, so changing it does not update m_wsdlUrl
		/// until the next createDocument.
		/// </summary>
		[JScriptProperty("WSDLURL")]
		public string WSDLURL
		{
			get
			{
				return (string)this.Attribute["WSDLURL"];
			}
			set
			{
				this.Attribute["WSDLURL"] = value;
			}
		}

		[JScriptProperty("EndPoint")]
		public string EndPoint
		{
			get
			{
				return (string)this.Attribute["ENDPOINT"];
			}
			set
			{
				this.Attribute["ENDPOINT"] = value;
			}
		}
		
        public string ServiceName
		{
			[JScriptMethod("GetServiceName")]
			get
			{
				return this._service;
			}
		}
		
        public string Operation
		{
			[JScriptMethod("GetOperationName")]
			get
			{
				return this.m_operation;
			}
			set
			{
				this.m_operation = value;
			}
		}
		
        public string Port
		{
			[JScriptMethod("GetPortName")]
			get
			{
				return this._port;
			}
		}

        /// <summary>
        /// The UDL manager is captured once here and consulted on every request and failure.
        /// </summary>
        public OZSoapStore()
        {
            this._udlMngr = UDLContext.UDLManager;
        }

		/// <summary>
		/// REQUEST must be Base64 text of UTF-8 bytes; malformed Base64 makes
		/// Convert.FromBase64String throw a FormatException during assignment.
		/// </summary>
		internal override oz.util.OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;

				this.m_tns = value["TNS"];
				this.m_operation = value["OPERATION"];
				this.m_soapAction = value["SOAPACTION"];
				this.m_request = Encoding.UTF8.GetString(Convert.FromBase64String(value["REQUEST"]));
				this.m_endPoint = value["ENDPOINT"];
				this._service = value["SERVICE"];
				this._port = value["PORT"];
			}
		}

		/// <summary>
        /// Sends the SOAP request and loads the response document
		/// </summary>
		/// <returns></returns>
        protected override XPathDocument createDocument()
		{
            // Connection settings below come from this merged dictionary for the Soap vendor, not
            // from the component's attribute list.
            IStringDictionary dsAttributes = base.GetDataSourceAttribute(Vendor.Soap, (IStringDictionary)this.Attribute);
			
			byte[] resultBytes = null;
			Stream stream = null;
			HttpWebRequest httpRequest = null;
			HttpWebResponse httpResponse = null;
			string message = string.Empty;
			
            this.m_wsdlUrl = dsAttributes["WSDLURL"];
			this.m_wsdlUrl = OZString.GetAbsolutePathConvert(this.m_wsdlUrl);

            // Called before any network work, so the timing covers the whole exchange and a state
            // left by an earlier failed call is cleared.
            this.startQuery();

            string urlStr = dsAttributes["ENDPOINT"];
            if (!OZString.IsNullOrEmpty(urlStr))
            {
                this.m_endPoint = urlStr;
            }

            // 인증정보 설정 
			
			CredentialCache credentialCache = null;
			// Credentials are attached only when an ID is configured. They are registered for the
			// endpoint URI under the Basic scheme together with the configured PASSWORD.
			if (!OZString.IsNullOrEmpty(dsAttributes["ID"]) )
			{
				credentialCache = new CredentialCache();
				credentialCache.Add( new Uri( this.m_endPoint ), "BASIC", new NetworkCredential( dsAttributes["ID"], dsAttributes["PASSWORD"] ));
			}
			
			// 서비스연동시작.....

            try
            {
                if( log.IsDebugEnabled )
                    log.Debug("Start to request SOAP message");

                // 쿼리문 파라메터 처리한 쿼리 리턴 
                message = this.ReplaceParameters(this.m_request);

                //Encoding.GetBytes() 를 사용하여 여기서 바이트 스트림으로 변경하지 않고
                //unicode string으로 변경할 경우에는 다음 예외발생.
                //            "The request was aborted: The request was canceled." 
                //따라서 반드시 바이트 스트림으로 다음과 같이 변경해야 한다.
                resultBytes = System.Text.Encoding.UTF8.GetBytes(message);
                
                httpRequest = (HttpWebRequest)WebRequest.Create(this.m_endPoint);
                // The action is sent wrapped in double quotes; for example, an action of
                // urn:getData goes out as the header value "urn:getData".
                httpRequest.Headers.Add("SOAPAction", "\"" + m_soapAction + "\"");

                
                if (credentialCache != null)
                    httpRequest.Credentials = credentialCache;

                httpRequest.ContentType = "text/xml;charset=\"utf-8\"";
                httpRequest.Accept = "text/xml";
                httpRequest.Method = "POST";
				
                // 메시지를 전송
                stream = httpRequest.GetRequestStream();
                stream.Write(resultBytes, 0, resultBytes.Length);
                stream.Close();
                
                // 서버에서 XML 응답
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();

                return new XPathDocument(httpResponse.GetResponseStream());
            }
            catch (System.FormatException fe)
            {
                string errMsg = "Invalid request message. ";
                log.Error(OZErrorMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_INVALID_URL, DataModule.ODIFileName, this.Name, errMsg), fe);
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_HTTP_INVALID_URL, this.Name, errMsg, fe);
            }
            catch (System.Security.SecurityException se)
            {
                string errMsg = "Cannot access to specified web service. ";
                log.Error(OZErrorMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, DataModule.ODIFileName, this.Name, errMsg), se);
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, this.Name, errMsg, se);
            }
            catch (System.Net.WebException we)
            {
                #region 에러 상세 노출
                String serr = "Error occurred during processing request. ";
                // Tries to read the body as a SOAP fault only when the server sent content. Any
                // failure to deserialize it is ignored, so the original WebException is still the
                // one reported.
                if (we.Response != null && we.Response.ContentLength > 0)
                {
                    try
                    {
                        SoapFaultEnvelope env = (SoapFaultEnvelope)SoapFaultEnvelope.Serializer.Deserialize(we.Response.GetResponseStream());
                        OZComponent.log.Error(String.Format("[{0}] : {1}", env.FaultCode.Name, env.FaultString));
                    }
                    catch (Exception) { };
                }
                #endregion

                log.Error(OZErrorMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, DataModule.ODIFileName, this.Name, serr), we);

                //Report UDLLogger
                if (this._udlMngr.IsUDLLoggerActivated)
                {
                    // For example, a server error yields a state such as "false:" followed by the
                    // WebException text, which ServiceState then returns instead of "True".
                    _serviceState = "false" + ":" + we.Message; //UDLLogger module
                }

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, this.Name, serr, we);
            }
            catch (System.Xml.XmlException xe)
            {
                string errMsg = "Failed to parse xml. ";
                log.Error(OZErrorMessage.CreateMessage(OZErrorCode.MDUL_DM_XML_PARSE_ERROR, DataModule.ODIFileName, this.Name, errMsg), xe);

                //Report UDLLogger
                if (this._udlMngr.IsUDLLoggerActivated)
                {
                    _serviceState = "false" + ":" + xe.Message; //UDLLogger module
                }

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_XML_PARSE_ERROR, this.Name, errMsg, xe);
            }
            catch (System.IO.IOException ie)
            {
                string errMsg = "IO error occurred. ";
                log.Error(OZErrorMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, DataModule.ODIFileName, this.Name, errMsg), ie);

                //Report UDLLogger
                if (this._udlMngr.IsUDLLoggerActivated)
                {
                    _serviceState = "false" + ":" + ie.Message; //UDLLogger module
                }

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, this.Name, errMsg, ie);
            }
            finally
            {
                // Runs on both success and failure, so the response is released and the UDL entry
                // is written even when a bind exception is propagating.
                if (httpResponse != null)
                    httpResponse.Close();

                // This log comes before endQuery on purpose: ExecuteTime needs the start stamp,
                // and endQuery overwrites it with a duration.
                if( log.IsDebugEnabled )
                {
                    log.Debug(this.DataModule.ODIFileName + ", " + this.Name + this.ExecuteTime, "SOAP EndPoint Connected to " + this.m_wsdlUrl);
                }

                //UDL module
                if( this._udlMngr.IsUDLLoggerActivated )
                    this.endQuery(message);
            }
		}
		
		/// <summary>
		/// Gives the base XPath store the target namespace taken from the TNS attribute.
		/// </summary>
		protected override string Namespaces
		{
			get { return this.m_tns; }
		}
		
		/// <summary>
		/// Component 타입(XMLA, WSDL)
		/// </summary>
		internal override ComponentClassID ClassID
		{
			get { return ComponentClassID.SoapStore; }
		}

        #region UDL Module

        /// <summary>
        /// Turns the stored start stamp back into a DateTime and subtracts it from now; a call
        /// started 250 ms ago yields ", 250msec". The result is only meaningful while the field
        /// still holds a start stamp.
        /// </summary>
        private string ExecuteTime
        {
            get
            {
                return ", " + (int)(DateTime.Now - DateTime.FromFileTime(this._serviceExecuteTime)).TotalMilliseconds + "msec";
            }
        }

        //Begin to log usage and to get time of request service execution
        private void startQuery()
        {
            this._serviceState = null;
            // The start time is stored as a file-time count so the same long field can later hold
            // the elapsed difference.
            this._serviceExecuteTime = System.DateTime.Now.ToFileTime();
        }

        //End to log usage and record time of request service execution
        private void endQuery(string requestXML)
        {
            this._requestXML = requestXML;
            // Replaces the start stamp with the elapsed file-time difference before the manager
            // reads ServiceExecuteTime.
            this._serviceExecuteTime = System.DateTime.Now.ToFileTime() - this._serviceExecuteTime;

            //Trace Logging
            this._udlMngr.TraceUDLUsage(this);
        }

        /***** ISOAPLogTarget *****/
        public string RequestXML
        {
            get { return this._requestXML; }
        }
        public string ServiceState
        {
            get 
            {
                // A null state means no failure was recorded, which reports as the text "True".
                return (null == this._serviceState ? true.ToString() : this._serviceState);
            }
        }
        public long ServiceExecuteTime
        {
            get { return this._serviceExecuteTime; }
        }


        /***** IDMLogTarget *****/
        public string ODIName
        {
            get { return this.DataModule.ODIFileName; }
        }
        public string DataSetName
        {
            get { return ""; }
        }
        public string DataStoreName
        {
            get { return this.Name; }
        }
        /// <summary>
        /// Converted to a hashtable on every read, so each caller gets the parameter set as it is
        /// at that moment.
        /// </summary>
        public System.Collections.IDictionary Parameters
        {
            //input parameters(from http query string)
            get { return this.DataModule.ParameterSet.ToHashtable(); }
        }
        public string IPAddress
        {
            get { return this.DataModule.IPAddress; }
        }
        /// <summary>
        /// Returns null when the data module has no current HTTP context, rather than failing on
        /// the missing request.
        /// </summary>
        public HttpRequest HttpRequest
        {
            get
            {
                return (null == this.DataModule.CurrentHttpContext ? null : this.DataModule.CurrentHttpContext.Request);
            }
        }
        public HttpContext HttpContext
        {
            get { return this.DataModule.CurrentHttpContext; }
        }
        public string UserID
        {
            get { return this.DataModule.UserID; }
        }
        public string ProcessorID
        {
            get { return this.DataModule.ProcessorID; }
        }

        #endregion
    }
}
