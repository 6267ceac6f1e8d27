/*
 * Relays SVG viewer operations from HTTP requests to a scheduler server and writes the scheduler's
 * reply back to the client. A caller builds the service with an operation name, sets Jstr and
 * TokenID as the operation needs, then calls FetchMessage, which runs one handler chosen by that
 * name. Calls that start work pick a scheduler through XEpq, with failover when the manager is
 * Active, and send the session's hash code along; follow-up calls recover the scheduler from the
 * second part of the token. Status replies are JSON, gzip-compressed when the client accepts it,
 * while page, image and file replies are streamed from the channel's input stream. IOException and
 * zggZ failures become JSON error bodies, and the file download handlers turn any exception into a
 * 404 message.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using oz.dm.meta;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.svgviewer;
using oz.scheduler.cp.message;
using oz.server;
using oz.util;
using z9eZ = ILogPacket;
using zcgZ = oz.platform.hm.Html5SchedulerInfo;
using zigZ = oz.platform.hm.Html5ManagerEnvironment;
using zskZ = IOUtil;

namespace oz.framework.svgviewer
{
    /// <summary>
    /// Implements ILogPacket through the z9eZ alias; the properties near the end of the class hold
    /// the values exposed through it. Each instance carries per-request state: token and jsonString
    /// are read by the handlers, and the token is rewritten in place when decrypted, so a second
    /// dispatch on the same instance would start from the already decrypted token.
    /// </summary>
    internal class SVGViewrService : z9eZ
    {
        /// <summary>
        /// Name of the request parameter, processorid, set by the static constructor; FetchMessage
        /// stores its value in processorId and every handler forwards it to the scheduler as
        /// Processorid.
        /// </summary>
        private static string PROCESSOR_ID;
        /// <summary>
        /// Logger named SVGViewrService, created in the static constructor; handlers log tokens,
        /// return values and errors through it at Debug or Error level.
        /// </summary>
        internal static readonly OZLog Log;
        private static string TokenSeparator;
        /// <summary>
        /// Request parameter name token; handlers that do not use TokenID read the token from the
        /// request under this name.
        /// </summary>
        internal static string TokenKey;
        /// <summary>
        /// Request parameter name exporttoken, read only by GetExport, whose value is sent as the
        /// request ExportToken.
        /// </summary>
        internal static string ExportTokenKey;
        /// <summary>
        /// Request parameter name printtoken, read only by GetPrint; its value is also sent in the
        /// ExportToken field of the request.
        /// </summary>
        internal static string PrintTokenKey;
        /// <summary>
        /// Request parameter name zip.encoding; GetExport and GetSchedulerExport pass its value, or
        /// an empty string when it is missing, as the request CharSet.
        /// </summary>
        private static string ZipEncodingKey;

        /// <summary>
        /// Operation name given to the constructor; FetchMessage matches it against the handler
        /// names to pick the handler to run.
        /// </summary>
        private string operationName;
        private long startTime;
        private int serviceCode;
        private int serviceStatus;
        private string clientIP;
        private HttpRequest httpRequest;
        private HttpContext httpContext;
        private OZCPException serviceError;
        /// <summary>
        /// The next five fields are JSON fragments joined around an error code and message. With
        /// code 7 and message x, errorPrefix + 7 + errorMessagePart + x + errorSuffix gives
        /// {"errcode":7,"errmsg":"x"}, and tokenErrorPrefix used the same way gives
        /// {"token":"","errcode":7,"errmsg":"x"}.
        /// </summary>
        private string tokenErrorPrefix;
        private string errorMessagePart;
        private string infoNullSuffix;
        private string errorPrefix;
        private string errorSuffix;
        /// <summary>
        /// JSON payload set through Jstr; it starts empty, and every handler that forwards it
        /// throws NOJSONVALUE first when it is still empty.
        /// </summary>
        private string jsonString;
        /// <summary>
        /// Token set through TokenID; handlers that read it replace it with the decrypted text when
        /// token encryption is on and the session is not new.
        /// </summary>
        private string token;
        /// <summary>
        /// Value of the processorid request parameter, read by FetchMessage; it is String.Empty
        /// until then and becomes null when the parameter is absent from the request.
        /// </summary>
        private string processorId;
        /// <summary>
        /// Internal so other code in the assembly can append to it; ServiceParameters exposes its
        /// current text. Starts with room for 256 characters.
        /// </summary>
        internal StringBuilder serviceParameters;
        /// <summary>
        /// Both recent-log fields start at -1 and are read and written only through RecentLogTime
        /// and RecentLogOffset.
        /// </summary>
        private long recentLogTime;
        private int recentLogOffset;
        /// <summary>
        /// Comma-joined name[count] list built by setDBConns and returned by DBConns; it stays
        /// empty until setDBConns runs with a module that has a DBConns table.
        /// </summary>
        private string dbConns;

        /// <summary>
        /// Write-only; the value becomes the JSON payload that handlers such as NewFrame,
        /// CheckStatus and GetPage send to the scheduler.
        /// </summary>
        public string Jstr
        {
            set {
                this.jsonString = value;
            }
        }

        /// <summary>
        /// Write-only; handlers that use it validate it, log it and may decrypt it in place before
        /// splitting it.
        /// </summary>
        public string TokenID
        {
            set {
                this.token = value;
            }
        }

        /// <summary>
        /// Sets the JSON error fragments and empty defaults; the operation name decides which
        /// handler FetchMessage will run later.
        /// </summary>
        internal SVGViewrService(String operationName)
        {
            this.startTime = 0L;
            this.tokenErrorPrefix = "{\"token\":\"\",\"errcode\":";
            this.errorMessagePart = ",\"errmsg\":\"";
            this.infoNullSuffix = "\",\"info\":null}";
            this.errorPrefix = "{\"errcode\":";
            this.errorSuffix = "\"}";
            this.jsonString = "";
            this.token = "";
            this.processorId = String.Empty;
            this.serviceParameters = new StringBuilder(256);
            this.recentLogTime = -1L;
            this.recentLogOffset = -1;
            this.dbConns = String.Empty;
            this.operationName = operationName;
        }

        /// <summary>
        /// Dispatches on operationName with Regex.IsMatch and plain words as patterns, so a name
        /// matches when it merely contains a handler's name, and only the first matching branch in
        /// the order listed runs. A name matching none of them runs no handler and writes no
        /// response. The processorid value is captured first because every handler forwards it.
        /// </summary>
        internal void FetchMessage(HttpContext context)
        {
            this.processorId = context.Request[SVGViewrService.PROCESSOR_ID];
            String a = String.Empty;
            // Builds a log prefix from the processor id: p1 gives "[p1] ", while a null or empty
            // id gives no prefix.
            if (!OZString.IsNullOrEmpty(this.processorId)) {
                a = "[" + this.processorId + "] ";
            }
            _ = context.Request[SVGViewrService.TokenKey];
            if (Regex.IsMatch(this.operationName, "newFrame")) {
                SVGViewrService.Log.Debug(a + "Function Type [newFrame]");
                this.NewFrame(context);
            }
            else if (Regex.IsMatch(this.operationName, "checkStatus")) {
                SVGViewrService.Log.Debug(a + "Function Type [checkStatus]");
                this.CheckStatus(context);
            }
            else if (Regex.IsMatch(this.operationName, "getPage")) {
                SVGViewrService.Log.Debug(a + "Function Type [getPage]");
                this.GetPage(context);
            }
            else if (Regex.IsMatch(this.operationName, "requestExport")) {
                SVGViewrService.Log.Debug(a + "Function Type [requestExport]");
                this.RequestExport(context);
            }
            else if (Regex.IsMatch(this.operationName, "checkExport")) {
                SVGViewrService.Log.Debug(a + "Function Type [checkExport]");
                this.CheckExport(context);
            }
            else if (Regex.IsMatch(this.operationName, "getExport")) {
                SVGViewrService.Log.Debug(a + "Function Type [getExport]");
                this.GetExport(context);
            }
            else if (Regex.IsMatch(this.operationName, "requestPrint")) {
                SVGViewrService.Log.Debug(a + "Function Type [requestPrint]");
                this.RequestPrint(context);
            }
            else if (Regex.IsMatch(this.operationName, "checkPrint")) {
                SVGViewrService.Log.Debug(a + "Function Type [checkPrint]");
                this.CheckPrint(context);
            }
            else if (Regex.IsMatch(this.operationName, "getPrint")) {
                SVGViewrService.Log.Debug(a + "Function Type [getPrint]");
                this.GetPrint(context);
            }
            else if (Regex.IsMatch(this.operationName, "requestSchedulerPrint")) {
                SVGViewrService.Log.Debug("Function Type [requestSchedulerPrint]");
                this.RequestSchedulerPrint(context);
            }
            else if (Regex.IsMatch(this.operationName, "checkSchedulerPrint")) {
                SVGViewrService.Log.Debug(a + "Function Type [checkSchedulerPrint]");
                this.CheckSchedulerPrint(context);
            }
            else if (Regex.IsMatch(this.operationName, "getSchedulerPrint")) {
                SVGViewrService.Log.Debug("Function Type [getSchedulerPrint]");
                this.GetSchedulerPrint(context);
            }
            else if (Regex.IsMatch(this.operationName, "requestSchedulerExport")) {
                SVGViewrService.Log.Debug(a + "Function Type [requestSchedulerExport]");
                this.RequestSchedulerExport(context);
            }
            else if (Regex.IsMatch(this.operationName, "checkSchedulerExport")) {
                SVGViewrService.Log.Debug("Function Type [checkSchedulerExport]");
                this.CheckSchedulerExport(context);
            }
            else if (Regex.IsMatch(this.operationName, "getSchedulerExport")) {
                SVGViewrService.Log.Debug(a + "Function Type [getSchedulerExport]");
                this.GetSchedulerExport(context);
            }
            else if (Regex.IsMatch(this.operationName, "getMHTPage")) {
                SVGViewrService.Log.Debug(a + "Function Type [getMHTPage]");
                this.GetMHTPage(context);
            }
            else if (Regex.IsMatch(this.operationName, "getPDFPage")) {
                SVGViewrService.Log.Debug(a + "Function Type [getPDFPage]");
                this.GetPDFPage(context);
            }
            else if (Regex.IsMatch(this.operationName, "getIMAGE")) {
                SVGViewrService.Log.Debug(a + "Function Type [getIMAGE]");
                this.GetImage(context);
            }
            else if (Regex.IsMatch(this.operationName, "requestSchedulerReflect")) {
                SVGViewrService.Log.Debug("Function Type [requestSchedulerReflect]");
                this.RequestSchedulerReflect(context);
            }
            else if (Regex.IsMatch(this.operationName, "checkSchedulerReflect")) {
                SVGViewrService.Log.Debug(a + "Function Type [checkSchedulerReflect]");
                this.CheckSchedulerReflect(context);
            }
            else if (Regex.IsMatch(this.operationName, "getSchedulerReflect")) {
                SVGViewrService.Log.Debug("Function Type [getSchedulerReflect]");
                this.GetSchedulerReflect(context);
            }
        }

        /// <summary>
        /// Starts a viewer frame: validates the JSON payload and session, picks a scheduler with
        /// XEpq, sends SVGVIEWER_NEWFRAME with that scheduler's Alias and ServerURL, and writes the
        /// scheduler's JSON back, gzip-compressed when the client accepts it. Unlike the follow-up
        /// handlers it takes no token and sends the session hash code instead.
        /// </summary>
        private void NewFrame(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                // A missing payload throws zggZ, which the second catch turns into a
                // token/errcode/errmsg/info error body.
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                // CheckSessionKey runs before the encryption branch, so when bind session keys are
                // configured a new session throws here and never reaches the Abandon call below.
                this.CheckSessionKey(context);
                // Stays 0 when token encryption is off or the session is new; otherwise it is the
                // hash code of the session ID, the same value the token handlers turn into bytes
                // for zBeZ.Decrypt.
                int hashCode = 0;
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        hashCode = session.SessionID.GetHashCode();
                    }
                    else {
                        // A new session is abandoned and hashCode stays 0, so the scheduler
                        // receives 0.
                        session.Abandon();
                    }
                }
                // The first scheduler comes from SchedulerManager.XEpq; GetChannel turns any
                // failure to build its channel into a zggZ with the scheduler network error code.
                zcgZ schedulerInfo = v.SchedulerManager.XEpq();
                zbgZ channel = this.GetChannel(schedulerInfo);
                // The first candidate comes from SchedulerManager.XEpq(). Each IOException from
                // XQq moves to the next candidate from v.GetSchedulerManager().XEpq(). The loop ends only on
                // success, or when the candidate returned is the very object it started with (a
                // reference comparison); it then rethrows the last IOException.
                if (v.Active) {
                    zcgZ firstSchedulerInfo = schedulerInfo;
                    while (true) {
                        try {
                            channel.XQq();
                        }
                        catch (IOException ex) {
                            schedulerInfo = v.GetSchedulerManager().XEpq();
                            if (schedulerInfo == firstSchedulerInfo) {
                                throw ex;
                            }
                            channel = this.GetChannel(schedulerInfo);
                            continue;
                        }
                        break;
                    }
                }
                else {
                    // Without Active there is a single attempt; its IOException reaches the outer
                    // catch and is reported with the SVGVIEWER_GZIP_IOERROR code.
                    channel.XQq();
                }
                SVGViewrService.Log.Debug("ServerURL=" + schedulerInfo.ServerURL);
                // Alias and ServerURL come from the schedulerInfo left after the failover loop,
                // which is the candidate whose XQq call succeeded, not necessarily the first one.
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_NEWFRAME);
                ozt.Alias = schedulerInfo.Alias;
                ozt.JsonString = this.jsonString;
                ozt.ServerURL = schedulerInfo.ServerURL;
                ozt.HashCode = hashCode;
                ozt.Processorid = this.processorId;
                // OriginServerURL comes from OZIIS.RequestURI, not from this class's own
                // RequestURI.
                ozt.OriginServerURL = OZIIS.RequestURI(context);
                // Process sends the request and returns the whole reply; the cast throws
                // InvalidCastException if the reply is of another type, and that exception is not
                // caught here.
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                // GZipCompression runs before the body is written because it may append the
                // Content-Encoding: gzip header; the returned bytes are compressed only when that
                // header was added.
                byte[] array = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array);
                context.Response.Flush();
            }
            catch (IOException ex2) {
                // Error bodies are written as plain UTF-8 with no ContentType and no gzip, in the
                // token/errcode/errmsg/info shape; JavaScriptStringEncode keeps quotes in the
                // message from breaking the JSON string.
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex3) {
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(ex3.ErrorCode) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex3.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                // Logs whichever text was produced: the scheduler JSON on success, the error JSON
                // on failure, or an empty string when another exception type leaves the method.
                SVGViewrService.Log.Debug("newFrmae return value=" + text);
            }
        }

        /// <summary>
        /// Polls the scheduler for a frame's progress. The token's second part selects the
        /// scheduler directly through GetSchedulerInfo, so there is no failover; the first part and
        /// the JSON payload are sent with SVGVIEWER_CHECKSTATUS and the reply JSON is returned as
        /// in NewFrame.
        /// </summary>
        private void CheckStatus(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                // The token is checked before the payload, so a request missing both reports
                // NOTOKENVALUE.
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        // With encryption on and an existing session, the key is the session ID's
                        // hash code turned into bytes by zBeZ.intToByteArray, and the decrypted
                        // text replaces this.token. For a new session the token is left as
                        // received.
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // The token must hold two parts around @SEP@: for t1@SEP@s1, s1 selects the
                // scheduler and t1 becomes ozt.Token. A token without the separator leaves no
                // index 1 to read.
                String[] array = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                // Every handler that sends with Process calls XQq on the channel first; in the
                // failover handlers an IOException from this call is what moves to the next
                // scheduler.
                channel.XQq();
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_CHECKSTATUS);
                ozt.Token = array[0];
                ozt.JsonString = this.jsonString;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                // The error body has the same keys as a status reply, with complete and
                // total_complete false and the document fields null, plus errcode and errmsg.
                text = "{\"docinfo\":null,\"complete\":false,\"doc_init\":null,\"doc_end\":null,\"paperinfo\":null,\"errcode\":" + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\",\"total_complete\":false,\"frame_end\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = "{\"docinfo\":null,\"complete\":false,\"doc_init\":null,\"doc_end\":null,\"paperinfo\":null,\"errcode\":" + Convert.ToInt32(ex2.ErrorCode) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"total_complete\":false,\"frame_end\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("checkStatus return value=" + text);
            }
        }

        /// <summary>
        /// Marks the response as not cacheable through both explicit headers and the ASP.NET cache
        /// policy. Any exception is swallowed, for example the HttpException raised when headers
        /// have already been sent, so a late call does not abort the handler.
        /// </summary>
        private void NoCache(HttpResponse Response)
        {
            try {
                Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate");
                Response.AppendHeader("Pragma", "no-cache");
                Response.AppendHeader("Expires", "0");
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Cache.SetNoServerCaching();
            }
            catch (Exception) {}
        }

        private void NoCacheIE8(HttpResponse Response)
        {
            try {
                Response.AppendHeader("Cache-Control", "no-store, no-cache, must-revalidate");
                Response.AppendHeader("Pragma", "");
                Response.AppendHeader("Expires", "0");
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Cache.SetNoServerCaching();
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Streams one SVG page. After the same token and session steps as CheckStatus it sends
        /// SVGVIEWER_GETPAGE with ProcessNotClose, which leaves the reply stream open for reading
        /// here, and the inner finally closes that stream and calls XQhq on the channel. A false
        /// result becomes a zggZ that the outer catch writes as an errcode/errmsg body.
        /// </summary>
        private void GetPage(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            bool b = false;
            byte[] array = null;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array2 = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array2[1]);
                // No XQq call precedes ProcessNotClose here, unlike the handlers that use Process.
                zbgZ channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_GETPAGE);
                ozt.Token = array2[0];
                ozt.JsonString = this.jsonString;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                // NoCache runs before the result is checked, so both the page and the error body
                // carry the no-cache headers.
                this.NoCache(context.Response);
                OZDataStream inputStream = ozu.InputStream;
                String result = ozu.Result;
                String errMsg = ozu.ErrMsg;
                try {
                    // Result is compared case-insensitively with true; any other value means
                    // failure and ErrMsg carries the reason.
                    if (!result.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        // An ErrMsg equal to the page-expired code in decimal only changes the log
                        // line; both branches throw the same network error code with ErrMsg as the
                        // message.
                        if (OZString.EqualsIgnoreCase(errMsg, Convert.ToString(Convert.ToInt32(OZErrorCode.SVGVIEWER_PAGE_EXPIRED)))) {
                            SVGViewrService.Log.Error("getPage Error :Report has expired.");
                            throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                        }
                        SVGViewrService.Log.Error("getPage Error :" + errMsg);
                        throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                    }
                    else {
                        // The leading int of the stream is read and dropped so the copy below
                        // starts at the page bytes.
                        inputStream.ReadInt();
                        context.Response.ContentType = "image/svg+xml; charset=utf-8";
                        String s = context.Request.Headers["Accept-Encoding"];
                        var a3 = false;
                        // When Accept-Encoding contains gzip the header is added and the stream is
                        // copied unchanged, which is only correct if the stream already holds gzip
                        // data; otherwise TransferUnGZip writes it to the response.
                        if (s != null && s.IndexOf("gzip") > -1) {
                            context.Response.AppendHeader("Content-Encoding", "gzip");
                            a3 = true;
                        }
                        if (a3) {
                            HttpContext httpContext = context;
                            zskZ.Transfer((Stream)inputStream, httpContext.Response.OutputStream);
                        }
                        else {
                            HttpContext httpContext2 = context;
                            zskZ.TransferUnGZip(inputStream, httpContext2.Response.OutputStream);
                        }
                    }
                }
                catch (Exception ex) {
                    // Every failure is logged with its exception here and rethrown to the outer
                    // catches; the finally below still closes the stream and the channel first.
                    SVGViewrService.Log.Error(ex.Message, ex);
                    throw ex;
                }
                finally {
                    // A failure to close the stream is ignored so that XQhq on the channel still
                    // runs.
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (IOException ex3) {
                text = this.errorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex3.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex4) {
                text = this.errorPrefix + Convert.ToInt32(ex4.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex4.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                if (b) {
                    SVGViewrService.Log.Debug("svg size = " + array.Length);
                }
                else {
                    SVGViewrService.Log.Debug("getPage return value=" + text);
                }
            }
        }

        /// <summary>
        /// Asks the scheduler to start an export for the frame named by the token, sending
        /// SVGVIEWER_REQUEST_EXPORT with the JSON payload, and returns the scheduler JSON. Its
        /// error body uses the token/errcode/errmsg shape built from tokenErrorPrefix, with no info
        /// key.
        /// </summary>
        private void RequestExport(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // Same token split as CheckStatus: part 1 picks the scheduler, part 0 goes into
                // the request.
                String[] array = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                channel.XQq();
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_REQUEST_EXPORT);
                ozt.Token = array[0];
                ozt.JsonString = this.jsonString;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                text = this.tokenErrorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = this.tokenErrorPrefix + Convert.ToInt32(ex2.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex2.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("requestExport return value=" + text);
            }
        }

        /// <summary>
        /// Polls an export with SVGVIEWER_CHECK_EXPORT, following CheckStatus step for step. Its
        /// error body ends with "complete":false, for example
        /// {"errcode":7,"errmsg":"x","complete":false}.
        /// </summary>
        private void CheckExport(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                channel.XQq();
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_CHECK_EXPORT);
                ozt.Token = array[0];
                ozt.JsonString = this.jsonString;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                text = this.errorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = this.errorPrefix + Convert.ToInt32(ex2.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("checkExport return value=" + text);
            }
        }

        /// <summary>
        /// Downloads an exported file. Unlike the JSON handlers it reads token and exporttoken from
        /// the request itself, not from TokenID, and any exception becomes an HTTP 404 message
        /// through IOUtil.SendMessage. On success the file is streamed with a content type from its
        /// extension and a Content-Disposition chosen by browser.
        /// </summary>
        private void GetExport(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            zbgZ channel = null;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                String key2 = context.Request[SVGViewrService.ExportTokenKey];
                String s = context.Request[SVGViewrService.ZipEncodingKey];
                if (OZString.IsNullOrEmpty(s)) {
                    s = "";
                }
                // Both tokens are logged before they are checked, so a missing one shows up as an
                // empty value in the log.
                SVGViewrService.Log.Debug("token:" + key);
                SVGViewrService.Log.Debug("exportToken:" + key2);
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                if (OZString.IsNullOrEmpty(key2)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Export token Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        // The decrypted value replaces only the local key; this.token is not
                        // touched, and the export token is sent as received.
                        key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                // channel is declared outside the try so the inner finally can release it after
                // ProcessNotClose.
                channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_GET_EXPORT);
                ozt.Token = array[0];
                ozt.ExportToken = key2;
                ozt.CharSet = s;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                OZDataStream inputStream = ozu.InputStream;
                try {
                    // The stream starts with an int length. On failure it is the byte count of the
                    // UTF-8 error message that follows; on success it is only logged next to the
                    // number of bytes copied.
                    int @int = inputStream.ReadInt();
                    String a = ozu.Result;
                    String exportFileName = ozu.ExportFileName;
                    if (!a.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        byte[] array2 = new byte[@int];
                        int num = 0;
                        // Read may return fewer bytes than asked, so the loop keeps reading at the
                        // running offset until @int bytes are in the buffer.
                        while (num < @int) {
                            num += inputStream.Read(array2, num, @int - num);
                        }
                        SVGViewrService.Log.Error("getExport Error :" + Encoding.UTF8.GetString(array2));
                        // The scheduler's message is sent with status 404 and the method returns;
                        // the finally still closes the stream and calls XQhq.
                        zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, Encoding.UTF8.GetString(array2));
                        return;
                    }
                    else {
                        SVGViewrService.Log.Debug("fileName =" + exportFileName);
                        String s2 = context.Request.Headers["user-agent"];
                        String a2 = "attachment";
                        // Lowercases the extension: for Report.PDF, LastIndexOf gives 6, num2 is
                        // 7, text2 is PDF and the name becomes Report.pdf.
                        int num2 = exportFileName.LastIndexOf(".") + 1;
                        String text2 = exportFileName.Substring(num2);
                        exportFileName = exportFileName.Substring(0, num2 - 1) + "." + text2.ToLower();
                        text2.ToLower();
                        // GetConentType compares case-insensitively, so the uppercase text2 still
                        // maps: PDF gives application/pdf, and an unlisted extension gives an
                        // empty content type.
                        String conentType = this.GetConentType(text2);
                        String client = this.GetClient(s2);
                        context.Response.ContentType = conentType;
                        // The raw user-agent header, not the GetClient result, decides between the
                        // IE8 and the normal no-cache headers.
                        if (s2.IndexOf("MSIE 8") > -1) {
                            this.NoCacheIE8(context.Response);
                        }
                        else {
                            this.NoCache(context.Response);
                        }
                        // The name is URL-encoded as UTF-8 before it goes into
                        // Content-Disposition; a space becomes +, so Q1 report.pdf becomes
                        // Q1+report.pdf.
                        exportFileName = HttpUtility.UrlEncode(exportFileName, Encoding.UTF8);
                        if (client.IndexOf("MSIE\t5.5") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", "filename=" + exportFileName + ";");
                        }
                        else if (client.IndexOf("MSIE") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        else if (s2.IndexOf("Firefox/") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename*=UTF-8''" + exportFileName + ";");
                        }
                        else if (s2.IndexOf("Safari/") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename*=UTF-8''" + exportFileName + ";");
                        }
                        else {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        // Transfer returns the number of bytes written, logged against the length
                        // read from the head of the stream.
                        int num3 = zskZ.Transfer((Stream)inputStream, context.Response.OutputStream);
                        OZLog logger = SVGViewrService.Log;
                        String[] array3 = { "write Item size = ", Convert.ToString(num3), ", source size = ", Convert.ToString(@int) };
                        logger.Debug(String.Concat(array3));
                    }
                }
                catch (Exception ex8) {
                    // Rethrows to the outer catch, which answers with 404; the inner finally runs
                    // before that catch does.
                    throw ex8;
                }
                finally {
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (Exception ex4) {
                SVGViewrService.Log.Error("getExport Error :" + ex4.Message);
                zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, ex4.Message);
            }
        }

        /// <summary>
        /// Starts a print job with SVGVIEWER_REQUEST_PRINT and returns the scheduler JSON. NoCache
        /// is applied before Process here, whereas most other JSON handlers apply it after the
        /// reply arrives.
        /// </summary>
        private void RequestPrint(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // Same token split as CheckStatus: part 1 picks the scheduler, part 0 goes into
                // the request.
                String[] array = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                channel.XQq();
                this.NoCache(context.Response);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_REQUEST_PRINT);
                ozt.Token = array[0];
                ozt.JsonString = this.jsonString;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                text = this.tokenErrorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = this.tokenErrorPrefix + Convert.ToInt32(ex2.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex2.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("requestPrint return value=" + text);
            }
        }

        /// <summary>
        /// Polls a print job with SVGVIEWER_CHECK_PRINT; like CheckExport its error body ends with
        /// "complete":false.
        /// </summary>
        private void CheckPrint(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                channel.XQq();
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_CHECK_PRINT);
                ozt.Token = array[0];
                ozt.JsonString = this.jsonString;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                text = this.errorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = this.errorPrefix + Convert.ToInt32(ex2.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("checkPrint return value=" + text);
            }
        }

        /// <summary>
        /// Downloads a printed document. It follows GetExport, but the token from printtoken goes
        /// into the ExportToken field, no CharSet is sent, the content type is always
        /// application/pdf and the disposition is inline.
        /// </summary>
        private void GetPrint(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            zbgZ channel = null;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                String key2 = context.Request[SVGViewrService.PrintTokenKey];
                SVGViewrService.Log.Debug("token:" + key);
                SVGViewrService.Log.Debug("printToken:" + key2);
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                if (OZString.IsNullOrEmpty(key2)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Print token Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_GET_PRINT);
                ozt.Token = array[0];
                ozt.ExportToken = key2;
                ozt.Processorid = this.processorId;
                // The reply stream stays open after ProcessNotClose and is closed by the inner
                // finally together with XQhq.
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                OZDataStream inputStream = ozu.InputStream;
                try {
                    // The leading int is the length of the error text on failure, and is only
                    // logged on success.
                    int @int = inputStream.ReadInt();
                    String a = ozu.Result;
                    String exportFileName = ozu.ExportFileName;
                    if (!a.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        byte[] array2 = new byte[@int];
                        int num = 0;
                        while (num < @int) {
                            num += inputStream.Read(array2, num, @int - num);
                        }
                        SVGViewrService.Log.Error("getPrint Error :" + Encoding.UTF8.GetString(array2));
                        zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, Encoding.UTF8.GetString(array2));
                        return;
                    }
                    else {
                        SVGViewrService.Log.Debug("fileName =" + exportFileName);
                        String s = context.Request.Headers["user-agent"];
                        String a2 = "inline";
                        String a3 = "application/pdf";
                        int num2 = exportFileName.LastIndexOf(".") + 1;
                        String text2 = exportFileName.Substring(num2);
                        exportFileName = exportFileName.Substring(0, num2 - 1) + "." + text2.ToLower();
                        text2.ToLower();
                        // From here s holds the GetClient result, so the user agent is read again
                        // for the IE8 check.
                        s = this.GetClient(s);
                        context.Response.ContentType = a3;
                        String s2 = context.Request.Headers["user-agent"];
                        if (s2.IndexOf("MSIE 8") > -1) {
                            this.NoCacheIE8(context.Response);
                        }
                        else {
                            this.NoCache(context.Response);
                        }
                        exportFileName = HttpUtility.UrlEncode(exportFileName, Encoding.UTF8);
                        if (s.IndexOf("MSIE\t5.5") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", "filename=" + exportFileName + ";");
                        }
                        else if (s.IndexOf("MSIE") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        else {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        int num3 = zskZ.Transfer((Stream)inputStream, context.Response.OutputStream);
                        OZLog logger = SVGViewrService.Log;
                        String[] array3 = { "write Item size = ", Convert.ToString(num3), ", source size = ", Convert.ToString(@int) };
                        logger.Debug(String.Concat(array3));
                    }
                }
                catch (Exception ex4) {
                    throw ex4;
                }
                finally {
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (Exception ex5) {
                SVGViewrService.Log.Error("getPrint Error :" + ex5.Message);
                zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, ex5.Message);
            }
        }

        /// <summary>
        /// Starts a scheduler print for a batch of documents named in the request rather than in a
        /// JSON payload. It validates doc.cnt and the numbered ozd/param pairs, then picks a
        /// scheduler with the same XEpq failover as NewFrame and sends REQUEST_SCHEDULER_PRINT with
        /// the pairs, the session hash code and the origin URL.
        /// </summary>
        private void RequestSchedulerPrint(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                // A count of 0, which is also the fallback given to ParseInt, and counts above
                // 1000 are rejected before the arrays are allocated.
                int num = OZString.ParseInt(context.Request["doc.cnt"], 0);
                if (num == 0) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "The \"doc.cnt\" parameter not found.");
                }
                if (num > 1000) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "The \"doc.cnt\" parameter exceeds the maximum allowed value.");
                }
                String[] array = new String[num];
                String[] array2 = new String[num];
                // Names are 1-based: doc.cnt=2 reads ozd1, param1, ozd2 and param2. Each param is
                // trimmed, so a param of only spaces becomes empty and is rejected like a missing
                // one.
                for (var i = 0; i < num; ++i) {
                    array[i] = context.Request[("ozd" + (i + 1))];
                    String param = context.Request[("param" + (i + 1))];
                    array2[i] = param != null ? param.Trim() : null;
                    if (OZString.IsNullOrEmpty(array[i]) || OZString.IsNullOrEmpty(array2[i])) {
                        throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "Document parameters not found.");
                    }
                }
                // The checks run in this order: all document parameters first, then the bound
                // session keys, then the session hash code.
                this.CheckSessionKey(context);
                int hashCode = 0;
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        hashCode = session.SessionID.GetHashCode();
                    }
                    else {
                        session.Abandon();
                    }
                }
                zcgZ schedulerInfo = v.SchedulerManager.XEpq();
                zbgZ channel = this.GetChannel(schedulerInfo);
                // On each IOException from XQq the next XEpq candidate is tried, until the
                // candidate returned is the first one again; the Alias and ServerURL sent below
                // belong to whichever candidate connected.
                if (v.Active) {
                    zcgZ firstSchedulerInfo = schedulerInfo;
                    while (true) {
                        try {
                            channel.XQq();
                        }
                        catch (IOException ex) {
                            schedulerInfo = v.GetSchedulerManager().XEpq();
                            if (schedulerInfo == firstSchedulerInfo) {
                                throw ex;
                            }
                            channel = this.GetChannel(schedulerInfo);
                            continue;
                        }
                        break;
                    }
                }
                else {
                    channel.XQq();
                }
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.REQUEST_SCHEDULER_PRINT);
                ozt.Alias = schedulerInfo.Alias;
                ozt.ServerURL = schedulerInfo.ServerURL;
                // DocCnt, Ozds and Params travel together; the two arrays both have DocCnt
                // entries, index i holding document i+1.
                ozt.DocCnt = num;
                ozt.Ozds = array;
                ozt.Params = array2;
                ozt.HashCode = hashCode;
                ozt.Processorid = this.processorId;
                ozt.OriginServerURL = OZIIS.RequestURI(context);
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                // Here NoCache runs before GZipCompression; both only add headers, so the body
                // written afterwards carries both sets.
                this.NoCache(context.Response);
                byte[] array3 = this.GZipCompression(context, text);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array3);
                context.Response.Flush();
            }
            catch (IOException ex2) {
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex3) {
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(ex3.ErrorCode) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex3.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("requestSchedulerPrint return value=" + text);
            }
        }

        /// <summary>
        /// Polls a scheduler print with CHECK_SCHEDULER_PRINT. It needs only the token from
        /// TokenID; no JSON payload is checked or sent.
        /// </summary>
        private void CheckSchedulerPrint(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                channel.XQq();
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.CHECK_SCHEDULER_PRINT);
                ozt.Token = array[0];
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                // The error body ends with "complete":false, like the other check handlers.
                text = this.errorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = this.errorPrefix + Convert.ToInt32(ex2.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("checkSchedulerPrint return value=" + text);
            }
        }

        /// <summary>
        /// Downloads the result of a scheduler print as inline PDF. Only the token is read from the
        /// request, no second token is sent, and the plain NoCache headers are used whatever the
        /// browser.
        /// </summary>
        private void GetSchedulerPrint(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            zbgZ channel = null;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                SVGViewrService.Log.Debug("token:" + key);
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // The token is split after decryption, so a new session, which skips decryption,
                // splits the token as received.
                String[] array = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.GET_SCHEDUlER_PRINT);
                ozt.Token = array[0];
                ozt.Processorid = this.processorId;
                // The reply stream is read below and closed in the inner finally, followed by XQhq
                // on the channel.
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                OZDataStream inputStream = ozu.InputStream;
                try {
                    int @int = inputStream.ReadInt();
                    String a = ozu.Result;
                    String exportFileName = ozu.ExportFileName;
                    // On failure the error text of the given length is read in full and sent with
                    // status 404, then the finally cleans up.
                    if (!a.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        byte[] array2 = new byte[@int];
                        int num = 0;
                        while (num < @int) {
                            num += inputStream.Read(array2, num, @int - num);
                        }
                        SVGViewrService.Log.Error("getSchedulerPrint Error :" + Encoding.UTF8.GetString(array2));
                        zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, Encoding.UTF8.GetString(array2));
                        return;
                    }
                    else {
                        SVGViewrService.Log.Debug("fileName =" + exportFileName);
                        String s = context.Request.Headers["user-agent"];
                        String a2 = "inline";
                        String a3 = "application/pdf";
                        // The extension is lowercased in the name as in GetExport; the content
                        // type stays application/pdf whatever the extension is.
                        int num2 = exportFileName.LastIndexOf(".") + 1;
                        String text2 = exportFileName.Substring(num2);
                        exportFileName = exportFileName.Substring(0, num2 - 1) + "." + text2.ToLower();
                        text2.ToLower();
                        s = this.GetClient(s);
                        this.NoCache(context.Response);
                        context.Response.ContentType = a3;
                        exportFileName = HttpUtility.UrlEncode(exportFileName, Encoding.UTF8);
                        if (s.IndexOf("MSIE\t5.5") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", "filename=" + exportFileName + ";");
                        }
                        else if (s.IndexOf("MSIE") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        else {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        int num3 = zskZ.Transfer((Stream)inputStream, context.Response.OutputStream);
                        OZLog logger = SVGViewrService.Log;
                        String[] array3 = { "write Item size = ", Convert.ToString(num3), ", source size = ", Convert.ToString(@int) };
                        logger.Debug(String.Concat(array3));
                    }
                }
                catch (Exception ex4) {
                    throw ex4;
                }
                finally {
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (Exception ex5) {
                SVGViewrService.Log.Error("getSchedulerPrint Error :" + ex5.Message);
                zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, ex5.Message);
            }
        }

        /// <summary>
        /// Same flow as RequestSchedulerPrint with REQUEST_SCHEDULER_EXPORT as the message code:
        /// the same doc.cnt limits of 0 and 1000, ozdN/paramN pairs, failover and error body.
        /// </summary>
        private void RequestSchedulerExport(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                int num = OZString.ParseInt(context.Request["doc.cnt"], 0);
                if (num == 0) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "The \"doc.cnt\" parameter not found.");
                }
                if (num > 1000) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "The \"doc.cnt\" parameter exceeds the maximum allowed value.");
                }
                String[] array = new String[num];
                String[] array2 = new String[num];
                // doc.cnt=3 reads ozd1..ozd3 and param1..param3; the first pair with an empty
                // member stops the loop with NOJSONVALUE.
                for (var i = 0; i < num; ++i) {
                    array[i] = context.Request[("ozd" + (i + 1))];
                    String param = context.Request[("param" + (i + 1))];
                    array2[i] = param != null ? param.Trim() : null;
                    if (OZString.IsNullOrEmpty(array[i]) || OZString.IsNullOrEmpty(array2[i])) {
                        throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "Document parameters not found.");
                    }
                }
                this.CheckSessionKey(context);
                int hashCode = 0;
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        hashCode = session.SessionID.GetHashCode();
                    }
                    else {
                        session.Abandon();
                    }
                }
                zcgZ schedulerInfo = v.SchedulerManager.XEpq();
                zbgZ channel = this.GetChannel(schedulerInfo);
                if (v.Active) {
                    zcgZ firstSchedulerInfo = schedulerInfo;
                    while (true) {
                        try {
                            channel.XQq();
                        }
                        catch (IOException ex) {
                            schedulerInfo = v.GetSchedulerManager().XEpq();
                            if (schedulerInfo == firstSchedulerInfo) {
                                throw ex;
                            }
                            channel = this.GetChannel(schedulerInfo);
                            continue;
                        }
                        break;
                    }
                }
                else {
                    channel.XQq();
                }
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.REQUEST_SCHEDULER_EXPORT);
                ozt.Alias = schedulerInfo.Alias;
                ozt.ServerURL = schedulerInfo.ServerURL;
                ozt.DocCnt = num;
                ozt.Ozds = array;
                ozt.Params = array2;
                ozt.HashCode = hashCode;
                ozt.Processorid = this.processorId;
                ozt.OriginServerURL = OZIIS.RequestURI(context);
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                this.NoCache(context.Response);
                byte[] array3 = this.GZipCompression(context, text);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array3);
                context.Response.Flush();
            }
            catch (IOException ex2) {
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex3) {
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(ex3.ErrorCode) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex3.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("requestSchedulerExport return value=" + text);
            }
        }

        /// <summary>
        /// Polls a scheduler export with CHECK_SCHEDULER_EXPORT. Unlike CheckSchedulerPrint it
        /// reads the token from the token request parameter, not from TokenID, and decrypts only
        /// the local copy.
        /// </summary>
        private void CheckSchedulerExport(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + key);
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // Same token layout as elsewhere: part 1 picks the scheduler and part 0 goes into
                // the request.
                String[] array = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                channel.XQq();
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.CHECK_SCHEDULER_EXPORT);
                ozt.Token = array[0];
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                text = this.errorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = this.errorPrefix + Convert.ToInt32(ex2.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("checkSchedulerExport return value=" + text);
            }
        }

        /// <summary>
        /// Downloads a scheduler export. It combines GetExport's handling, content type from the
        /// extension and a Content-Disposition chosen by browser, with a disposition type the
        /// client may choose through OZ-Content-Disposition-Type.
        /// </summary>
        private void GetSchedulerExport(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            zbgZ channel = null;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                String key2 = context.Request[SVGViewrService.ZipEncodingKey];
                if (OZString.IsNullOrEmpty(key2)) {
                    key2 = "";
                }
                // The token is logged before its null check, so a missing token appears as an
                // empty value in the log.
                SVGViewrService.Log.Debug("token:" + key);
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.GET_SCHEDUlER_EXPORT);
                ozt.Token = array[0];
                // The zip.encoding value, or an empty string, is sent as CharSet as in GetExport.
                ozt.CharSet = key2;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                OZDataStream inputStream = ozu.InputStream;
                // NoCache is applied before the length is read, so the headers are in place for
                // both the 404 path and the file path.
                this.NoCache(context.Response);
                try {
                    int @int = inputStream.ReadInt();
                    String a = ozu.Result;
                    String exportFileName = ozu.ExportFileName;
                    if (!a.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        byte[] array2 = new byte[@int];
                        int num = 0;
                        while (num < @int) {
                            num += inputStream.Read(array2, num, @int - num);
                        }
                        SVGViewrService.Log.Error("getSchedulerExport Error :" + Encoding.UTF8.GetString(array2));
                        zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, Encoding.UTF8.GetString(array2));
                        return;
                    }
                    else {
                        SVGViewrService.Log.Debug("fileName =" + exportFileName);
                        String s = context.Request.Headers["user-agent"];
                        // Only inline or attachment, in any case, is kept as given; a missing or
                        // other value becomes attachment. An input of INLINE is written as INLINE,
                        // since the check ignores case but the value is not rewritten.
                        String s2 = context.Request["OZ-Content-Disposition-Type"];
                        if (OZString.IsNullOrEmpty(s2) || (!OZString.EqualsIgnoreCase(s2, "inline") && !OZString.EqualsIgnoreCase(s2, "attachment"))) {
                            s2 = "attachment";
                        }
                        // Lowercases the extension as in GetExport: data.XLSX becomes data.xlsx,
                        // and GetConentType maps XLSX to application/xlsx.
                        int num2 = exportFileName.LastIndexOf(".") + 1;
                        String text2 = exportFileName.Substring(num2);
                        exportFileName = exportFileName.Substring(0, num2 - 1) + "." + text2.ToLower();
                        text2.ToLower();
                        String client = this.GetClient(s);
                        String conentType = this.GetConentType(text2);
                        context.Response.ContentType = conentType;
                        exportFileName = HttpUtility.UrlEncode(exportFileName, Encoding.UTF8);
                        if (client.IndexOf("MSIE\t5.5") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", "filename=" + exportFileName + ";");
                        }
                        else if (client.IndexOf("MSIE") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", s2 + ";\tfilename=" + exportFileName + ";");
                        }
                        else if (s.IndexOf("Firefox/") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", s2 + ";\tfilename*=UTF-8''" + exportFileName + ";");
                        }
                        else if (s.IndexOf("Safari/") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", s2 + ";\tfilename*=UTF-8''" + exportFileName + ";");
                        }
                        else {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", s2 + ";\tfilename=" + exportFileName + ";");
                        }
                        int num3 = zskZ.Transfer((Stream)inputStream, context.Response.OutputStream);
                        OZLog logger = SVGViewrService.Log;
                        String[] array3 = { "write Item size = ", Convert.ToString(num3), ", source size = ", Convert.ToString(@int) };
                        logger.Debug(String.Concat(array3));
                    }
                }
                catch (Exception ex4) {
                    throw ex4;
                }
                finally {
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (Exception ex5) {
                SVGViewrService.Log.Error("getSchedulerExport Error :" + ex5.Message);
                zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, ex5.Message);
            }
        }

        /// <summary>
        /// Returns one page as HTML built by the scheduler. The token comes from the request, the
        /// JSON payload from the request body through GetBody, and a getIMAGE URL on this service
        /// is sent as ReqeustURI with SVGVIEWER_GETMHTPAGE.
        /// </summary>
        private void GetMHTPage(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            bool b = false;
            byte[] array = null;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + key);
                // GetBody consumes the request body; an empty result throws NOJSONVALUE before the
                // session is checked.
                String postBody = this.GetBody(context, "getMHTPage");
                if (OZString.IsNullOrEmpty(postBody)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                // The URL is built before decryption, so it carries the token as received;
                // GetImage decrypts that token again when the URL is requested.
                String text2 = RequestURI(context);
                text2 = text2 + "?getIMAGE&token=" + key;
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // The decrypted token is split here, so the image URL and the scheduler request
                // may carry different forms of the same token.
                String[] array2 = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array2[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_GETMHTPAGE);
                ozt.Token = array2[0];
                ozt.JsonString = postBody;
                ozt.ReqeustURI = text2;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                this.NoCache(context.Response);
                OZDataStream inputStream = ozu.InputStream;
                String result = ozu.Result;
                String errMsg = ozu.ErrMsg;
                try {
                    // Same failure handling as GetPage: a result other than true becomes a zggZ
                    // with ErrMsg, whether or not the page has expired.
                    if (!result.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        if (OZString.EqualsIgnoreCase(errMsg, Convert.ToString(Convert.ToInt32(OZErrorCode.SVGVIEWER_PAGE_EXPIRED)))) {
                            SVGViewrService.Log.Error("getMHTPage Error :Report has expired.");
                            throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                        }
                        SVGViewrService.Log.Error("getMHTPage Error :" + errMsg);
                        throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                    }
                    else {
                        inputStream.ReadInt();
                        // Only the second ContentType assignment takes effect, so the page is sent
                        // as text/html.
                        context.Response.ContentType = "message/rfc822";
                        context.Response.ContentType = "text/html";
                        // The gzip choice matches GetPage: the stream is copied unchanged with a
                        // gzip header when the client accepts gzip, and through TransferUnGZip
                        // otherwise.
                        String s = context.Request.Headers["Accept-Encoding"];
                        var a3 = false;
                        if (s != null && s.IndexOf("gzip") > -1) {
                            context.Response.AppendHeader("Content-Encoding", "gzip");
                            a3 = true;
                        }
                        if (a3) {
                            HttpContext httpContext = context;
                            zskZ.Transfer((Stream)inputStream, httpContext.Response.OutputStream);
                        }
                        else {
                            HttpContext httpContext2 = context;
                            zskZ.TransferUnGZip(inputStream, httpContext2.Response.OutputStream);
                        }
                    }
                }
                catch (Exception ex) {
                    SVGViewrService.Log.Error(ex.Message, ex);
                    throw ex;
                }
                finally {
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (IOException ex3) {
                text = "{\"errcode\":" + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex3.Message) + "\"}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex4) {
                text = "{\"errcode\":" + Convert.ToInt32(ex4.ErrorCode) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex4.Message) + "\"}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                if (b) {
                    SVGViewrService.Log.Debug("svg size = " + array.Length);
                }
                else {
                    SVGViewrService.Log.Debug("getMHTPage return value=" + text);
                }
            }
        }

        /// <summary>
        /// Streams an image for a page. It needs token and fm; docindex, pagenum and htmlstatus are
        /// forwarded as given, even when absent, with the SVGVIEWER_GETMHTPAGE message code. fm
        /// must parse to 11 or 13; any other value throws Invalid fm before the session is checked.
        /// </summary>
        private void GetImage(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            bool b = false;
            byte[] array = null;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                String text2 = context.Request["docindex"];
                String text3 = context.Request["pagenum"];
                String text4 = context.Request["htmlstatus"];
                String text5 = context.Request["fn"];
                // Logs all request values before any validation, so a request without a token
                // still leaves a trace of its other values.
                SVGViewrService.Log.Debug(String.Concat(new String[] { "token;", key, ";docindex=", text2, ";pagenum=", text3, ";htmlstatus=", text4, ";filename=", text5 }));
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                // fm is required; an empty or missing value throws NOJSONVALUE before parsing.
                String key2 = context.Request["fm"];
                if (OZString.IsNullOrEmpty(key2)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "fm parameters not found.");
                }
                int @int = OZString.ParseInt(key2);
                switch (@int)
                {
                case 11:
                case 13:
                    // The file name grows by mapTypeToFormat for the given fm, for example fn plus
                    // the mapping for 11.
                    text5 += OZString.mapTypeToFormat(@int);
                    this.CheckSessionKey(context);
                    if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                        HttpSessionState session = context.Session;
                        if (!session.IsNewSession) {
                            key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                        }
                        else {
                            session.Abandon();
                        }
                    }
                    // Same token layout as the other handlers: part 1 picks the scheduler, part 0
                    // is sent as Token.
                    String[] array2 = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                    zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array2[1]);
                    zbgZ channel = this.GetChannel(schedulerInfo);
                    OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                    // Uses the same message code as GetMHTPage; the Docindex, Pagenum and
                    // Htmlstatus fields are what differ, and no JSON payload is sent.
                    ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_GETMHTPAGE);
                    ozt.Token = array2[0];
                    ozt.Docindex = text2;
                    ozt.Pagenum = text3;
                    ozt.Htmlstatus = text4;
                    ozt.Processorid = this.processorId;
                    OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                    this.NoCache(context.Response);
                    OZDataStream inputStream = ozu.InputStream;
                    String result = ozu.Result;
                    String errMsg = ozu.ErrMsg;
                    try {
                        if (!result.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                            if (OZString.EqualsIgnoreCase(errMsg, Convert.ToString(Convert.ToInt32(OZErrorCode.SVGVIEWER_PAGE_EXPIRED)))) {
                                SVGViewrService.Log.Error("getImage Error :Report has expired.");
                                throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                            }
                            SVGViewrService.Log.Error("getImage Error :" + errMsg);
                            throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                        }
                        else {
                            inputStream.ReadInt();
                            // The content type is always image/jpeg and the stream always goes
                            // through TransferUnGZip, whatever the Accept-Encoding header says.
                            context.Response.ContentType = "image/jpeg";
                            HttpContext httpContext = context;
                            zskZ.TransferUnGZip(inputStream, httpContext.Response.OutputStream);
                        }
                    }
                    catch (Exception ex) {
                        SVGViewrService.Log.Error(ex.Message, ex);
                        throw ex;
                    }
                    finally {
                        if (inputStream != null) {
                            try {
                                inputStream.Close();
                            }
                            catch (IOException) {}
                        }
                        if (channel != null) {
                            channel.XQhq();
                        }
                    }
                    break;
                default:
                    // Any fm other than 11 or 13 lands here, and the outer zggZ catch writes it as
                    // an errcode/errmsg body.
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "Invalid fm: " + key2);
                }
            }
            catch (IOException ex3) {
                text = "{\"errcode\":" + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex3.Message) + "\"}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex4) {
                text = "{\"errcode\":" + Convert.ToInt32(ex4.ErrorCode) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex4.Message) + "\"}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                if (b) {
                    SVGViewrService.Log.Debug("source size  = " + array.Length);
                }
                else {
                    SVGViewrService.Log.Debug("getImage return value=" + text);
                }
            }
        }

        /// <summary>
        /// Submits PDF content to a scheduler with REQUEST_SCHEDULER_REFLECT. The fn, pdf and fm
        /// parameters are required, fm must parse to 3, and the file name gets mapTypeToFormat(3)
        /// appended before it is sent. Scheduler choice, failover and reply handling follow
        /// RequestSchedulerPrint, but no OriginServerURL is sent.
        /// </summary>
        private void RequestSchedulerReflect(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                // Checks run in the order fn, pdf, fm, so the first missing one decides the error
                // message.
                String text2 = context.Request["fn"];
                if (OZString.IsNullOrEmpty(text2)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "filename parameter not found.");
                }
                String text3 = context.Request["pdf"];
                if (OZString.IsNullOrEmpty(text3)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "No PDF file content.");
                }
                String key = context.Request["fm"];
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "fm parameters not found.");
                }
                int @int = OZString.ParseInt(key);
                if (@int != 3) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "Invalid fm: " + key);
                }
                text2 += OZString.mapTypeToFormat(@int);
                this.CheckSessionKey(context);
                // Stays 0 with encryption off or a new session, as in NewFrame.
                int hashCode = 0;
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        hashCode = session.SessionID.GetHashCode();
                    }
                    else {
                        session.Abandon();
                    }
                }
                zcgZ schedulerInfo = v.SchedulerManager.XEpq();
                zbgZ channel = this.GetChannel(schedulerInfo);
                // The same XEpq failover as NewFrame; Alias and ServerURL below come from the
                // candidate that connected.
                if (v.Active) {
                    zcgZ firstSchedulerInfo = schedulerInfo;
                    while (true) {
                        try {
                            channel.XQq();
                        }
                        catch (IOException ex) {
                            schedulerInfo = v.GetSchedulerManager().XEpq();
                            if (schedulerInfo == firstSchedulerInfo) {
                                throw ex;
                            }
                            channel = this.GetChannel(schedulerInfo);
                            continue;
                        }
                        break;
                    }
                }
                else {
                    channel.XQq();
                }
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.REQUEST_SCHEDULER_REFLECT);
                ozt.Alias = schedulerInfo.Alias;
                ozt.ServerURL = schedulerInfo.ServerURL;
                ozt.Filename = text2;
                // The PDF content travels in the request as the string received from the pdf
                // parameter.
                ozt.PDFContent = text3;
                ozt.HashCode = hashCode;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                this.NoCache(context.Response);
                byte[] array = this.GZipCompression(context, text);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array);
                context.Response.Flush();
            }
            catch (IOException ex2) {
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex3) {
                text = "{\"token\":\"\",\"errcode\":" + Convert.ToInt32(ex3.ErrorCode) + ",\"errmsg\":\"" + HttpUtility.JavaScriptStringEncode(ex3.Message) + "\",\"info\":null}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("requestSchedulerReflect return value=" + text);
            }
        }

        /// <summary>
        /// Polls a reflect job with CHECK_SCHEDULER_REFLECT; like CheckSchedulerPrint it uses the
        /// TokenID token and sends no payload.
        /// </summary>
        private void CheckSchedulerReflect(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // Same token layout: part 1 picks the scheduler, part 0 is sent.
                String[] array = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                channel.XQq();
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.CHECK_SCHEDULER_REFLECT);
                ozt.Token = array[0];
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.Process(ozt);
                text = ozu.JsonString;
                byte[] array2 = this.GZipCompression(context, text);
                this.NoCache(context.Response);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.BinaryWrite(array2);
                context.Response.Flush();
            }
            catch (IOException ex) {
                text = this.errorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex2) {
                text = this.errorPrefix + Convert.ToInt32(ex2.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex2.Message) + "\",\"complete\":false}";
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                SVGViewrService.Log.Debug("checkSchedulerReflect return value=" + text);
            }
        }

        /// <summary>
        /// Downloads a reflect result as inline PDF, following GetSchedulerPrint step for step with
        /// GET_SCHEDUlER_REFLECT as the message code.
        /// </summary>
        private void GetSchedulerReflect(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            zbgZ channel = null;
            try {
                String key = context.Request[SVGViewrService.TokenKey];
                SVGViewrService.Log.Debug("token:" + key);
                if (OZString.IsNullOrEmpty(key)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        key = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), key);
                    }
                    else {
                        session.Abandon();
                    }
                }
                String[] array = OZString.TokenSplit(key, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array[1]);
                channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.GET_SCHEDUlER_REFLECT);
                ozt.Token = array[0];
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                OZDataStream inputStream = ozu.InputStream;
                try {
                    // The leading int is the error text length on failure, and is only logged
                    // beside the copied byte count on success.
                    int @int = inputStream.ReadInt();
                    String a = ozu.Result;
                    String exportFileName = ozu.ExportFileName;
                    if (!a.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        byte[] array2 = new byte[@int];
                        int num = 0;
                        while (num < @int) {
                            num += inputStream.Read(array2, num, @int - num);
                        }
                        SVGViewrService.Log.Error("getSchedulerReflect Error :" + Encoding.UTF8.GetString(array2));
                        zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, Encoding.UTF8.GetString(array2));
                        return;
                    }
                    else {
                        SVGViewrService.Log.Debug("fileName =" + exportFileName);
                        String s = context.Request.Headers["user-agent"];
                        String a2 = "inline";
                        String a3 = "application/pdf";
                        // Lowercases the extension in the name before encoding, as the other
                        // download handlers do.
                        int num2 = exportFileName.LastIndexOf(".") + 1;
                        String text2 = exportFileName.Substring(num2);
                        exportFileName = exportFileName.Substring(0, num2 - 1) + "." + text2.ToLower();
                        text2.ToLower();
                        s = this.GetClient(s);
                        this.NoCache(context.Response);
                        context.Response.ContentType = a3;
                        exportFileName = HttpUtility.UrlEncode(exportFileName, Encoding.UTF8);
                        if (s.IndexOf("MSIE\t5.5") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", "filename=" + exportFileName + ";");
                        }
                        else if (s.IndexOf("MSIE") > -1) {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        else {
                            HttpContext.Current.Response.AddHeader("Content-Disposition", a2 + ";\tfilename=" + exportFileName + ";");
                        }
                        int num3 = zskZ.Transfer((Stream)inputStream, context.Response.OutputStream);
                        OZLog logger = SVGViewrService.Log;
                        String[] array3 = { "write Item size = ", Convert.ToString(num3), ", source size = ", Convert.ToString(@int) };
                        logger.Debug(String.Concat(array3));
                    }
                }
                catch (Exception ex4) {
                    throw ex4;
                }
                finally {
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (Exception ex5) {
                SVGViewrService.Log.Error("getSchedulerReflect Error :" + ex5.Message);
                zskZ.SendMessage(context.Response, HttpStatusCode.NotFound, ex5.Message);
            }
        }

        /// <summary>
        /// Reduces a user agent to MSIE 5.5, MSIE or an empty string. An agent containing Trident
        /// but not MSIE maps to MSIE; a Firefox or Chromium agent maps to empty, so callers test
        /// the raw user agent for those.
        /// </summary>
        private String GetClient(String strClient)
        {
            // The 5.5 check comes first because an agent containing MSIE 5.5 also contains MSIE.
            if (strClient.IndexOf("MSIE 5.5") > -1) {
                strClient = "MSIE 5.5";
            }
            else if (strClient.IndexOf("MSIE") >= 0 || strClient.IndexOf("Trident") >= 0) {
                strClient = "MSIE";
            }
            else {
                strClient = "";
            }
            return strClient;
        }

        /// <summary>
        /// Streams one page as PDF with SVGVIEWER_GETPDFPAGE, using the TokenID token and the Jstr
        /// payload like GetPage. The stream is always copied with Transfer, without checking
        /// Accept-Encoding, under application/pdf.
        /// </summary>
        private void GetPDFPage(HttpContext context)
        {
            zigZ v = zWjZ.SVGManager;
            String text = String.Empty;
            bool b = false;
            byte[] array = null;
            try {
                if (OZString.IsNullOrEmpty(this.token)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, "Token Value does not exist.");
                }
                SVGViewrService.Log.Debug("token:" + this.token);
                if (OZString.IsNullOrEmpty(this.jsonString)) {
                    throw new zggZ(OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, "JSON Value does not exist.");
                }
                this.CheckSessionKey(context);
                if (zWjZ.SecurityManager.SvgviewerEncryptToken) {
                    HttpSessionState session = context.Session;
                    if (!session.IsNewSession) {
                        this.token = zBeZ.Decrypt(zBeZ.intToByteArray(session.SessionID.GetHashCode()), this.token);
                    }
                    else {
                        session.Abandon();
                    }
                }
                // Same token layout as GetPage: part 1 selects the scheduler and part 0 goes into
                // the request.
                String[] array2 = OZString.TokenSplit(this.token, SVGViewrService.TokenSeparator);
                zcgZ schedulerInfo = v.SchedulerManager.GetSchedulerInfo(array2[1]);
                zbgZ channel = this.GetChannel(schedulerInfo);
                OZSCHDRequestSVGViewer ozt = new OZSCHDRequestSVGViewer();
                ozt.MessageCode = Convert.ToInt32(Messages.SVGVIEWER_GETPDFPAGE);
                ozt.Token = array2[0];
                ozt.JsonString = this.jsonString;
                ozt.Processorid = this.processorId;
                OZSCHDResponseSVGViewer ozu = (OZSCHDResponseSVGViewer)channel.ProcessNotClose(ozt);
                this.NoCache(context.Response);
                OZDataStream inputStream = ozu.InputStream;
                String result = ozu.Result;
                String errMsg = ozu.ErrMsg;
                try {
                    // A result other than true becomes a zggZ carrying ErrMsg, which the outer
                    // catch writes as an errcode/errmsg body.
                    if (!result.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        if (OZString.EqualsIgnoreCase(errMsg, Convert.ToString(Convert.ToInt32(OZErrorCode.SVGVIEWER_PAGE_EXPIRED)))) {
                            SVGViewrService.Log.Error("getPDFPage Error :Report has expired.");
                            throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                        }
                        SVGViewrService.Log.Error("getPDFPage Error :" + errMsg);
                        throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, errMsg);
                    }
                    else {
                        // The leading int is dropped so the copy starts at the PDF bytes.
                        inputStream.ReadInt();
                        context.Response.ContentType = "application/pdf";
                        context.Response.AppendHeader("Content-Encoding", "inline");
                        HttpContext httpContext = context;
                        zskZ.Transfer((Stream)inputStream, httpContext.Response.OutputStream);
                    }
                }
                catch (Exception ex) {
                    SVGViewrService.Log.Error(ex.Message, ex);
                    throw ex;
                }
                finally {
                    if (inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (IOException) {}
                    }
                    if (channel != null) {
                        channel.XQhq();
                    }
                }
            }
            catch (IOException ex3) {
                text = this.errorPrefix + Convert.ToInt32(OZErrorCode.SVGVIEWER_GZIP_IOERROR) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex3.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            catch (zggZ ex4) {
                text = this.errorPrefix + Convert.ToInt32(ex4.ErrorCode) + this.errorMessagePart + HttpUtility.JavaScriptStringEncode(ex4.Message) + this.errorSuffix;
                context.Response.BinaryWrite(Encoding.UTF8.GetBytes(text));
                context.Response.Flush();
            }
            finally {
                if (b) {
                    SVGViewrService.Log.Debug("pdf size = " + array.Length);
                }
                else {
                    SVGViewrService.Log.Debug("getPDFPage return value=" + text);
                }
            }
        }

        private String RequestURI(HttpContext current)
        {
            Uri url = current.Request.Url;
            String str = url.Scheme + "://" + current.Request.ServerVariables.Get("HTTP_HOST");
            str += current.Request.RawUrl;
            return str;
        }

        /// <summary>
        /// Maps an extension, compared case-insensitively, to a content type. HTML and MHT both
        /// give text/html, CSV and TXT give text/plain, and an extension not listed gives an empty
        /// string, which callers then set as ContentType.
        /// </summary>
        private String GetConentType(String fileExt)
        {
            String a = "";
            if (OZString.EqualsIgnoreCase(fileExt, "HTML")) {
                a = "text/html";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "MHT")) {
                a = "text/html";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "PDF")) {
                a = "application/pdf";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "DOC")) {
                a = "application/doc";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "PPT")) {
                a = "application/ppt";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "XLS")) {
                a = "application/excel";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "HWP")) {
                a = "application/hwp";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "TIF")) {
                a = "image/tiff";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "CSV")) {
                a = "text/plain";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "TXT")) {
                a = "text/plain";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "JPG")) {
                a = "image/jpeg";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "GIF")) {
                a = "image/gif";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "PNG")) {
                a = "image/png";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "SVG")) {
                a = "image/svg+xml";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "xlsx")) {
                a = "application/xlsx";
            }
            else if (OZString.EqualsIgnoreCase(fileExt, "zip")) {
                a = "application/zip";
            }
            return a;
        }

        /// <summary>
        /// Encodes the string as UTF-8 and defers to the byte overload, so the gzip header rule is
        /// the same for both.
        /// </summary>
        private byte[] GZipCompression(HttpContext context, String jstr)
        {
            return this.GZipCompression(context, Encoding.UTF8.GetBytes(jstr));
        }

        /// <summary>
        /// Appends Content-Encoding: gzip whenever Accept-Encoding contains gzip, even for null
        /// data, and compresses only in that case. Without gzip, or with null data, the input is
        /// returned unchanged. The header is a side effect, so the returned bytes must become the
        /// body of that same response.
        /// </summary>
        private byte[] GZipCompression(HttpContext context, byte[] data)
        {
            String s = context.Request.Headers["Accept-Encoding"];
            var a = false;
            if (s != null && s.IndexOf("gzip") > -1) {
                context.Response.AppendHeader("Content-Encoding", "gzip");
                a = true;
            }
            if (data != null) {
                if (a) {
                    SVGViewrService.Log.Debug("GZIP data compression.");
                    MemoryStream baseStream = new MemoryStream(data);
                    // IOUtil.CompressGZip returns a new memory stream; its bytes are copied out
                    // with ToArray before it is closed.
                    MemoryStream memoryStream = zskZ.CompressGZip(baseStream);
                    byte[] array = memoryStream.ToArray();
                    memoryStream.Close();
                    return array;
                }
            }
            return data;
        }

        /// <summary>
        /// Wraps any exception from building the channel in a zggZ with the scheduler network error
        /// code, so callers report it through their zggZ catch rather than as a generic failure.
        /// </summary>
        private zbgZ GetChannel(zcgZ scInfo)
        {
            zbgZ channel = null;
            try {
                channel = new zbgZ(scInfo);
            }
            catch (Exception ex) {
                throw new zggZ(OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, ex.Message);
            }
            return channel;
        }

        /// <summary>
        /// Requires that at least one configured bind session key has a non-null value in an
        /// existing session. No configured keys skips the check; a new session, or every key null,
        /// throws SESSIONKEY_NOT_FOUND.
        /// </summary>
        private void CheckSessionKey(HttpContext context)
        {
            String[] sVGViewerBindSessionKey = zWjZ.SecurityManager.SVGViewerBindSessionKey;
            if (sVGViewerBindSessionKey.Length == 0) {
                SVGViewrService.Log.Debug("Session does\tnot\tcheck.");
                return;
            }
            HttpSessionState session = context.Session;
            if (!session.IsNewSession) {
                // Keys a and b with only b set: at i=0 the value is null but i is not the last
                // index, at i=1 a value is found and the loop breaks. Only when the last key is
                // also null does it throw, and the message names that last key.
                for (var i = 0; i < sVGViewerBindSessionKey.Length; ++i) {
                    Object obj = session[sVGViewerBindSessionKey[i]];
                    if (obj != null) {
                        break;
                    }
                    if (i == sVGViewerBindSessionKey.Length - 1) {
                        String a = "Session key [" + sVGViewerBindSessionKey[i] + "] is null.";
                        SVGViewrService.Log.Error(a);
                        throw new zggZ(OZErrorCode.SVGVIEWER_SESSIONKEY_NOT_FOUND, a);
                    }
                }
            }
            else {
                // A new session has none of the bound keys, so it is rejected outright.
                String a2 = "session is null.";
                SVGViewrService.Log.Error(a2);
                throw new zggZ(OZErrorCode.SVGVIEWER_SESSIONKEY_NOT_FOUND, a2);
            }
            SVGViewrService.Log.Debug("session check is\tsuccessed.");
        }

        /// <summary>
        /// Reads the whole body as UTF-8, which consumes the request input stream. If the body
        /// parses as a form with a non-empty q, the decoded q is used; otherwise the body is
        /// URL-decoded with UTF-8. A body of "q=%7B%7D" gives "{}".
        /// </summary>
        private String GetBody(HttpContext context, String command)
        {
            String text = String.Empty;
            // The using blocks dispose the request input stream, so the body can be read only once
            // per request.
            using (Stream inputStream = context.Request.InputStream)
            {
                using (StreamReader streamReader = new StreamReader(inputStream, Encoding.UTF8))
                {
                    text = streamReader.ReadToEnd();
                }
            }
            // A JSON body such as {"a":1} has no q key, so it falls to the UrlDecode branch; that
            // decoding also turns any + in the body into a space.
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(text);
            if (!OZString.IsNullOrEmpty(nameValueCollection["q"])) {
                text = nameValueCollection["q"];
            }
            else if (!OZString.IsNullOrEmpty(text)) {
                text = HttpUtility.UrlDecode(text, Encoding.UTF8);
            }
            SVGViewrService.Log.Debug(command + " post : " + text);
            // When nothing came from the body, q is taken from the request collection, which
            // HttpRequest's indexer searches across query string, form, cookies and server
            // variables; without q the result is an empty string.
            if (OZString.IsNullOrEmpty(text)) {
                if (context.Request["q"] != null) {
                    text = context.Request["q"];
                }
                else {
                    text = "";
                }
                SVGViewrService.Log.Debug(command + " get : " + text);
            }
            return text;
        }

        /// <summary>
        /// startTime is set only here and by the constructor, which gives it 0.
        /// </summary>
        public long StartTime
        {
            get {
                return this.startTime;
            }
            set {
                this.startTime = value;
            }
        }

        public int RecentLogOffset
        {
            get {
                return this.recentLogOffset;
            }
            set {
                this.recentLogOffset = value;
            }
        }

        public long RecentLogTime
        {
            get {
                return this.recentLogTime;
            }
            set {
                this.recentLogTime = value;
            }
        }

        public String ClientIP
        {
            get {
                return this.clientIP;
            }
            set {
                this.clientIP = value;
            }
        }

        public int ServiceCode
        {
            get {
                return this.serviceCode;
            }
            set {
                this.serviceCode = value;
            }
        }

        /// <summary>
        /// Builds a new string from the builder's current contents each time it is read.
        /// </summary>
        public String ServiceParameters
        {
            get {
                return this.serviceParameters.ToString();
            }
        }

        public int ServiceStatus
        {
            get {
                return this.serviceStatus;
            }
        }

        /// <summary>
        /// Virtual and always empty in this class, so a subclass can supply its own value.
        /// </summary>
        public virtual String DBSessionIDs
        {
            get {
                return String.Empty;
            }
        }

        public String DBConns
        {
            get {
                return this.dbConns;
            }
        }

        public OZCPException ServiceError
        {
            get {
                return this.serviceError;
            }
        }

        public HttpRequest HttpRequest
        {
            get {
                return this.httpRequest;
            }
            set {
                this.httpRequest = value;
            }
        }

        public HttpContext HttpContext
        {
            get {
                return this.httpContext;
            }
            set {
                this.httpContext = value;
            }
        }

        /// <summary>
        /// Explicit ILogPacket member that returns the operating-system account of the process
        /// through Environment.UserName, not a user of the HTTP session.
        /// </summary>
        string z9eZ.UserName
        {
            get {
                return Environment.UserName;
            }
        }

        /// <summary>
        /// Name of the thread reading the property, which is null for a thread that was never
        /// named.
        /// </summary>
        public String ThreadName
        {
            get {
                return Thread.CurrentThread.Name;
            }
        }

        /// <summary>
        /// Builds DBConns from the module's DBConns table as name[count] entries. Keys A with 2 and
        /// B with 5 give ",A[2],B[5]" and, after the leading comma is cut, "A[2],B[5]"; the order
        /// follows Hashtable enumeration. Keys must be strings and values boxed ints, or the loop
        /// throws; a null module or table leaves dbConns unchanged.
        /// </summary>
        public void setDBConns(OZDataModule dm)
        {
            if (dm != null) {
                Hashtable dbConns = dm.DBConns;
                if (dbConns != null) {
                    StringWriter stringWriter = new StringWriter();
                    foreach (String key in dbConns.Keys) {
                        stringWriter.Write("," + key + "[" + (int)dbConns[key] + "]");
                    }
                    String text = stringWriter.ToString();
                    // An empty table yields an empty string, so Substring(1) is skipped and
                    // dbConns becomes String.Empty.
                    this.dbConns = (text.Length > 0) ? text.Substring(1) : String.Empty;
                }
            }
        }

        /// <summary>
        /// Sets the parameter names and the token separator before any instance exists;
        /// FetchMessage and the handlers read them as request keys and for token splitting.
        /// </summary>
        static SVGViewrService()
        {
            SVGViewrService.PROCESSOR_ID = "processorid";
            SVGViewrService.TokenSeparator = "@SEP@";
            SVGViewrService.TokenKey = "token";
            SVGViewrService.ExportTokenKey = "exporttoken";
            SVGViewrService.PrintTokenKey = "printtoken";
            SVGViewrService.ZipEncodingKey = "zip.encoding";
            SVGViewrService.Log = OZLogManager.GetLogger("SVGViewrService");
        }
    }
}
