/*
 * Reads a request from the client, works out which protocol it uses, and sends it to the matching
 * handler, then writes the answer or an error back. FetchMessage reads a four-byte big-endian
 * version header. If the header is the ASCII text "0000", it reads a second code and hex-decodes
 * the rest of the body. The message then goes to an external module, to handleMessage, or to the
 * secure-stream handler handleMessage_USL30. Both in-process handlers build the request from a
 * class name, track it with the monitor manager, and open a repository session through
 * createSession before fetching. They close that session before writing the response, and write
 * errors back as OZCPException after a version integer. FetchItemAcquisition runs the same session
 * and monitoring steps for HTTP GET query parameters.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

using System.Web;
using System.Web.SessionState;

using oz.framework.cp.io;
using oz.framework.log;
using oz.framework.cp;
using oz.framework.cp.message;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter.impl;
using oz.usl;
using oz.util;
using oz.framework.errorcode;
using oz.external;
using System.Security.Cryptography;
using ServerStatus = oz.server.OZService;
using LogParam = OZServiceLogInfo;
using ServerInit = zWjZ;
using ResponseData = OZMessage;
using WebRequestStartParam = ReportViewerItemRequest;
using OZParameterCollection = oz.util.HashStringDictionary;
using ServerConstant = OZLicense;
using Util = IOUtil;
using OZDefaultRepository = IOZServerSessionFactory;
using SessionState = oz.framework.repositoryex.SessionState;

namespace oz.server{
	/// <summary>
	/// Summary description for MessageHandler.
	/// </summary>
	internal sealed class MessageHandler
	{
        /// <summary>
        /// One logger is shared by every method here. It is named after the class's simple name.
        /// </summary>
        private OZLog log = OZLogManager.GetLogger(typeof(MessageHandler).Name);
        public MessageHandler()
        {
        }
        /// <summary>
        /// Either rawIn or context must be usable: a null rawIn falls back to the HTTP request
        /// body. OZCPException failures are mailed through the log manager and written to rawOut.
        /// IOException is only logged, and any other exception leaves this method.
        /// </summary>
        public void FetchMessage(Stream rawIn, Stream rawOut, string clientIP, Socket socket, HttpContext context, bool isServerBind, ArrayList[] itemIDs)
        {
            OZDataStream 		dataIn;
            try
            {				
                // Socket callers pass a stream, while HTTP callers may pass null and rely on
                // context. If context is also null, the resulting exception is wrapped as a read
                // failure.
                if(rawIn == null)
                {	
                    try
                    {
                        rawIn = context.Request.InputStream;
                    }
                    catch(Exception e)
                    {
                        throw new OZCPException(OZErrorCode.COMMON_PROTOCOL_CLIENT_READDATAINFO, "Failed to get input stream; " + e.Message);
                    }
                }
					
					
                dataIn = new OZDataStream(rawIn);

                // The service state is checked only after the stream wrapper exists. The rejection
                // is still a protocol error, so the catch below can answer the client with a
                // framed error.
                if (ServerStatus.ServerIsInService == false)
                {
                    throw new OZCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE,"OZ service is disabled");
                }

                // A negative first byte means the stream ended before any data arrived. Such
                // probes end quietly, with no response and no error mail.
                int b1 = dataIn.ReadByte();
                if(b1 < 0)
                {
                    log.Info("Request from L4 machine or unknown machine. Terminating message fetching process. ");
                    return;
                }

                int b2 = dataIn.ReadByte();
                int b3 = dataIn.ReadByte();
                int b4 = dataIn.ReadByte();
                // The four bytes combine big-endian into one integer. For example, bytes 0, 0, 1
                // and 2 give 0x00000102, which is 258.
                int protocolVersion = (b1 << 24) + (b2 << 16) + (b3 << 8) + b4;

                // This branch runs when the header is the ASCII characters '0','0','0','0' rather
                // than binary bytes. A second four-character code then selects the real version.
                // Each matching code buffers the rest of the body in memory, hex-decodes it, and
                // replaces rawIn with the decoded stream. If the second code matches none of them,
                // protocolVersion keeps the value computed from the '0' characters and ends in the
                // default case of the switch.
                if((b1 == '0') && (b2 == '0') && (b3 == '0') && (b4 == '0'))
                {
                    b1 = dataIn.ReadByte();
                    b2 = dataIn.ReadByte();
                    b3 = dataIn.ReadByte();
                    b4 = dataIn.ReadByte();

                    if((b1 == '2') && (b2 == '7') && (b3 == '1') && (b4 == '1'))
                    {
                        protocolVersion = (int)OZFrameworkConst.OZOLAP_CP_VERSION;
                        MemoryStream ms1 = new MemoryStream();
                        Util.Transfer(dataIn, ms1);

                        // Only rawIn is replaced; dataIn still points at the drained original. The
                        // handlers below receive rawIn, so they read the decoded bytes.
                        rawIn = new OZDataStream(new MemoryStream(OZString.ToHexBytes(ms1.ToArray())));
                    }
                    else if((b1 == '2') && (b2 == '7') && (b3 == '1') && (b4 == '3'))
                    {
                        protocolVersion = (int)OZFrameworkConst.OZOLAP_CP_VERSION_USL_EX;
                        MemoryStream ms3 = new MemoryStream();
                        Util.Transfer(dataIn, ms3);

                        rawIn = new OZDataStream(new MemoryStream(OZString.ToHexBytes(ms3.ToArray())));
                    }
                    else if((b1 == '2') && (b2 == '7') && (b3 == '1') && (b4 == '2'))
                    {
                        // This code sets the literal 10002 instead of a framework constant. Its
                        // only effect here is on the external-module check and on the switch
                        // below.
                        protocolVersion = 10002;
                        MemoryStream ms2 = new MemoryStream();
                        Util.Transfer(dataIn, ms2);

                        rawIn = new OZDataStream(new MemoryStream(OZString.ToHexBytes(ms2.ToArray())));
                    }
                }
                
                // External modules are checked before the built-in versions. A version claimed by
                // a module never reaches the framework handlers, and it is answered over the
                // socket or HTTP context rather than through rawOut.
                if (ServerInit.ExternalModuleManager.Externalizable(protocolVersion))
                {
                    handleExternalMessage(protocolVersion, clientIP, socket, context);
                    return;
                }

                switch((OZFrameworkConst)protocolVersion)
                {	
                    case OZFrameworkConst.OZOLAP_CP_VERSION :
                        // Both streams are wrapped in BufferedStream, so output reaches rawOut
                        // only when the handler flushes.
                        handleMessage(protocolVersion,new BufferedStream(rawIn),new BufferedStream(rawOut), clientIP, context, isServerBind, itemIDs);
                        break;
                    case OZFrameworkConst.OZOLAP_CP_VERSION_USL30 :
                        handleMessage_USL30(protocolVersion,new BufferedStream(rawIn),new BufferedStream(rawOut), clientIP, context);
                        break;
                    default:
                        // The error message reports the expected framework version. The catch
                        // below turns this into an error frame for the client.
                        throw new OZCPException("Request Message does not match with Framework protocol [" + ((int)OZFrameworkConst.OZOLAP_CP_VERSION) + "], received [" + protocolVersion + "]");
                }
            }
            catch(OZCPException e)
            {
                LogParam logparam = new LogParam();
                logparam.ClientIP = clientIP;
                logparam.ServiceError = e;
                ServerInit.LogManager.SendMail(logparam);

                // The error frame is the framework version integer followed by the serialized
                // exception. That is the same layout a successful handler writes before its
                // payload.
                OZDataStream out1 = new OZDataStream(rawOut);
                out1.WriteInt((int)OZFrameworkConst.OZOLAP_CP_VERSION);
                    
                OZCPException.Write(e, out1);
            }
            catch(IOException e) 
            {
                log.Error("Error occured. Failed to receive message", e);
            }
        }
        /// <summary>
        /// This is the HTTP GET path. Parameters come from the query string, and the response is
        /// streamed straight to context.Response. The session is always opened with isServerBind
        /// false.
        /// </summary>
        public void FetchItemAcquisition(NameValueCollection query, HttpContext context)
        {
            
            HttpResponse response = context.Response;
            // Util.SendMessage is expected to end the response. The catch for ThreadAbortException
            // below then lets that ending through untouched.
            if(!ServerInit.AdapterManager.AllowAccessByHttpGet)
            {
                log.Error("Accessing repository through HTTP GET is not allowed by configuration. ");
                Util.SendMessage(response, HttpStatusCode.BadRequest, "Accessing repository through HTTP GET is not allowed. ");
            }

            // A session that ASP.NET has just created counts as having no prior login state. It is
            // abandoned before the rejection.
            if(ServerInit.AdapterManager.CheckHttpSession)
            {
                HttpSessionState session = context.Session;
                if(session.IsNewSession)
                {
                    session.Abandon();
                    Util.SendMessage(response, HttpStatusCode.BadRequest, "Cannot find proper session. ");
                }
            }

            string clientIP = context.Request.UserHostAddress;
			
            WebRequestStartParam monParam = new WebRequestStartParam();

            try
            {
                monParam.ClientIP = clientIP;
				
                if(log.IsDebugEnabled) log.Debug("Start to fetch; HTTP GET Request");
				
                // Monitoring starts before any parsing. Read failures are therefore counted too,
                // and EndHandler in finally always balances this call.
                ServerInit.MonitorManager.StartHandler(monParam);

                monParam.Read(query, context);


                if(log.IsDebugEnabled) log.Debug("Reading Message is successfully completed");

                checkSpecialLicense(monParam, context, clientIP);

                OZDataStream responseData = new OZDataStream(new BufferedStream(response.OutputStream));

                // The fetch writes into a buffered stream over the response. It must be flushed
                // afterwards, or the buffered tail never reaches the client.
                monParam.FetchMessage(responseData, context, createSession(monParam, context, false));

                responseData.Flush();

                monParam.SetServiceOK();

            }
            catch(System.Threading.ThreadAbortException)
            {
                // Response.End in Util.SendMessage has already answered.
                throw;
            }
            catch(Exception e)
            {
                OZCPException oe = e is OZCPException ? (OZCPException)e : new OZCPException(e.Message, e);

                monParam.SetServiceFail(oe);

                log.Error("Exception Occured in Message Fetching.",e);

                // An HttpException keeps its own status code. Any other failure is reported as 500
                // with the exception message as the body.
                HttpStatusCode status = e is HttpException ? (HttpStatusCode)((HttpException)e).GetHttpCode() : HttpStatusCode.InternalServerError;

                Util.SendMessage(response, status, e.Message);
            }
            finally
            {
                ServerInit.MonitorManager.EndHandler(monParam);
                log.Info("Finished to handle message. ");
            }
        }

        /// <summary>
        /// Runs one request in the plain protocol. It reads a class name, creates that request
        /// type, reads its body, checks the license, opens a session, fetches, closes the session,
        /// and writes the response. Inner failures are turned into OZCPException and rethrown. The
        /// outer catch writes them to out1 after the version integer already sent.
        /// </summary>
        private void handleMessage(int version, Stream rawIn, Stream rawOut, string clientIP, HttpContext current, bool isServerBind, ArrayList[] itemIDs)
        {
            OZDataStream in1 = new OZDataStream(rawIn);

            OZDataStream out1 = new OZDataStream(rawOut);
            
            // The first string in the body is the full request class name. The factory below uses
            // it to choose the handler, and the debug log shows it without the request namespace.
            string className = in1.ReadString();
            if(log.IsDebugEnabled) log.Debug("Start to fetch; Normal Request [className:" + OZString.ExtractRight(className, typeof(OZCPRequest).Namespace + ".") + "]");

            OZCPRequest request = null;
            ResponseData response = null;
            try
            {
                // Requests whose class name ends with FrameworkRequestStop's name get no version
                // prefix. Every other request gets one before anything else is written.
                if(!className.EndsWith(typeof(FrameworkRequestStop).Name))
                {
                    out1.WriteInt(OZFrameworkConst.OZOLAP_CP_VERSION);
                }
                request = OZFrameworkFactory.GetClass(className);
                request.ClientIP = clientIP;
                request.HttpContext = current;
                request.HttpRequest = current == null ? null:current.Request;
                ServerInit.MonitorManager.StartHandler(request);

				object session = null;
                try                    
                {
                    request.Read(in1);
                    // This passes on the cached item IDs that the caller supplied; the array may
                    // be null for callers that have none.
                    request.SetCacheItemIDs(itemIDs);

                    if(log.IsDebugEnabled) log.Debug("Reading Message is successfully completed");

                    checkSpecialLicense(request, current, clientIP);

                    session = createSession(request, current, isServerBind);
						
                    response = request.FetchMessage(out1, current, session);

                    // The repository session is committed before the answer goes out, so the
                    // client's next request sees this one's changes.
                    request.SetServiceOK();
                    // Setting session to null afterwards makes the destroySession call in finally
                    // a no-op. The session is therefore closed only once on success. On failure,
                    // finally still closes it.
                    destroySession(request, session);
                    session = null;
						
                    response.Write(out1);
                    if(response.DoFlush)
                        out1.Flush();

                    // This is called a second time after the response is written.
                    request.SetServiceOK();
                }
                catch(OZCPException oe)
                {
                    request.SetServiceFail(oe);
                    log.Error("Exception Occured in Message Fetching.", oe);
                    throw;
                }
                catch(IOException ioe)
                {
                    OZCPException moe = new OZCPException(OZErrorCode.COMMON_PROTOCOL_SERVER, ioe.Message, ioe);
                    request.SetServiceFail(moe);
                    throw moe;
                }
                catch(Exception e)
                {
                    OZErrorCode err = OZErrorCode.COMMON_RUNTIME_ERROR;
                    // TargetSite is the method that threw. An ErrorCodeAttribute on that method
                    // supplies a specific error code, and otherwise the generic runtime error code
                    // is used.
                    object[] attrs = null == e.TargetSite ? null : e.TargetSite.GetCustomAttributes(typeof(ErrorCodeAttribute), true);
                    if(null != attrs && 0 < attrs.Length)
                    {
                        err = ((ErrorCodeAttribute)attrs[0]).Code;
                    }

                    log.Error("Runtime Exception : ", e);
                    OZCPException oe = new OZCPException(err, e.Message, e);

                    request.SetServiceFail(oe);
                    throw oe;
                }
                finally
                {
                    destroySession(request, session);
                    ServerInit.MonitorManager.EndHandler(request);
                    log.Info("Finished to handle message. ");

                    // Release failures are only logged, so they cannot replace the exception
                    // already on its way out.
                    try
                    {
                        if(response != null)
                            response.Release();
                    }
                    catch(Exception e)
                    {
                        log.Error("Failed to release resources. ", e);
                    }
                }
            }
            catch(OZCPException oe)
            {
                try
                {
                    // The version integer was already written before the fetch, so only the
                    // serialized exception follows here. The client reads a normal frame whose
                    // body is the error.
                    OZCPException.Write(oe, out1);
                    log.Info("OZExceptionMessage sending complete");
                }
                catch(Exception e)
                {
                    log.Error("Exception Occured during sending exception. ", e);
                    // A failure while writing the error frame is logged, and the request is marked
                    // failed again with the original exception.
                    request.SetServiceFail(oe);
                }
            }
            catch(Exception e)
            {
                log.Error("Unhandled error occurred during fetching message.", e);
                // This catch handles errors outside the inner block, such as the factory failing
                // for an unknown class name.
                OZCPException oe = e is OZCPException ? (OZCPException)e : new OZCPException(OZErrorCode.COMMON_RUNTIME_ERROR, e.Message, e);
                request.SetServiceFail(oe);
            }
        }

        /// <summary>
        /// Runs the secure-layer variant. A plain-text loader name picks a server module, and that
        /// module may wrap the input and output streams. The request class name and body are then
        /// read through the secure input. Responses go through a wrapper whose header carries the
        /// secure version.
        /// </summary>
        private void handleMessage_USL30(int version, Stream rawIn, Stream rawOut, string clientIP, HttpContext current)
        {
            string loader = string.Empty;
            OZDataStream out1 = null;
            Stream inStream2 = null;

            if(log.IsDebugEnabled) log.Debug("Start to fetch request via USL");

            // When the server is not configured for this layer, the client gets a plain framed
            // error. Nothing further is read from the stream.
            if(!ServerInit.USLManager.UsingUSL)
            {
                string message = "Client wants under security communication but Server is not running on security";
                log.Error(message);
                try
                {
                    out1 = new OZDataStream(rawOut);
                    out1.WriteInt(OZFrameworkConst.OZOLAP_CP_VERSION);
                    OZCPException e = new OZCPException("Server is not running on USL");
                    OZCPException.Write(e, out1);
                }
                catch(Exception ee)
                {
                    log.Error("Exception occurred during message fetching on security.", ee);
                }
                return;
            }


            OZDataStream in1;
            OZUSLServer loadedUSL = null;
            try
            {
                in1 = new OZDataStream(rawIn);

                // The loader name is read from the raw stream, before any secure stream exists.
                // The assembly manager loads it, and the result must be castable to OZUSLServer.
                loader = in1.ReadString();
                if(log.IsDebugEnabled) log.Debug("Loading Server USL : " + loader);
                loadedUSL = (OZUSLServer)ServerInit.AssemblyManager.Load(loader);

                loadedUSL.CurrentHttpContext = current;
                loadedUSL.ClientIP = clientIP;
                Stream inStream1 = loadedUSL.CreateSecureInputStream(rawIn);
                // A null secure input stream means the module does not transform input. Reading
                // then continues on the raw stream.
                inStream2 = inStream1 == null ? rawIn : inStream1;
                if(log.IsDebugEnabled) log.Debug("Success to create secure input stream");
            }
            catch(Exception e)
            {
                try
                {
                    // Any failure while loading or creating the input stream is answered with a
                    // plain framed error carrying the loader name. The method then returns.
                    log.Error("Fatal Error: plugging user security logic[" + loader + "] failed!: ", e);
                    OZCPException ee = new OZCPException(OZErrorCode.MNGR_USL_GENERAL, "Fatal Error: plugging user security logic[" + loader + "] failed!: " + e.ToString());
                    out1 = new OZDataStream(rawOut);
                    out1.WriteInt(OZFrameworkConst.OZOLAP_CP_VERSION);
                    OZCPException.Write(ee, out1);
                }
                catch(Exception ee)
                {
                    log.Error(ee.StackTrace);
                }
                return;
            }

            OZDataStream uslStreamIn = new OZDataStream(inStream2);
            string className = string.Empty;
            // The class name is read through the secure input stream. It therefore comes after
            // whatever framing the module expects.
            className = uslStreamIn.ReadString();
            if(log.IsDebugEnabled) log.Debug("USL Request [className:" + OZString.ExtractRight(className, typeof(OZCPRequest).Namespace + ".") + "]");
            


            OZStreamWrapper wrapper = new OZStreamWrapper(rawOut);
            try
            {
                out1 = new OZDataStream(rawOut);
                // The header holds the secure version as four big-endian bytes. HostToNetworkOrder
                // reverses the order on little-endian hosts, so a value of 0x01020304 is stored as
                // bytes 01 02 03 04.
                wrapper.Header = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)OZFrameworkConst.OZOLAP_CP_VERSION_USL_EX));

                // Stop requests keep out1 on the raw output. Every other request writes through
                // the module's secure stream, or through the wrapper when the module returns null.
                if(!className.EndsWith(typeof(FrameworkRequestStop).Name)) 
                {
                    Stream outStream2 = loadedUSL.CreateSecureOutputStream(wrapper);
                    // The wrapper is flushed right after the secure stream is created, before any
                    // payload is written.
                    wrapper.Flush();
                    Stream outStream1;
                    if (outStream2 == null)
                        outStream1 = wrapper;
                    else
                        outStream1 = outStream2;
                    out1 = new OZDataStream(outStream1);
                    if(log.IsDebugEnabled) log.Debug("Success to create secure output stream");
                }
            }
            catch(Exception e)
            {
                log.Error("Failed to create secure output stream. " + e.Message);
                OZCPException oe = e as OZCPException;
                if(null == oe)
                    oe = new OZCPException(e.Message);
                // The fallback error goes through whatever out1 currently wraps, which is rawOut
                // if the secure stream was never assigned.
                if(wrapper.Header != null)
                    out1.WriteInt(OZFrameworkConst.OZOLAP_CP_VERSION);
                OZCPException.Write(oe, out1);
                return;
            }

            OZCPRequest request = null;
            ResponseData response = null;
            try
            {
                request = OZFrameworkFactory.GetClass(className);
                request.ClientIP = clientIP;
                request.HttpContext = current;
                request.HttpRequest = current == null ? null : current.Request;
                ServerInit.MonitorManager.StartHandler(request);

                // These three settings let the fetch see that the request came through the secure
                // layer. They also give it the module and the client parameters the module
                // collected.
                request.IsUSLRequest = true;
                request.USLClientParameters = loadedUSL.ClientParameter;
                request.OZUSL = loadedUSL;

                object session = null;
                try
                {
                    request.Read(uslStreamIn);
                    if(log.IsDebugEnabled) log.Debug("Reading Message is successfully completed");

                    // The module learns the request class and message code only after the body is
                    // read. This happens before the license check and session creation.
                    loadedUSL.RequestClassName = className;
                    loadedUSL.RequestFunctionType = request.MessageCode;
                    checkSpecialLicense(request, current, clientIP);

                    session = createSession(request, current, false);

                    response = request.FetchMessage(out1, current, session);

                    request.SetServiceOK();
                    destroySession(request, session);
                    session = null;

                    response.Write(out1);
                    if(response.DoFlush)
                        out1.Flush();

                    // The type is matched by full name. When the output is a CryptoStream,
                    // FlushFinalBlock writes the final padded block. Without it the client could
                    // not decrypt the last block. Failures here are ignored.
                    if(out1.BaseStream.GetType().FullName.Equals(typeof(CryptoStream).FullName))
                    {
                        try
                        {
                            CryptoStream o = (CryptoStream)out1.BaseStream;
                            o.FlushFinalBlock();
                        }
                        catch(Exception)
                        {
                            ;
                        }
                    }

                    request.SetServiceOK();
                }
                catch(OZCPException oe)
                {
                    request.SetServiceFail(oe);
                    log.Error("Exception Occured in Message Fetching.", oe);
                    throw;
                }
                catch(IOException ioe)
                {
                    OZCPException moe = new OZCPException(OZErrorCode.COMMON_PROTOCOL_SERVER, ioe.Message, ioe);
                    request.SetServiceFail(moe);
                    throw moe;
                }
                catch(Exception e)
                {
                    OZErrorCode err = OZErrorCode.COMMON_RUNTIME_ERROR;
                    object[] attrs = null == e.TargetSite ? null : e.TargetSite.GetCustomAttributes(typeof(ErrorCodeAttribute), true);
                    if(null != attrs && 0 < attrs.Length)
                    {
                        err = ((ErrorCodeAttribute)attrs[0]).Code;
                    }
                    OZCPException oe = new OZCPException(err, e.Message, e);

                    request.SetServiceFail(oe);
                    throw oe;
                }
                finally
                {
                    // session is null after a successful close, so this only closes sessions left
                    // open by a failure.
                    destroySession(request, session);
                    ServerInit.MonitorManager.EndHandler(request);
                    log.Info("Finished to handle message. ");

                    try
                    {
                        if(response != null)
                            response.Release();
                    }
                    catch(Exception e)
                    {
                        log.Error("Failed to release resources. ", e);
                    }
                }
            }
            catch(OZCPException oe)
            {
                try
                {
                    OZCPException.Write(oe, out1);
                    log.Info("OZExceptionMessage sending complete");
                }
                catch(Exception e)
                {
                    log.Error("Exception Occured in Message Fetching[2]. ", e);
                    request.SetServiceFail(oe);
                }
            }
            catch(Exception e)
            {
                log.Error("Error occurred during fetching message. ", e);
                OZCPException oe = e is OZCPException ? (OZCPException)e : new OZCPException(OZErrorCode.COMMON_RUNTIME_ERROR, e.Message, e);
                request.SetServiceFail(oe);
            }
        }

        /// <summary>
        /// Does nothing unless the special license is enabled. When it is enabled, it passes the
        /// active handler count, the request, the client address and the HTTP request to
        /// ConfirmService, and any exception from that call reaches the caller's failure handling.
        /// </summary>
        private void checkSpecialLicense(OZCPRequest request, HttpContext context, string clientIP)
        {
            if (!ServerConstant.IsSpecialLicenseEnabled) return;
			
            Hashtable items = new Hashtable();

            items["SERVICE_HANDLER_COUNT"] = ServerInit.MonitorManager.ActiveHandlerCount;
            items["SERVICE_HANDLER"] = request;
            items["SERVICE_CLIENT_IP"] = clientIP;
            items["SERVICE_REQUEST"] = context == null ? null: context.Request;

            ServerConstant.ConfirmService(items);
        }

        /// <summary>
        /// Outside bare-server mode, access is checked against the repository's allowed addresses
        /// and repositoryChekip before login. repositoryChekip runs again after login. After login,
        /// the session state is set and permissions and the HTTP session are checked. If any of
        /// these fail, the session is destroyed and the original exception is rethrown.
        /// </summary>
        private object createSession(OZCPRequest request, HttpContext context, bool isServerBind)
        {
            if(!OZSystem.IsBareServer)
            {
                {
                    ServerInit.Repository2.Repository.CheckRepositoryAllowip(request.Environment.UserName, request.ClientIP, request.Environment.CurrentClientType);
                    repositoryChekip(request.Environment, request.ClientIP);
                }
            }
            object session = ServerInit.Repository2.Repository.Login(request.Environment.UserName, request.Environment.Password, new OZLoginInfo(request.Environment), context, request.ClientIP);

            try
            {
                if(!OZSystem.IsBareServer)
                {
                    repositoryChekip(request.Environment, request.ClientIP);
                }
                // The state stored in the session depends on whether the process runs as a bare
                // server.
                ServerInit.Repository2.Repository.UpdateSessionState(session, OZSystem.IsBareServer?SessionState.BareServer : SessionState.FromServer);
                ServerInit.SecurityManager.ConfirmClientPermission(request, request.Environment, session);

                ServerInit.SecurityManager.CheckSession(context, request.Environment, request.MessageCode, isServerBind);
            }
            catch(Exception e)
            {
                OZCPException exp = e is OZCPException ? (OZCPException)e : new OZCPException(OZErrorCode.COMMON_RUNTIME_ERROR, e.Message, e);
                request.SetServiceFail(exp);
                // The session is destroyed here because the caller never receives it. The caller's
                // own cleanup could not close it.
                destroySession(request, session);
                throw;
            }
            return session;
        }

        /// <summary>
        /// The client types listed in the switch are always let through. Any other type is allowed
        /// when the configured range list is empty or the address falls in one of its ranges.
        /// Otherwise a repository-login error is thrown.
        /// </summary>
        public void repositoryChekip(OZEnvironment env, string addr)
        {
            bool isAccecsIp = false;

            switch (env.CurrentClientType)
            {
                case ClientType.ReportViewer:
                case ClientType.ApplicationViewer:
                case ClientType.Scheduler:
                case ClientType.PushServer:
                case ClientType.Etc:
                case ClientType.EnterpriseManager:
                    isAccecsIp = true;
                    break;
                default:
                    // Each entry is a pair of start and end addresses as produced by IpToLong; an
                    // end of zero means a single address.
                    long[][] ipLongArray = ServerInit.SecurityManager.RepositoryAccessAllowIp;
                    if(ipLongArray.Length == 0)
                    {
                        isAccecsIp = true;
                        break;
                    }
                    for (int i = 0; i < ipLongArray.Length; i++)
                    {
                        if (IsIPinScope(ipLongArray[i][0], ipLongArray[i][1], addr))
                        {
                            isAccecsIp = true;
                            break;
                        }
                    }
                    break;
            }
            if (!isAccecsIp)
            {
                string message = "The connected IP address is not allowed to access the repository.";
                throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, message);
            }
        }

        public bool IsIPinScope(long start_ip_long, long end_ip_long, string ip)
        {
            long ip_long;
            ip_long = IpToLong(ip);
            if (end_ip_long == 0)
            {
                if (start_ip_long == ip_long)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (start_ip_long <= ip_long && end_ip_long >= ip_long)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public long IpToLong(string addr)
        {
            long longAddr = 0;
            try
            {
                string[] octet = addr.Split(new char[] { '.' });

                for (int i=0;i<octet.Length;i++)
                {
                    int b = 3 - i;

                    longAddr += (long)((int.Parse(octet[i]) % 256) * Math.Pow(256, b));
                }
            }
            catch(Exception)
            {
            }
            return longAddr;
        }

        /// <summary>
        /// A null session is ignored, which is why callers can call this again after setting their
        /// variable to null. Only a repository implementing OZDefaultRepository gets
        /// DestroySession. Its second argument is false only when the request's ServiceStatus
        /// equals 9001. Errors are logged and not rethrown.
        /// </summary>
        private void destroySession(OZCPRequest request, object session)
        {
            if(session == null) return;
			
            try
            {
                if(ServerInit.Repository2.Repository is OZDefaultRepository)
                {
                    bool hasError = request.ServiceStatus == 9001;
                    ((OZDefaultRepository)ServerInit.Repository2.Repository).DestroySession(ref session, !hasError);	
                }
            }
            catch(Exception e)
            {
                log.Error("Error occurred during destroying session. ", e);
            }
        }

        /// <summary>
        /// Hands the whole exchange to the module registered for this version. A socket is
        /// preferred when present, and the HTTP context is used otherwise. In finally, the monitor
        /// records the module's result and the parameters it filled in. The status stays false if
        /// the module throws, and the exception still reaches FetchMessage.
        /// </summary>
        private void handleExternalMessage(int version, string clientIP, Socket socket, HttpContext context)
        {
            log.Info(string.Empty+version, "Start to handle message. ");
			
            IExternal external = ServerInit.ExternalModuleManager.GetExternalModule(version);
			
            OZParameterCollection parameters = new OZParameterCollection();

            LogParam monParam = new LogParam();

            monParam.ClientIP = clientIP;
            monParam.ServiceCode = version;
            monParam.HttpContext = context;
            ServerInit.MonitorManager.StartHandler(monParam);

            bool status = false;

            try
            {
                if(socket != null)
                {
                    status = external.HandleMessage(version, socket, parameters);
                }
                else
                {
                    status = external.HandleMessage(version, context, parameters);
                }
            }
            finally
            {
                monParam.SetServiceStatus(status);

                // The parameter collection is flattened with ';' and ',' as the separators given
                // to OZString.ToString.
                monParam.ServiceParameters = OZString.ToString(parameters, ';', ',');
                ServerInit.MonitorManager.EndHandler(monParam);
                log.Info(string.Empty+version, "Finish to handle message. ");
            }
        }
    }
	}
