/*
 * Fetches tabular data for a report by posting a SOAP request to a web-service endpoint and
 * turning the XML reply into an ADO.NET DataSet, which is read through OZDataReader. Settings
 * arrive through the Attribute setter: the endpoint, the SOAP action, a base64 request body,
 * optional Basic credentials, and a MULTIINDEX position inside an OZMultiDataSetGroup. Only the
 * set at index 0 calls the service. Sets at higher indexes reach their table by advancing a reader
 * to later result sets, so without the Application binding unit the group's sets must be read in
 * index order. Init and ReleaseDataReader also defer to the group, through its host set and its
 * IsActivated and IsLastDataSet state.
 */
#region

using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Services.Protocols;

using oz.dm.meta.param;
using oz.framework.errorcode;
using oz.framework.io;
using oz.framework.policy;
using oz.framework.ws.protocols;
using oz.util;
using OZCID = oz.dm.meta.OZClassID;
using OZParameterException = OZBindException;
using OZException = zikZ;


#endregion

namespace oz.dm.meta
{
    /// <summary>
    /// OZADODataSet has responsibility to handle Web Service.
    /// </summary>
    public sealed class OZADODataSet : OZDataSet, IOZComponentWithParent, OZMultiDataSet
    {
        //
        // attribute
        //
        private string m_soapAction;
        /// <summary>
        /// Request body with parameter placeholders. The Attribute setter decodes it from base64,
        /// and ReplaceParameters runs on it before every post.
        /// </summary>
        private string m_request;
        /// <summary>
        /// URL the request is posted to. It is also the URI that the Basic credentials are
        /// registered for.
        /// </summary>
        private string m_endPoint;
        /// <summary>
        /// User name for Basic authentication. When it is null or empty, no credentials are
        /// attached and m_pw is not used.
        /// </summary>
        private string m_id;
        private string m_pw;

        //
        // member
        //
        private ParameterHandler m_parser;
        /// <summary>
        /// Position of this set's table in the group's response. 0 makes this the set that calls
        /// the service; N means the table reached after N calls to NextResult.
        /// </summary>
        private int _index;
        /// <summary>
        /// Group whose host set, activation flag and shared reader this set relies on. It must be
        /// assigned before Init, which reads it with no null check.
        /// </summary>
        private OZMultiDataSetGroup _group;
        /// <summary>
        /// Reader over the last response this instance fetched; each GetHostDataReader call
        /// replaces it.
        /// </summary>
        private OZDataReader m_reader;
        /// <summary>
        /// Name of the group this set belongs to; the Attribute setter fills it from MULTISETNAME.
        /// </summary>
        private string _groupName;

        //
        // property
        //
        public string SoapAction
        {
            get { return m_soapAction; }
            set { m_soapAction = value; }
        }

        public string Request
        {
            get { return m_request; }
            set { m_request = value; }
        }

        public OZMultiDataSetGroup Group
        {
            get { return _group; }
            set { _group = value; }
        }

        public IDataReader CurrentDataReader
        {
            get { return m_reader; }
            // The cast throws InvalidCastException for any IDataReader that is not an
            // OZDataReader; null passes through.
            set { m_reader = (OZDataReader) value; }
        }

        public string GroupName
        {
            get { return _groupName; }
        }

        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public OZADODataSet()
        {
        }

        //
        // inherited methods
        //

        /// <summary>
        /// Initialize this instance.
        /// If this is called first time, create host data set and initialize it.
        /// If not, get initialized host data set.
        /// </summary>
        public override void Init()
        {
            // The flag is shared by the whole group, so only the first Init call in a group does
            // work. Later calls from any member of that group return here.
            if (_group.IsActivated) return;

            try
            {
                // The index-0 set prepares itself. Every other member hands initialization to the
                // group's host set.
                if (_index == 0)
                {
                    if (log.IsDebugEnabled)
                        log.Debug(
                            Name, "Initializing ado-data set set's host data set. ");

                    InitHostDataSet();
                }
                else
                {
                    _group.HostDataSet.Init();
                }
            }
            finally
            {
                // Set in finally, so the group counts as activated even if initialization threw.
                // Because of the check at the top, Init then does nothing more for that group.
                _group.IsActivated = true;
            }
        }

        /// <summary>
        /// Set up this instance.
        /// Parameters are to be specified.
        /// </summary>
        private void InitHostDataSet()
        {
            //
            // initialize the parser
            //
            m_parser = new ParameterHandler(Name);
        }

        /// <summary>
        /// Implements abstract property.
        /// </summary>
        internal override OZCID ClassID
        {
            get { return OZCID.ADODATASET; }
        }

        //
        // implements abstract method
        //

