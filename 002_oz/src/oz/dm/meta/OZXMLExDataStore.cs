/*
 * Loads XML for XPath binding from an HTTP(S) URL or a local file, and exposes access details to
 * the logging interfaces it implements. Configuration arrives through the attribute list and
 * createDocument, which copy the URL, schema, log name and the encode and post flags into fields.
 * createDocumentLoad substitutes parameters into the URL and calls GetStream to open it, which can
 * query-encode it, POST it and copy the response to a log file; the result is parsed into an
 * XPathDocument. When the UDL logger is active, startQuery and endQuery bracket each access and
 * store the URL, a failure state and the elapsed time, which the logger reads back through this
 * object. Dispose deletes this load's log copy after a successful binding and trims old log files
 * to the configured maximum.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Xml.XPath;
using System.Xml;
using System.Net;

using oz.dm.meta.param;
using oz.framework.ds;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.policy;
using oz.udl;
using oz.util;
using oz.script.js;
using ObjectID = oz.dm.meta.OZClassID;
using UDLManager = UDLConfig;
using ErrorMessageBuilder = zikZ;
using OZWebRequest = WebRequestHelper;
using StreamUtil = IOUtil;
using UDLContext = zWjZ;
using OZFileNotFoundException = System.IO.FileNotFoundException;

namespace oz.dm.meta
{
    /// <summary>
    /// Implements three log-target interfaces so the same instance can be passed to the UDL
    /// manager, which can then read the URL, access state, time and module context from its
    /// properties.
    /// </summary>
    public sealed class OZXMLExDataStore : OZXPathStore, IXMLLogTarget, IDMLogTarget, IUserDefinedLogTarget
    {
        /// <summary>
        /// Base log name used when automatic XML logging is on and no name is configured; the file
        /// also gets a timestamp and an index suffix.
        /// </summary>
        private const string DEFAULT_LOG_FILE_NAME = "OZHTTP_XPATH.LOG";

        private string m_xmlURL;
        private string m_sampleXMLURL;
        private string m_schemaPath;
        private string m_nameSpace;
        private UDLManager _udlMngr;
        /// <summary>
        /// Base name for the copy of the response written to disk; createDocument fills it from the
        /// FILENAMETOLOG attribute, and the LogFileName setter does not change it.
        /// </summary>
        private string m_logFileName;
        /// <summary>
        /// Static, so every instance shares one running suffix, which keeps names distinct when two
        /// logs are made in the same millisecond.
        /// </summary>
        private static int m_logFileIndex;
        /// <summary>
        /// Set once a response has been copied to a log file; Dispose deletes that file only when
        /// this is true.
        /// </summary>
        private bool _isLogFile;
        /// <summary>
        /// Created lazily by getValueDynamically and reused across loads.
        /// </summary>
        private ParameterHandler m_parser;
        private bool m_urlencode;
        private bool m_doPost;
        private string _url;
        /// <summary>
        /// Null while an access is succeeding; on failure it holds "false:" plus the exception
        /// message, which URLAccessState then reports.
        /// </summary>
        private string _urlAccessState;
        /// <summary>
        /// Holds a start stamp in file-time ticks after startQuery, and the elapsed ticks after
        /// endQuery.
        /// </summary>
        private long _urlAccessTime;
        /// <summary>
        /// Full path of the latest log copy, which Dispose needs in order to delete it.
        /// </summary>
        private string m_logFileAbsolutePath = string.Empty;
        private string m_xmlparser = string.Empty;

        public OZXMLExDataStore()
            :
            base()
        {
            // Taken once from the shared UDL context; every logger-activation check in this class
            // uses this instance.
            _udlMngr = UDLContext.UDLManager;
        }

        [JScriptProperty("XMLURL")]
        public string XMLURL
        {
            get
            {
                return m_xmlURL;
            }
            set
            {
                m_xmlURL = value;
            }
        }

        [JScriptProperty("TestXMLURL")]
        public string SampleXMLURL
        {
            get
            {
                return m_sampleXMLURL;
            }
            set
            {
                m_sampleXMLURL = value;
            }
        }

        [JScriptProperty("SchemaURL")]
        public string SchemaPath
        {
            get
            {
                return m_schemaPath;
            }
            set
            {
                m_schemaPath = value;
            }
        }

        [JScriptProperty("XpathLogFileName")]
        public string LogFileName
        {
            get
            {
                // Stored in the attribute list and not in m_logFileName, so a new name only takes
                // effect after createDocument copies it.
                return Attribute["FILENAMETOLOG"];
            }
            set
            {
                Attribute["FILENAMETOLOG"] = value;
            }
        }

        public string NameSpace
        {
            get
            {
                return m_nameSpace;
            }
            set
            {
                m_nameSpace = value;
            }
        }

        [JScriptProperty("DoPost")]
        public bool DoPost
        {
            get
            {
                return m_doPost;
            }
            set
            {
                m_doPost = value;
            }
        }

        [JScriptProperty("EncodingURL")]
        public bool URLEncode
        {
            get
            {
                return m_urlencode;
            }
            set
            {
                m_urlencode = value;
            }
        }

        [JScriptProperty("XMLPARSER")]
        public string XMLPARSER
        {
            get { return m_xmlparser; }
            set { m_xmlparser = value; }
        }

        private bool IsLogFile
        {
            get
            {
                return _isLogFile;
            }
            set
            {
                _isLogFile = value;
            }
        }

        internal XPathDocument createDocumentLoad()
        {
            // Declared outside the try so that finally can close it whether parsing succeeds or
            // fails.
            Stream stream = null;

            // Starts timing and clears any failure state left from a previous load before URL
            // resolution begins.
            if (_udlMngr.IsUDLLoggerActivated)
            {
                startQuery();
            }

            string msg;
            string xpath;
            // Kept so the template with its parameter markers can be restored in finally;
            // otherwise the next load would start from an already substituted URL.
            string xmlURLSource = this.m_xmlURL;

            try
            {
                // The field holds the substituted URL for this load; it is put back afterwards.
                m_xmlURL = ReplaceParameters(this.m_xmlURL);
                m_xmlURL = OZString.GetAbsolutePathConvert(m_xmlURL);
                // Unlike the data URL, the sample URL and schema path are not restored and stay
                // converted after this call.
                m_sampleXMLURL = OZString.GetAbsolutePathConvert(this.m_sampleXMLURL);
                m_schemaPath = OZString.GetAbsolutePathConvert(m_schemaPath);

                stream = GetStream(m_xmlURL);

                XmlReaderSettings settings = new XmlReaderSettings();
                // Ignoring the DTD and clearing the resolver keep the reader from fetching
                // external DTDs or entities while parsing.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                // XPathDocument reads the whole input in its constructor, so closing the stream in
                // finally afterwards does not cut the document short.
                return new XPathDocument(XmlReader.Create(stream, settings));
            }
            catch (XmlException e)
            {
                msg = "Fail to parse XML :" + m_xmlURL + " [line:" + e.LineNumber + "][col:" + e.LinePosition + "]";
                OZComponent.log.Error(
                    ErrorMessageBuilder.CreateMessage(OZErrorCode.MDUL_DM_XML_PARSE_ERROR, DataModule.ODIFileName, Name, msg), e);

                if (_udlMngr.IsUDLLoggerActivated)
                {
                    _urlAccessState = "false:" + e.Message;
                }
                // Rethrown as a bind exception that carries the parse error code and wraps the
                // original exception.
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_XML_PARSE_ERROR, Name, msg, e);
            }
            catch (IOException e)
            {
                xpath = "IO error occurred during parsing XML. ";
                OZComponent.log.Error(Name, xpath + e.Message);

                if (_udlMngr.IsUDLLoggerActivated)
                {
                    _urlAccessState = "false:" + e.Message;
                }

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_FILE_IOERROR, Name, xpath, e);
            }
            finally
            {
                // endQuery runs here only when a failure state was recorded; successful accesses
                // are already reported inside GetStream.
                if (_udlMngr.IsUDLLoggerActivated && _urlAccessState != null)
                {
                    endQuery(m_xmlURL);
                }
                StreamUtil.Finalize(stream);
                m_xmlURL = xmlURLSource;
            }
        }

        /// <summary>
        /// Reads the XML vendor settings from the data-source attributes into fields and returns
        /// null; the parsed document comes from createDocumentLoad.
        /// </summary>
        protected override XPathDocument createDocument()
        {
            IStringDictionary attr = GetDataSourceAttribute(Vendor.Xml, (IStringDictionary)this.Attribute);

            this.m_xmlURL = attr["XMLURL"];
            this.SampleXMLURL = attr["SAMPLEXMLURL"];
            this.m_schemaPath = attr["SCHEMAPATH"];
            this.m_logFileName = attr["FILENAMETOLOG"];

            // ParseBool turns the text attributes into the encode and post flags that getURL and
            // getStreamViaWeb read.
            this.m_urlencode = OZString.ParseBool(attr["URLENCODE"]);
            this.m_doPost = OZString.ParseBool(attr["DOPOST"]);

            return null;
        }

        protected override string Namespaces
        {
            get { return m_nameSpace; }
        }

        /// <summary>
        /// Hands the list to the base first, then caches the namespace and flags, so replacing the
        /// attribute list also resets DoPost and URLEncode.
        /// </summary>
        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;
                this.m_nameSpace = value["NS"];
                this.m_urlencode = OZString.ParseBool(value["URLENCODE"]);
                this.m_doPost = OZString.ParseBool(value["DOPOST"]);
            }
        }

        internal override ObjectID ClassID
        {
            get
            {
                return ObjectID.XMLDataSource;
            }
        }

        private string ExecuteTime
        {
            get
            {
                // Milliseconds between now and _urlAccessTime read as a start stamp; for example,
                // a stamp set 250 ms ago yields ", 250msec".
                return ", " + (int)(DateTime.Now - DateTime.FromFileTime(_urlAccessTime)).TotalMilliseconds + "msec";
            }
        }

        private void startQuery()
        {
            // Clearing the state marks the access as successful until a catch block records a
            // failure.
            _urlAccessState = null;
            _urlAccessTime = DateTime.Now.ToFileTime();
        }

        private void endQuery(string m_xmlURL)
        {
            _url = m_xmlURL;
            // Turns the start stamp into elapsed 100-nanosecond ticks, which is the value
            // URLAccessTime then returns.
            _urlAccessTime = DateTime.Now.ToFileTime() - _urlAccessTime;

            // The manager receives this object and can read URL, URLAccessState and URLAccessTime
            // through the log-target interfaces.
            _udlMngr.TraceUDLUsage(this);
        }

        private Stream GetStream(string url)
        {
            // Parameters are resolved first, then relative paths are made absolute, then the query
            // is encoded, so encoding applies to the final values.
            url = getValueDynamically(url);
            url = OZString.GetAbsolutePathConvert(url);
            url = getURL(url);

            // Restarts timing so the reported time covers opening the source and not parameter
            // resolution.
            startQuery();

            if (OZString.StartsWith(url, Uri.UriSchemeHttp, true) ||
                OZString.StartsWith(url, Uri.UriSchemeHttps, true))
            {
                Uri uri = null;
                try
                {
                    try
                    {
                        uri = new Uri(url);
                    }
                    catch (UriFormatException e)
                    {
                        string msg = "[URL : " + url + "] Invalid URL";
                        OZComponent.log.Error(
                            ErrorMessageBuilder.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_HTTP_INVALID_URL, DataModule.ODIFileName, Name, msg), e);

                        if (_udlMngr.IsUDLLoggerActivated)
                        {
                            _urlAccessState = "false:" + e.Message;
                        }
                        throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_HTTP_INVALID_URL, Name, msg, e);
                    }
                }
                finally
                {
                    // Only a recorded failure triggers endQuery here; on success, the later calls
                    // do the reporting.
                    if (_urlAccessState != null)
                    {
                        endQuery(m_xmlURL);
                    }
                }

                Stream stream = null;

                try
                {
                    // Errors from the web request propagate to the caller; finally reports the
                    // access only if a failure state is already set.
                    stream = getStreamViaWeb(uri);
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (_urlAccessState != null)
                    {
                        endQuery(m_xmlURL);
                    }
                }

                BufferedStream bufferedStream = new BufferedStream(stream);
                ReadableStream rStream = new ReadableStream(bufferedStream);

                int peek;
                // Skips leading CR, LF, tab and space bytes so the XML declaration is the first
                // thing the parser sees, because XML allows nothing before it; the first other
                // byte is only peeked and is left in place.
                while (-1 != (peek = rStream.PeekByte()))
                {
                    if (peek == '\r' || peek == '\n' || peek == '\t' || peek == ' ')
                    {
                        rStream.ReadByte();
                    }
                    else
                    {
                        break;
                    }
                }
                // From here on, the caller reads from the wrapper, which has already consumed that
                // whitespace.
                stream = rStream;

                if (OZComponent.log.IsDebugEnabled)
                {
                    OZComponent.log.Debug(DataModule.ODIFileName + ", " + Name + ExecuteTime, "Connected to " + url);
                }

                // Auto always logs and falls back to the default name; Manual logs only when a
                // name is configured; any other log type leaves the stream untouched.
                switch (OZLogManager.XMLLogType)
                {
                    case LogType.Auto:
                        if (OZString.IsNullOrEmpty(m_logFileName))
                        {
                            m_logFileName = DEFAULT_LOG_FILE_NAME;
                        }
                        // Replaces stream with a reader over the saved file, so parsing sees
                        // exactly what was logged.
                        leaveXmlStoreLog(ref stream);
                        IsLogFile = true;
                        break;
                    case LogType.Manual:
                        if (!OZString.IsNullOrEmpty(m_logFileName))
                        {
                            leaveXmlStoreLog(ref stream);
                            IsLogFile = true;
                        }
                        break;
                }

                if (_udlMngr.IsUDLLoggerActivated)                
                {
                    // Reports a successful web access after logging has finished, so the elapsed
                    // time includes writing the log copy.
                    endQuery(m_xmlURL);
                }
                return stream;
            }
            else
            {
                try
                {
                    // A missing file is recorded as a failure state before being rethrown.
                    return OZFile.OpenFile(url);
                }
                catch (OZFileNotFoundException fe)
                {
                    if (_udlMngr.IsUDLLoggerActivated)
                    {
                        _urlAccessState = "false:" + fe.Message;
                    }
                    throw fe;
                }
                finally
                {
                    // Runs on both success and failure, so while UDL logging is active every file
                    // access is reported.
                    if (_udlMngr.IsUDLLoggerActivated)
                    {
                        endQuery(m_xmlURL);
                    }
                    if (OZComponent.log.IsDebugEnabled)
                    {
                        OZComponent.log.Debug(DataModule.ODIFileName + ", " + Name + ExecuteTime, "Connected to " + url);
                    }
                }
            }
        }

        private string getURL(string url)
        {
            if (!m_urlencode)
            {
                return url;
            }
            // Without a '?' there is no query to encode, so the URL is returned unchanged.
            int queryIndex = url.IndexOf('?');
            if (queryIndex < 0)
            {
                return url;
            }
            StringBuilder sb = new StringBuilder(url.Substring(0, queryIndex + 1));
            // Doubles the capacity up front because encoding can lengthen each character.
            sb.Capacity = url.Length * 2;
            string[] tmp;
            foreach (string s in url.Substring(queryIndex + 1).Split('&'))
            {                
                // A limit of 2 keeps any further '=' inside the value, so "k=a=b" encodes "a=b" as
                // a single value.
                tmp = s.Split(new char[] { '=' }, 2);
                sb.Append(HttpUtility.UrlEncode(tmp[0])).Append('=');
                if (tmp.Length > 1)
                {
                    sb.Append(HttpUtility.UrlEncode(tmp[1]));
                }
                sb.Append('&');
            }
            return sb.ToString();
        }

        private void leaveXmlStoreLog(ref Stream data)
        {
            // The file name is the base log name plus a seconds timestamp, the current millisecond
            // count and an incrementing index.
            m_logFileAbsolutePath = OZString.MakeFilePath(
                OZLogManager.XMLStoreLogLocation, m_logFileName + "." + DateTime.Now.ToString("yyyyMMddHHmmss") +
                DateTime.Now.Millisecond + "_" + (++m_logFileIndex));
            OZComponent.log.Info("File to log : " + m_logFileAbsolutePath);

            Stream outStream = null;
            try
            {
                outStream = new BufferedStream(OZFile.CreateFile(m_logFileAbsolutePath));
                // Copies the whole response to disk before parsing starts.
                StreamUtil.Transfer(data, outStream);
            }
            catch (IOException e)
            {
                string msg = "Failed to write log because of IO error";
                OZComponent.log.Error(ErrorMessageBuilder.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_FILE_IOERROR, DataModule.ODIFileName, Name, msg), e);
                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_FILE_IOERROR, Name, msg, e);
            }
            finally
            {
                // Both streams are closed even on failure, so the original response stream cannot
                // be used after this method.
                StreamUtil.Finalize(data);
                StreamUtil.Finalize(outStream);
            }

            // The caller's stream is swapped for the saved file, which is opened only after the
            // write has been closed.
            data = new BufferedStream(OZFile.OpenFile(m_logFileAbsolutePath));
        }

        /// <summary>
        /// Opens the response stream and sends the query string as a POST body when DoPost is set
        /// and the request is HTTP; the query also remains part of the request URL in both cases.
        /// </summary>
        private Stream getStreamViaWeb(Uri uri)
        {
            WebRequest webRequest = OZWebRequest.CreateWebRequest(uri);

            if (m_doPost)
            {
                if (webRequest is HttpWebRequest)
                {
                    webRequest.Method = "POST";
                    // Uri.Query includes the leading '?', so that character becomes part of the
                    // body too.
                    int queryLength = OZString.GetLength(uri.Query);
                    // A provisional length in characters; it is reset below to the UTF-8 byte
                    // count, which can differ from it.
                    webRequest.ContentLength = queryLength;
                    if (0 < queryLength)
                    {
                        byte[] queryBuffer = null;
                        // For a malformed original string, the raw text from '?' onward is sent in
                        // place of Uri.Query.
                        if (uri.IsWellFormedOriginalString())
                        {
                            queryBuffer = Encoding.UTF8.GetBytes(uri.Query);
                        }
                        else
                        {
                            queryBuffer = Encoding.UTF8.GetBytes(uri.OriginalString.Substring(uri.OriginalString.IndexOf("?")));
                        }
                        webRequest.ContentLength = queryBuffer.Length;
                        using (Stream writer = webRequest.GetRequestStream())
                        {
                            writer.Write(queryBuffer, 0, queryBuffer.Length);
                        }
                    }
                }
                else
                {
                    // Requests of other kinds are still sent, with the default method and no body.
                    OZComponent.log.Error("Do post option is ignored due to the connection is not HTTP.");
                }
            }

            WebResponse webResponse = webRequest.GetResponse();

            return webResponse.GetResponseStream();
        }

        public sealed override void Dispose()
        {
            // Drops the parsed document before the log cleanup below.
            this.SourceDocument = null;

            // The log copy is kept when binding failed and deleted when it succeeded.
            if (IsLogFile && DataModule.IsBindingSuccess)
            {
                if (OZString.IsNullOrEmpty(m_logFileAbsolutePath))
                {
                    // With no recorded path this returns early, which also skips the count
                    // trimming below.
                    return;
                }

                try
                {
                    FileInfo logFile = new FileInfo(m_logFileAbsolutePath);
                    if (logFile.Exists)
                    {
                        logFile.Delete();
                    }
                }
                catch (Exception e)
                {
                    OZComponent.log.Error("Error occurred during deleting log file", e);
                }
            }

            // Keeps at most XMLStoreLogMaxCount files whose names start with the base name; a
            // maximum of zero or less turns trimming off.
            if (OZLogManager.XMLStoreLogMaxCount > 0 && !OZString.IsNullOrEmpty(m_logFileName))
            {
                string[] dirFiles = Directory.GetFiles(OZLogManager.XMLStoreLogLocation, m_logFileName + "*");
                int delFileCount = dirFiles.Length - OZLogManager.XMLStoreLogMaxCount;

                if (delFileCount > 0)
                {
                    // The names share the prefix followed by the timestamp, so sorting by name
                    // puts earlier seconds stamps first; for example, with a maximum of 5 and 8
                    // files, the first 3 in sorted order are deleted.
                    Array.Sort<String>(dirFiles);
                    for (int i = 0; i < delFileCount; i++)
                    {
                        try
                        {
                            FileInfo info = new FileInfo(dirFiles[i]);
                            if (info.Exists)
                            {
                                info.Delete();
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed delete is logged, and the loop continues with the next
                            // file.
                            OZComponent.log.Error("Error occurred during deleting log file", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The handler is built once and parses the given source on every call.
        /// </summary>
        private string getValueDynamically(string source)
        {
            if (m_parser == null)
            {
                m_parser = new ParameterHandler(Name);
            }
            // Setup runs on every load, so the parameter values current in the data module are
            // used each time.
            m_parser.Setup(this.DataModule, source);
            return m_parser.GetParsedString();
        }

        
        #region IXMLLogTarget 멤버

        public string URL
        {
            get { return _url; }
        }

        /// <summary>
        /// A null state means no failure was recorded, and is reported as "True".
        /// </summary>
        public string URLAccessState
        {
            get
            {
                if (_urlAccessState != null)
                {
                    return _urlAccessState;
                }
                return bool.TrueString;
            }
        }

        public long URLAccessTime
        {
            get { return _urlAccessTime; }
        }

        #endregion

        #region IDMLogTarget 멤버

        public string ODIName
        {
            get { return DataModule.ODIFileName; }
        }

        public string DataSetName
        {
            // Always empty for this store.
            get { return ""; }
        }

        public string DataStoreName
        {
            get { return Name; }
        }

        public System.Collections.IDictionary Parameters
        {
            // Converts the module's parameter set each time it is read.
            get { return DataModule.ParameterSet.ToHashtable(); }
        }

        public string IPAddress
        {
            get { return DataModule.IPAddress; }
        }

        public HttpRequest HttpRequest
        {
            get 
            {
                // Returns null when the data module has no current HTTP context.
                if (this.DataModule.CurrentHttpContext != null)
                {
                    return this.DataModule.CurrentHttpContext.Request;
                }

                return null;
            }
        }

        public HttpContext HttpContext
        {
            get { return this.DataModule.CurrentHttpContext; }
        }

        #endregion

        #region IUserDefinedLogTarget 멤버

        public string UserID
        {
            get { return DataModule.UserID; }
        }

        public string ProcessorID
        {
            get { return DataModule.ProcessorID; }
        }

        #endregion
    }
}
