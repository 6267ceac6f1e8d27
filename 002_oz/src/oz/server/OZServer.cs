/*
 * Runs the in-process server. StartBareServer sets bare mode, runs Start on a new thread and
 * blocks on SyncRoot until Start signals through OZMonitor.WakeUp or 10 seconds pass, then reads
 * IsReadyToService and ErrorMessage. Start initialises PathFinder, OZServerContext and licensing.
 * It then either launches OZHttpServer or opens a TcpListener (loopback only in bare mode) and
 * loops, handing each accepted socket to an OZSocketHandler on its own thread. Export previews run
 * PreviewRun on separate threads that receive their parameters in thread-static fields. Those
 * threads can be tracked in threadHash under a millisecond-timestamp name that isAliveThread
 * polls.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using oz.framework.log;
using oz.framework.repository;
using oz.jservice.sec;
using oz.util;
using OZMonitor = MonitorHelper;
using OZServerContext = zWjZ;
using LicenseAgent = LicenseHandler;
using LicenseType = OZLicenseTarget;
using OZThreadLog = ErrorCollectingLog;

namespace oz.server
{
    public class OZServer
    {
        private const string PRODUCT_NAME = "OZ-SERVER-FRAMEWORK-.NET";

        /// <summary>
        /// Restart sets this flag and the accept loop checks it at the top of each pass, so a
        /// restart takes effect only after the pending AcceptSocket returns.
        /// </summary>
        bool m_restart;
        string m_errorMessage;

        TcpListener m_listener = null;
        OZHttpServer httpServer = null;

        /// <summary>
        /// The monitor object StartBareServer waits on and Start pulses in its finally blocks.
        /// </summary>
        internal object SyncRoot
        {
            get { return _syncRoot; }
        }

        internal bool IsReadyToService
        {
            get { return m_readyToService; }
        }

        internal string ErrorMessage
        {
            get { return m_errorMessage; }
        }

        readonly private object _syncRoot = new object();
        /// <summary>
        /// Starts true and is only ever set to false, by a failed start or restart.
        /// </summary>
        private bool m_readyToService = true;

        public OZServer()
        {
        }

        /// <summary>
        /// The order of steps matters. PathFinder is initialised before its port, HOME and licence
        /// file names are read, and OZServerContext.Initialize runs before the logger is fetched
        /// and before Activate. In bare mode the licence check is replaced by a Professional
        /// licence for all products; otherwise the licence file is checked. Any failure releases
        /// the context, logs fatally when a logger exists, and rethrows to Start.
        /// </summary>
        private void initializeResources()
        {
            try
            {
                string propertyNameForHOME = ConfigurationSettings.AppSettings["ozserver.properties"];

                PathFinder.Initialize(propertyNameForHOME);

                if (!OZSystem.IsBareServer)
                {
                    // Outside bare mode the port comes from PathFinder; in bare mode s_port keeps
                    // the value StartBareServer set.
                    s_port = PathFinder.PortNumber;
                }

                OZServerContext.Initialize();
                log = OZLogManager.GetLogger("Server");
                if (OZSystem.IsBareServer)
                {
                    OZServerContext.SetLicenseType(LicenseType.Professional, "ALL_PRODUCTS");
                    LicenseState.IsBareServerLicense = true;
                }
                else
                {
                    if (!OZSystem.IsBareServer)
                    {
                        OZSystem.SaveServerInformation(log, PathFinder.HOME, PathFinder.SecurityPolicyConfigFileName);
                    }

                    // Check returns null on success; any other string is the error message and
                    // aborts startup.
                    string err = LicenseAgent.Check(PathFinder.LicenseFileName, PRODUCT_NAME, oz.framework.version.ServerVersion.Major, new Hashtable());
                    if (err == null)
                    {
                        log.Info("License is OK");
                    }
                    else
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(err);
                        }
                        throw new Exception(err);
                    }
                }

                OZServerContext.Activate();
            }
            catch (Exception ex)
            {
                OZServerContext.Release();
                if (log != null)
                {
                    log.Fatal(ex.Message);
                    log.Fatal("OZ Server will be stopped. ");
                }
                // A bare throw keeps the original stack trace for the error Start logs.
                throw;
            }
        }

        /// <summary>
        /// Bare mode binds only 127.0.0.1. If the port fails, it tries each following port below
        /// 10000 and leaves s_port at the one that opened. For example, with 8005 busy and 8006
        /// free, s_port becomes 8006 and StartBareServer returns it. Non-bare mode binds all
        /// interfaces and rethrows the first failure.
        /// </summary>
        private void openSocket()
        {
            IPAddress ipAddress = OZSystem.IsBareServer ? IPAddress.Parse("127.0.0.1") : IPAddress.Any;
            try
            {
                m_listener = new TcpListener(ipAddress, s_port);
                m_listener.Start();
            }
            catch (Exception)
            {
                if (OZSystem.IsBareServer)
                {
                    s_port++;
                    while (s_port < 10000)
                    {
                        try
                        {
                            m_listener = new TcpListener(ipAddress, s_port);
                            m_listener.Start();
                            break;
                        }
                        catch (Exception)
                        {
                            m_listener = null;
                        }
                        s_port++;
                    }
                    // After the loop, null means the last port tried failed, so the context is
                    // released and startup reported as failed.
                    if (m_listener == null)
                    {
                        end();
                        throw new Exception("Cannot find appropriate port to open");
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs on the thread StartBareServer creates, or on the caller's thread via Main. Both
        /// branches signal SyncRoot in finally, on success or failure, so the waiting starter wakes
        /// as soon as setup ends. On failure, m_readyToService and m_errorMessage are set in the
        /// catch before that signal, and these are what the starter reads.
        /// </summary>
        public void Start()
        {
            OZSystem.IsDaemon = true;

            if (isWebServer)
            {
                try
                {
                    Thread.CurrentThread.Name = "main";
                    
                    initializeResources();
                    
                    OZServerContext.Service = this;

                    string targetDocument = PathFinder.HOME + Path.DirectorySeparatorChar + "viewer";
                    // The HTTP server serves the viewer folder under HOME on loopback at s_port,
                    // using _OZDPATH from StartBareServer's tempPath. This branch has no accept
                    // loop and returns once the server is started.
                    httpServer = new OZHttpServer(targetDocument, "127.0.0.1", s_port, _OZDPATH);
                    httpServer.Start();
                }
                catch (Exception ex)
                {
                    if (log != null)
                    {
                        log.Error("Failed to launch OZ Server. ", ex);
                    }
                    m_readyToService = false;
                    m_errorMessage = ex.Message;
                    return;
                }
                finally
                {
                    OZMonitor.WakeUp(_syncRoot);
                }
            }
            else
            {
                try
                {
                    Thread.CurrentThread.Name = "main";
                    
                    initializeResources();
                    
                    OZServerContext.Service = this;

                    openSocket();
                }
                catch (Exception ex)
                {
                    if (log != null)
                    {
                        log.Error("Failed to launch OZ Server. ", ex);
                    }
                    m_readyToService = false;
                    m_errorMessage = ex.Message;
                    return;
                }
                finally
                {
                    OZMonitor.WakeUp(_syncRoot);
                }

                // The accept loop runs until a restart fails or Stop clears the listener.
                while (true)
                {
                    if (m_restart)
                    {
                        try
                        {
                            // A restart releases and rebuilds the context but keeps the existing
                            // listener and port; openSocket is not called again.
                            end();

                            initializeResources();

                            OZServerContext.Service = this;
                        }
                        catch (Exception ex)
                        {
                            m_readyToService = false;
                            m_errorMessage = ex.Message;
                            // Stop may already have cleared the listener.
                            TcpListener listener = m_listener;
                            if (listener != null)
                            {
                                listener.Stop();
                            }
                            return;
                        }

                        m_restart = false;
                    }

                    // Stop sets m_listener to null, so the loop ends on the pass after Stop.
                    if (m_listener == null)
                    {
                        return;
                    }

                    try
                    {
                        // When Stop closes the listener, AcceptSocket throws; the empty catch
                        // swallows it, and the next pass sees m_listener null and returns. Any
                        // other accept error just leads to another attempt.
                        Socket sock = m_listener.AcceptSocket();
                        OZSocketHandler handler = new OZSocketHandler(sock);
                        Thread thread = new Thread(new ThreadStart(handler.Run));
                        // count only names handler threads, and it is incremented only on this
                        // accept thread.
                        thread.Name = "Handler " + count;
                        count++;
                        thread.Start();
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void end()
        {
            OZServerContext.Release();
        }

        public void Stop()
        {
            // Stops the HTTP server in web server mode, else the listener opened by openSocket.
            if (httpServer != null)
            {
                httpServer.Stop();
                httpServer = null;
            }
            // Clearing m_listener is what ends the accept loop in Start.
            if (m_listener != null)
            {
            m_listener.Stop();
            m_listener = null;
            }
            // The context is released whichever mode ran.
            end();
        }

        /// <summary>
        /// Only the socket mode reads this flag; in web server mode Start has already returned.
        /// </summary>
        public void Restart()
        {
            m_restart = true;
        }

        static int count = 0;
        static OZLog log = null;

        /// <summary>
        /// Default port. StartBareServer overwrites it with the preferred port, and openSocket may
        /// raise it.
        /// </summary>
        static int s_port = 8005;

        /// <summary>
        /// The port the server listens on.
        /// </summary>
        internal static int Port
        {
            get { return s_port; }
        }

        /// <summary>
        /// The instance last started by StartBareServer, kept so StopBareServer can stop it.
        /// </summary>
        internal static OZServer s_bareServer = null;

        internal static void Main(string[] args)
        {
            OZServer server = new OZServer();
            server.Start();
        }

        /// <summary>
        /// Static mode switch read by Start and reset by StartBareServer on every call.
        /// </summary>
        public static bool isWebServer = false;

        /// <summary>
        /// Without leaveLog, the default log properties are cleared before the server reads them.
        /// Only the exact, case-sensitive "-DoBareHttpServer" selects HTTP mode; any other value,
        /// including the empty default, uses the socket listener. Returns s_port, which openSocket
        /// may have moved past preferredPort. Throws COMException carrying Start's error message
        /// when startup failed.
        /// </summary>
        public static int StartBareServer(int preferredPort, bool leaveLog, string bareservertype = "", string tempPath = "")
        {
            if (!leaveLog)
            {
                OZBareServerConfiguration.Log.Clear();
            }

            // Each start picks its own mode; the flag is static.
            isWebServer = false;
            if (bareservertype.Equals("-DoBareHttpServer"))
            {
                isWebServer = true;
            }

            _OZDPATH = tempPath;

            OZSystem.IsBareServer = true;
            s_bareServer = new OZServer();

            s_port = preferredPort;

            Thread t = new Thread(new ThreadStart(s_bareServer.Start));
            t.Start();
            // The 10-second timeout bounds the wait if Start neither finishes nor signals.
            // Readiness starts as true, so a start still running when the wait ends is not
            // reported as a failure.
            OZMonitor.Wait(s_bareServer.SyncRoot, 10000);
            if (!s_bareServer.IsReadyToService)
            {
                throw new COMException(s_bareServer.ErrorMessage);
            }

            return s_port;
        }

        public static void StopBareServer()
        {
            if (s_bareServer != null)
            {
                s_bareServer.Stop();
                s_bareServer = null;
            }
        }

        /// <summary>
        /// _OZDPATH is shared. The others are per thread: each export thread sets its own copies
        /// before PreviewRun reads them, so a later call does not change an earlier export.
        /// </summary>
        private static string _OZDPATH;
        [ThreadStatic] private static string _param;
        [ThreadStatic] private static string _paramSep;
        [ThreadStatic] private static string _previewType;
        [ThreadStatic] private static string _tempPath;
        [ThreadStatic] private static bool _isIE;

        public static void setExportBindingPreview(string param, string paramSep, string previewType, string tempPath, bool isIE)
        {
            _setExportBindingPreview(param, paramSep, previewType, tempPath, isIE, false);
        }

        /// <summary>
        /// Starts PreviewRun on a new thread named by the current millisecond time. With isNew, the
        /// thread is also stored in threadHash under that name for isAliveThread. Two calls in the
        /// same millisecond get the same name, and Hashtable.Add throws on the second.
        /// </summary>
        public static string _setExportBindingPreview(string param, string paramSep, string previewType, string tempPath, bool isIE, bool isNew)
        {
            string threadID = OZSystem.CurrentTimeInMillis + "";

            Thread t = new Thread(new ThreadStart(delegate()
            {
                // These assignments run on the new thread; setting the [ThreadStatic] fields on
                // the caller's thread would leave the preview thread's copies at their default
                // values.
                _param = param;
                _paramSep = paramSep;
                _previewType = previewType;
                _tempPath = tempPath;
                _isIE = isIE;
                PreviewRun();
            }));
            t.Name = threadID;
            t.Start();

            if (isNew)
            {
                if (temp_cat == null)
                {
                    temp_cat = OZLogManager.GetLogger2(oz.framework.version.ServerVersion.Version + ".OZBareServerThread");
                }

                threadHash.Add(threadID, t);
                temp_cat.Debug("added by thread, threadID is " + threadID + ", thread count is " + threadHash.Count);
            }

            // The name is the key a caller passes to isAliveThread.
            return t.Name;
        }


        public static string setExportBindingPreviewReturn(string param, string paramSep, string previewType, string tempPath, bool isIE)
        {
            return _setExportBindingPreview(param, paramSep, previewType, tempPath, isIE, true);
        }

        /// <summary>
        /// Returns true while the tracked thread runs; once it has ended, its entry is dropped and
        /// false returned. Unknown IDs, including ones PreviewRun already removed in its finally,
        /// also give false.
        /// </summary>
        public static bool isAliveThread(string threadID)
        {
            if (threadHash.ContainsKey(threadID))
            {
                Thread t = (Thread)threadHash[threadID];
                if (t != null)
                {
                    if (t.IsAlive)
                    {
                        return true;
                    }
                    else
                    {
                        t = null;
                        threadHash.Remove(threadID);
                        temp_cat.Debug("deleted by thread, threadID is " + threadID + ", thread count is " + threadHash.Count);
                        return false;
                    }
                }
            }
            return false;
        }


        static OZLog temp_cat = null;
        static Hashtable threadHash = new Hashtable();
        private static OZServerErrMsg emsg = null;


        /// <summary>
        /// Reads only this thread's copies of the [ThreadStatic] parameters. It parses the
        /// parameter string into a Hashtable and adds fixed export settings. It then calls
        /// previewRunToServer on oz.api.OZReportAPI from the OZWPFViewer assembly by reflection,
        /// writes the returned bytes under _tempPath/preview and opens that file with the shell.
        /// Any exception is logged and shown in an OZServerErrMsg dialog. The finally block removes
        /// the thread from threadHash.
        /// </summary>
        private static void PreviewRun()
        {
            OZLog log = OZLogManager.GetLogger2(oz.framework.version.ServerVersion.Version + ".OZBareServerPreview");
            log.Debug("Server Preview Start.");

            FileStream fs = null;
            string savedFilePath = null;

            try
            {
                double frameworkMaxVersion = OZSystem.CheckFrameworkMaxVersion();
                // A runtime whose major version is below 2 is rejected; otherwise the highest
                // installed framework version must be at least 3.5.
                if (Environment.Version.Major < 2)
                {
                    throw new Exception("Server Export Binding is available in more than .NET Framework 3.5. your .NET Running Framework version is  " + Environment.Version + ".");
                }
                else if (frameworkMaxVersion < 3.5)
                {
                    throw new Exception("Server Export Binding is available in more than .NET Framework 3.5. your .NET Framework version is  " + frameworkMaxVersion + ".");
                }

                //write printing printer parameter
                Hashtable printibgPrinterParamHash = new Hashtable();
                // Each token is split into name=value at the first '=', and a later duplicate name
                // overwrites the earlier one. For example, with separator "&", "a=1&b=x=y&a=2"
                // gives a=2 and b=x=y. A token without '=' makes IndexOf return -1, so Substring
                // throws and the run ends in the error dialog.
                OZStringTokenizer st = new OZStringTokenizer(_param, _paramSep);
                while (st.HasMoreTokens())
                {
                    string tempString = st.NextToken();
                    int delimIndex = tempString.IndexOf("=");
                    string parmName = tempString.Substring(0, delimIndex);
                    string parmVlaue = tempString.Substring(delimIndex + 1);

                    if (printibgPrinterParamHash.ContainsKey(parmName))
                    {
                        printibgPrinterParamHash[parmName] = parmVlaue;
                    }
                    else
                    {
                        printibgPrinterParamHash.Add(parmName, parmVlaue);
                    }
                }

                string ozpFormat = "";
                // The millisecond timestamp becomes the export file's base name.
                string fileExportPath = OZSystem.CurrentTimeInMillis + "";
                // Matching ignores case and maps each accepted type to its lower-case extension;
                // any other value throws.
                if (OZString.EqualsIgnoreCase(_previewType, "HTML"))
                {
                    ozpFormat = "html";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "MHT"))
                {
                    ozpFormat = "mht";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "PDF"))
                {
                    ozpFormat = "pdf";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "DOC"))
                {
                    ozpFormat = "doc";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "PPT"))
                {
                    ozpFormat = "ppt";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "XLS"))
                {
                    ozpFormat = "xls";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "HWP"))
                {
                    ozpFormat = "hwp";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "TIF"))
                {
                    ozpFormat = "tif";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "CSV"))
                {
                    ozpFormat = "csv";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "TXT"))
                {
                    ozpFormat = "txt";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "SVG"))
                {
                    ozpFormat = "svg";
                }
                else if (OZString.EqualsIgnoreCase(_previewType, "xlsx"))
                {
                    ozpFormat = "xlsx";
                }
                else
                {
                    String errMsg = _previewType + " format is not suppored";
                    throw new Exception(errMsg);
                }

                fileExportPath = fileExportPath + "." + ozpFormat;
                // indexFile, such as C:\123.pdf, is the key expected in the Hashtable the report
                // API returns. It matches export.path C:/ plus export.filename.
                String indexFile = "C:\\" + fileExportPath;
                // These fixed settings use Add, so a caller parameter with the same name, other
                // than information.debug, makes Add throw.
                printibgPrinterParamHash.Add("client_browser", (_isIE == true) ? "MSIE" : "");
                printibgPrinterParamHash.Add("ie_old_version", Convert.ToString(false));
                printibgPrinterParamHash.Add("export.format", ozpFormat);
                printibgPrinterParamHash.Add("export.path", "C:/");
                printibgPrinterParamHash.Add("export.filename", fileExportPath);
                printibgPrinterParamHash.Add("tiff.savemultipage", "true");
                printibgPrinterParamHash.Add("export.saveonefile", "true");

                // information.debug is the only fixed setting a caller parameter can override.
                if (!printibgPrinterParamHash.ContainsKey("information.debug"))
                {
                    printibgPrinterParamHash.Add("information.debug", "debug");
                }

                printibgPrinterParamHash.Add("svg.savemultipage", "true");

                // The file is written under _tempPath/preview, not to the C:/ path handed to the
                // API.
                savedFilePath = Path.Combine(Path.Combine(_tempPath, "preview"), fileExportPath);
                log.Debug("Save File Path = " + savedFilePath);

                Type type = null;
                Object obj = null;

                try
                {
                    // A failure in either the ignore-case type lookup or CreateInstance is
                    // rethrown as OZNotFoundException, which the catch block reports as a missing
                    // class or method.
                    type = OZServerContext.AssemblyManager.Assemblies["OZWPFViewer"].Assembly.GetType("oz.api.OZReportAPI", true, true);
                    obj = Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    throw new OZNotFoundException(e.Message, e);
                }

                // The method is found by name and two object parameters. Its result is cast to a
                // Hashtable mapping file keys to byte arrays.
                MethodInfo methodWithParam = type.GetMethod("previewRunToServer", new Type[] { typeof(object), typeof(object) });

                Hashtable temp = (Hashtable)methodWithParam.Invoke(obj, new object[] { printibgPrinterParamHash, log });

                // ozpFormat is lower case, so the ignore-case comparison is what lets it match
                // "HTML".
                if (OZString.EqualsIgnoreCase(ozpFormat, "HTML"))
                {
                    // Non-IE browsers get the HTML bytes with a doctype line prepended. IE gets
                    // the page plus every other returned entry packed into one MIME multipart file
                    // saved with an .mht extension.
                    if (!_isIE)
                    {
                        byte[] b = (byte[])temp[indexFile];
                        if (b != null)
                        {
                            fs = OZFile.CreateFile(savedFilePath);
                            string html = "<!DOCTYPE HTML PUBLIC  \"-//W3C//DTD HTML 4.01//EN\">\n";
                            html = html + Encoding.UTF8.GetString(b);
                            b = Encoding.UTF8.GetBytes(html);
                            fs.Write(b, 0, b.Length);
                            fs.Flush();
                        }
                        else
                        {
                            throw new Exception("export\tfile key is\tnot\texist -> " + indexFile);
                        }
                    }
                    else
                    {
                        StringBuilder strBuf = new StringBuilder();
                        byte[] b = (byte[])temp[indexFile];
                        string content = Encoding.UTF8.GetString(b);

                        // Everything before the first <title> is replaced by a fixed head. If
                        // <title> is absent, IndexOf returns -1 and Substring throws.
                        content = "<html>\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + content.Substring(content.IndexOf("<title>"));
                        // Escaping "=" as "=3D" is the only quoted-printable encoding applied to
                        // the page text.
                        content = content.Replace("=", "=3D");

                        MemoryStream ms = new MemoryStream();

                        strBuf.Append("From:\t<Saved by OZ Report\tViewer>").Append("\n")
                           .Append("Subject:\tOZ Report Viewer").Append("\n")
                           .Append("MIME-Version: 1.0").Append("\n")
                           .Append("Content-Type: multipart/related; type=\"text/html\";charset=\"utf-8\";\tboundary=\"boundary_ozozozoz\"").Append("\n")
                           .Append("\n")
                           .Append("--boundary_ozozozoz").Append("\n")
                           .Append("Content-Type: text/html;charset=utf-8").Append("\n")
                           .Append("Content-Transfer-Encoding: quoted-printable").Append("\n")
                           .Append("Content-Location: ").Append(indexFile).Append("\n")
                           .Append("\n");

                        // MIME headers and boundaries are written with Encoding.Default and the
                        // HTML part with UTF-8.
                        b = Encoding.Default.GetBytes(strBuf.ToString());
                        ms.Write(b, 0, b.Length);
                        strBuf.Length = 0;

                        strBuf.Append("<!DOCTYPE\tHTML PUBLIC\t \"-//W3C//DTD HTML\t4.01//EN\">").Append("\n")
                           .Append(content).Append("\n")
                           .Append("\n");

                        b = Encoding.UTF8.GetBytes(strBuf.ToString());
                        ms.Write(b, 0, b.Length);
                        strBuf.Length = 0;


                        // Every key except indexFile becomes a base64 image part. Keys starting
                        // with C:\ (checked upper-cased) are rewritten for Content-Location, so
                        // C:\img1.jpg becomes ./img1.jpg.
                        IEnumerator e = temp.Keys.GetEnumerator();
                        string user_C_prefix = "C:\\";
                        while (e.MoveNext()){
                            string key = (String)e.Current;
                            string originalKey = key;
                            if (key.ToUpper().StartsWith(user_C_prefix))
                            {
                                originalKey = "./" + key.Substring(user_C_prefix.Length);
                            }
                            if (key.Equals(indexFile)){
                                continue;
                            }
                                
                            strBuf.Append("--boundary_ozozozoz").Append("\n")
                                .Append("Content-Type: image/jpg").Append("\n")
                                .Append("Content-Transfer-Encoding: base64").Append("\n")
                                .Append("Content-Location: http://").Append(originalKey).Append("\n")
                                .Append("\n");
                            strBuf.Append(Convert.ToBase64String((byte[])temp[key])).Append("\n")
                                .Append("\n");
                                
                        }
                        // The closing boundary ends the multipart body.
                        strBuf.Append("--boundary_ozozozoz--");

                        b = Encoding.Default.GetBytes(strBuf.ToString());
                        ms.Write(b, 0, b.Length);
                        ms.Flush();
                        ms.Close();

                        // The .html extension in the saved path is changed to .mht.
                        savedFilePath = OZString.Replace(savedFilePath, ".html", ".mht");
                        fs = OZFile.CreateFile(savedFilePath);
                        // ToArray still returns the buffered bytes after the MemoryStream has been
                        // closed.
                        byte[] buff = ms.ToArray();
                        fs.Write(buff, 0, buff.Length);
                        fs.Flush();

                    }//end IE
                }//end HTML
                else
                {
                    // Other formats write the returned bytes unchanged; a missing key throws.
                    byte[] b = (byte[])temp[indexFile];
                    if (b != null)
                    {
                        fs = OZFile.CreateFile(savedFilePath);
                        fs.Write(b, 0, b.Length);
                        fs.Flush();
                    }
                    else
                    {
                        throw new Exception("export\tfile key is\tnot\texist -> " + indexFile);
                    }
                }

                // The stream is closed before the shell opens the file, and set to null so finally
                // does not close it again.
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                // UseShellExecute opens the saved file with the program the system associates with
                // its extension.
                Process proc = new Process();
                proc.StartInfo.FileName = savedFilePath;
                proc.StartInfo.UseShellExecute = true;
                proc.Start();

                // Errors the OZThreadLog collected during the export are thrown only after the
                // file has been opened, so they still reach the error dialog.
                String threadError = ((OZThreadLog)log).TakeThreadError();
                if (threadError != null)
                {
                    throw new Exception(threadError == null ? "" : threadError);
                }
                log.Debug("Server Preview finish.");
                    
            }
            catch (Exception oe)
            {
                log.Error(oe.Message, oe);
                string msg = "";
                if (oe is OZNotFoundException)
                {
                    msg = "Error : Could not find Class or Method.\r\n";
                }
                msg = msg + oe.Message + "\r\n";
                msg += oe.StackTrace;
                // emsg is static, so any earlier dialog is closed first. The new dialog is modal
                // on this preview thread.
                if (emsg != null)
                {
                    emsg.Close();
                    emsg = null;
                }
                emsg = new OZServerErrMsg(msg);
                emsg.ShowDialog();
            }
            finally
            {
                if (fs != null)
                {
                    try
                    {
                        fs.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                // Removal by this thread's name runs for every preview, including ones started
                // without isNew; Hashtable.Remove ignores a missing key.
                threadHash.Remove(Thread.CurrentThread.Name);
                // temp_cat is created here too because previews started without isNew never
                // created it.
                if (temp_cat == null)
                {
                    temp_cat = OZLogManager.GetLogger2(oz.framework.version.ServerVersion.Version + ".OZBareServerThread");
                }
                temp_cat.Debug("deleted by thread, threadID is " + Thread.CurrentThread.Name + ", thread count is " + threadHash.Count);
            }
        }
    }
}