        public override IDataReader GetDataReader()
        {
            if (_index != 0)
            {
                // With the Application binding unit, the host reader is requested again and
                // advanced from its first table. For example, index 2 calls NextResult twice and
                // lands on the third table.
                if ((DataModule.BindingUnit & BindingUnit.Application) != 0)
                {
                    IDataReader sqlDataReader =
                        _group.HostDataSet.GetDataReader();


                    for (int i = 0; i < _index; i++)
                    {
                        // Throws a bind exception when the response has fewer tables than this
                        // index needs.
                        if (!sqlDataReader.NextResult())
                            throw SecureLevelFactory.GetOZBindException(
                                Name, "There is no more result sets. ");
                    }

                    return sqlDataReader;
                }
                // Otherwise the group's current reader is shared and moves by exactly one table
                // per call. It therefore lands on table N only if the sets before it were read in
                // order, each moving it one step.
                if (!_group.CurrentDataReader.NextResult())
                {
                    throw SecureLevelFactory.GetOZBindException(
                        Name, "There is no more result sets. ");
                }

                if (log.IsDebugEnabled)
                {
                    log.Debug(
                        DataModule.ODIFileName + ", " + Name,
                        "Success to get next result set. ");
                }

                return _group.CurrentDataReader;
            }

            // Index 0 posts the request itself and keeps the result in m_reader, which
            // CurrentDataReader also exposes.
            return m_reader = GetHostDataReader();
        }

        internal OZDataReader GetHostDataReader()
        {
            string query = string.Empty;

            CredentialCache cc = null;
            WebResponse webResponse = null;


            // Credentials are registered for the endpoint URI with the BASIC scheme, and only when
            // a user name is configured.
            if (!OZString.IsNullOrEmpty(m_id))
            {
                cc = new CredentialCache
                         {
                             {new Uri(m_endPoint), "BASIC", new NetworkCredential(m_id, m_pw)}
                         };
            }

            try
            {
                // Parameters are substituted on every call, so the posted body carries the data
                // module's current parameter values. A null or empty request posts an empty body.
                query = ReplaceParameters(m_request);

                // build xml request string into byte array
                byte[] requestData = System.Text.Encoding.UTF8.GetBytes(query);


                // get web request obeject from an URI
                // prepare web request
                HttpWebRequest webRequest =
                    (HttpWebRequest) WebRequest.Create(m_endPoint);
                // set SOAPACTION header in HTTP field

                webRequest.Headers.Add("SOAPAction", '"' + m_soapAction + '"');

                if (cc != null)
                {
                    webRequest.Credentials = cc;
                }

                // Declares a UTF-8 XML body, matching the encoding used to build requestData, and
                // asks for an XML reply.
                webRequest.ContentType = "text/xml;charset=\"utf-8\"";
                webRequest.Accept = "text/xml";
                webRequest.Method = "POST";


                // get data stream
                Stream reqStream = webRequest.GetRequestStream();
                // post SOAP XML request to server
                reqStream.Write(requestData, 0, requestData.Length);
                // Closing the request stream completes the body before GetResponse asks for the
                // reply.
                reqStream.Close();


                // A non-success HTTP status raises WebException here. The handler below logs a
                // SOAP fault body when the response carries one.
                webResponse = webRequest.GetResponse();
                Stream resStream = webResponse.GetResponseStream();

                // The reply is decoded as UTF-8 whatever charset the server declares. While
                // parsing, DTDs are ignored and no external resources are resolved.
                TextReader sr = new StreamReader(resStream, Encoding.UTF8, false);
                XmlTextReader rxmlr = new XmlTextReader(sr);
                rxmlr.DtdProcessing = DtdProcessing.Ignore;
                rxmlr.XmlResolver = null;
                System.Data.DataSet ds = new System.Data.DataSet();

                // On a version 1 runtime the schema is built by hand. The first xs:choice
                // element's nested xs:element nodes become tables and columns, and the data is
                // then read into them as a fragment. On later runtimes ReadXml infers the schema
                // from the fragment directly.
                if (Environment.Version.Major == 1)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(rxmlr);

                    XmlNodeList elems = xmlDoc.GetElementsByTagName("xs:choice");
                    AddDataTable(elems[0], ds);

                    // response pipe clossed.
                    rxmlr.Close();

                    // Loading between BeginLoadData and EndLoadData turns off notifications, index
                    // upkeep and constraints for each table while rows are read. They are applied
                    // again afterwards.
                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.BeginLoadData();
                    }

                    // The whole document is already in memory, so it is read again from its
                    // OuterXml after the network reader has been closed.
                    StringReader xsr = new StringReader(xmlDoc.OuterXml);
                    ds.ReadXml(xsr, XmlReadMode.Fragment);
                    xsr.Close();

                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.EndLoadData();
                    }
                }
                else
                    ds.ReadXml(rxmlr, XmlReadMode.Fragment);

                // Wraps all tables in order. Later sets in a group reach tables 1, 2 and so on
                // through NextResult on this reader.
                m_reader = new OZDataReader(ds);

                return m_reader;
            }
            catch (FormatException ex)
            {
                string msg = "Invalid request message. ";
                log.Error(
                    OZException.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_INVALID_URL,
                                                     DataModule.ODIFileName,
                                                     Name, msg),
                    ex);

                throw SecureLevelFactory.GetOZBindException(
                    OZErrorCode.MDUL_DM_GENERAL_HTTP_INVALID_URL, Name, msg, ex);
            }
            catch (SecurityException ex)
            {
                string msg = "Cannot access to specified web service. ";
                log.Error(
                    OZException.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ,
                                                     DataModule.ODIFileName,
                                                     Name, msg),
                    ex);

                throw SecureLevelFactory.GetOZBindException(
                    OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, Name, msg, ex);
            }
            catch (WebException ex)
            {
                string msg = "Error occurred during processing request. ";

                // Only a non-empty error body is parsed as a SOAP fault, and its code and string
                // are logged. Any failure while parsing it is swallowed, so the WebException
                // itself is still logged and mapped.
                if (ex.Response != null && ex.Response.ContentLength > 0)
                {
                    try
                    {
                        Stream detail = ex.Response.GetResponseStream();
                        XmlTextReader detailReader = new XmlTextReader(detail);
                        detailReader.DtdProcessing = DtdProcessing.Ignore;
                        detailReader.XmlResolver = null;
                        XmlSerializer se = SOAPFault.Serializer;

                        SOAPFault faultEx = (SOAPFault)se.Deserialize(detailReader);

                        log.Error(string.Format(
                                "[{0}] : {1}", faultEx.faultcode.Name,
                                faultEx.faultstring));
                    }
                    catch (Exception)
                    {
                    }
                }

                log.Error(
                    OZException.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ,
                                                     DataModule.ODIFileName,
                                                     Name, msg),
                    ex);

                throw SecureLevelFactory.GetOZBindException(
                    OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, Name, msg, ex);
            }
            catch (XmlException ex)
            {
                string msg = "Failed to parse xml. ";
                log.Error(
                    OZException.CreateMessage(OZErrorCode.MDUL_DM_XML_PARSE_ERROR,
                                                     DataModule.ODIFileName,
                                                     Name, msg),
                    ex);

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_XML_PARSE_ERROR, Name, msg, ex);
            }
            catch (IOException ex)
            {
                string msg = "IO error occurred. ";
                log.Error(
                    OZException.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ,
                                                     DataModule.ODIFileName,
                                                     Name, msg),
                    ex);

                throw SecureLevelFactory.GetOZBindException(
                    OZErrorCode.MDUL_DM_GENERAL_HTTP_URL_READ, Name, msg, ex);
            }
            finally
            {
                // Runs on success and after every mapped failure, closing the HTTP response. The
                // returned reader works from the in-memory DataSet, so it stays usable after this
                // close.
                if (webResponse != null)
                    webResponse.Close();
            }
        }

        /// <summary>
        /// Walks an XML Schema fragment recursively in document order. An xs:element with exactly
        /// one attribute adds a table named by its name attribute. An xs:element with more
        /// attributes becomes a column of the most recently added table. For example, xs:element
        /// name="T" followed by a nested xs:element name="ID" type="xs:int" gives table T with an
        /// Int32 column ID.
        /// </summary>
        private void AddDataTable(XmlNode source, System.Data.DataSet ds)
        {
            XmlNodeList nl = source.ChildNodes;

            for (int i = 0; i < nl.Count; i++)
            {
                XmlNode node = nl.Item(i);

                if (node.Name.Equals("xs:element"))
                {
                    XmlAttributeCollection attrs = node.Attributes;
                    IEnumerator attrIt = attrs.GetEnumerator();

                    if (attrs.Count == 1)
                    {
                        while (attrIt.MoveNext())
                        {
                            XmlAttribute attr = (XmlAttribute) attrIt.Current;

                            if (attr.Name.Equals("name"))
                            {
                                ds.Tables.Add(new DataTable(attr.Value));
                            }
                        }
                    }
                    else
                    {
                        string columnName = string.Empty;
                        string columnType = string.Empty;

                        while (attrIt.MoveNext())
                        {
                            XmlAttribute attr = (XmlAttribute) attrIt.Current;

                            if (attr.Name.Equals("name"))
                            {
                                columnName = attr.Value;
                            }
                            else if (attr.Name.Equals("type"))
                            {
                                // Drops the first three characters of the type, so xs:int becomes
                                // int for GetType. A column with no type attribute keeps an empty
                                // string, which GetType maps to string.
                                columnType = attr.Value.Substring(3);
                            }
                        }

                        // Columns always go to the last table added, so a column belongs to the
                        // table element that came before it in document order.
                        ds.Tables[ds.Tables.Count - 1].Columns.Add(
                            columnName, GetType(columnType));
                    }
                }

                // Recursing into every node with children reaches nested sequences and complex
                // types at any depth.
                if (node.ChildNodes.Count > 0)
                {
                    AddDataTable(node, ds);
                }
            }
        }

        /// <summary>
        /// Maps an XML Schema type name to a column's .NET type, comparing in lower case. For
        /// example, dateTime becomes datetime and gives DateTime.
        /// </summary>
        private Type GetType(string type)
        {
            switch(type.ToLower())
            {
            case "string":
                return typeof (string);

            case "base64binary":
                return typeof (byte[]);

            case "byte":
                return typeof (byte);

            case "boolean":
                return typeof (bool);

            case "double":
                return typeof (double);

            case "short":
                return typeof (short);

            case "int":
                return typeof (int);

            case "long":
                return typeof (long);

            case "sbyte":
            case "unsignedbyte":
                return typeof (sbyte);

            case "float":
                return typeof (float);

            case "datetime":
                return typeof (DateTime);

            case "ushort":
            case "unsignedshort":
                return typeof (ushort);

            case "uint":
            case "unsignedint":
                return typeof (uint);

            case "ulong":
            case "unsignedlong":
                return typeof (ulong);

            case "decimal":
            case "varnumeric":
                return typeof (decimal);

            // Any unlisted type name, the empty string included, gives a string column.
            default:
                return typeof (string);
            }
        }

        /// <summary>
        /// Replace parameter in query.
        /// [external use only]
        /// </summary>
        /// <param name="statement">query containing parameters</param>
        /// <returns>query string which parameters were set</returns>
        internal string ReplaceParameters(string statement)
        {
            // A null or empty statement gives an empty string, and no handler is created.
            if (OZString.IsNullOrEmpty(statement))
                return string.Empty;

            string statementKey = statement;

            try
            {
                // A new handler is set up on each call against the data module, so nothing from
                // earlier calls is reused.
                ParameterHandler myPH = new ParameterHandler(Name);
                myPH.Setup(DataModule, statementKey);

                return myPH.GetParsedString();
            }
            catch (OZParameterException)
            {
                string msg = string.Format(
                    "[Key : {0}] Parameter parsing error.", statementKey);
                log.Error(msg);
                // Logs the statement that failed, then rethrows the original exception with its
                // stack trace kept.
                throw;
            }
        }

        /// <summary>
        /// Cleanup fetched data.
        /// </summary>
        /// <param name="reader">instance to be cleared</param>
        public sealed override void ReleaseDataReader(ref IDataReader reader)
        {
            // A null reader at index 0 releases the host reader directly. The group branch below
            // makes exactly this call, passing a null local reader to the host set.
            if (_index == 0 && reader == null)
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("Closing multiple result set. ");
                }

                ReleaseHostDataReader(ref reader);

                return;
            }

            // In any other case the host's reader is released only when this is the group's last
            // set. Under the Application binding unit it is released on every call, since each set
            // then requested its own host reader.
            if (_group.IsLastDataSet(_index) ||
                (DataModule.BindingUnit & BindingUnit.Application) != 0)
            {
                IDataReader hostReader = null;
                _group.HostDataSet.ReleaseDataReader(ref hostReader);
            }
        }

        internal void ReleaseHostDataReader(ref IDataReader reader)
        {
            try
            {
                // Failures while closing are logged as warnings and not rethrown, so releasing
                // never fails the binding.
                OZData.Finalize(ref reader, true);
            }
            catch (Exception ex)
            {
                log.Warn(
                      DataModule.ODIFileName + ", " + Name,
                      "Failed to close data reader", ex);
            }
        }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                // Keys are read by name from the component's attribute list. REQUEST must be valid
                // base64, or Convert.FromBase64String throws FormatException.
                m_endPoint = value["ENDPOINT"];
                m_soapAction = value["SOAPACTION"];
                m_request =
                    Encoding.UTF8.GetString(
                    Convert.FromBase64String(value["REQUEST"]));
                _index = OZString.ParseInt(value["MULTIINDEX"]);

                _groupName = value["MULTISETNAME"];
                // An empty MULTISETNAME falls back to Name. A null value is not equal to "" and
                // stays null.
                if ("".Equals(_groupName))
                {
                    _groupName = Name;
                }

                // Credentials are stored as given. GetHostDataReader uses them only when ID is
                // neither null nor empty.
                m_id = value["ID"];
                m_pw = value["PASSWORD"];
            }
        }
    }
}
