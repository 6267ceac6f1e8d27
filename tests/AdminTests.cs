/*
 * The tests start an in-process BareServer on a loopback port and drive its administration
 * requests through the client API classes (Monitor, Service, Log, Cache, ConnectionPool, Mail,
 * DataBind, Module), or through AdminClient for requests with no facade. They then check both the
 * replies and what the server wrote to disk. The server reads its settings from
 * BareServer.Home/config, so SettingsFile must write the file before the BareServer is built.
 * Declaring it first in a using chain also restores it only after the server is disposed. SmtpSink
 * and UdlMonitorRecorder collect what the server sends on other threads. Tests wait on them with
 * Monitor.Wait and a timeout, so a missing message fails an assertion instead of hanging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using oz.framework.api;
using oz.framework.cp.message;
using oz.framework.db;
using oz.framework.monitor;
using ConnectionPoolStatus = valnolin.framework.db.ConnectionPoolStatus;
using oz.util;
using valnolin.framework.api;
using valnolin.framework.cp.message;
using Xunit;
using Log = valnolin.framework.api.Log;
using Monitor = oz.framework.api.Monitor;

namespace tests
{
    /// <summary>
    /// The administration jobs of the bare server, driven by the client API classes over the
    /// socket: monitor, service control, logs, cache, pools, properties, mail.
    /// </summary>
    public class AdminTests
    {
        /// <summary>
        /// A client for requests that have no public facade (SET_LICENSE, the property groups).
        /// </summary>
        internal sealed class AdminClient : ServerConnector
        {
            /// <summary>
            /// Always connects to loopback with the two flags false, the same arguments every
            /// facade in these tests is built with.
            /// </summary>
            internal AdminClient(int port, string user, string password)
                : base("127.0.0.1", port, user, password, false, false)
            {
            }

            /// <summary>
            /// fillEssentialInformation stamps the request with the service code before Process
            /// sends it. Process returns the server's reply as a plain OZMessage, and callers cast
            /// it to the response type that the code answers with. A refused request surfaces as
            /// OZAPIException, as the guest checks show.
            /// </summary>
            internal OZMessage Send(OZCPRequest request, Enum code)
            {
                fillEssentialInformation(request, code);
                return Process(request);
            }
        }

        /// <summary>
        /// A settings file in OZ_HOME/config for the length of a test; the earlier file (if any)
        /// comes back on Dispose.
        /// </summary>
        internal sealed class SettingsFile : IDisposable
        {
            /// <summary>
            /// Full path of the settings file, so a test can rewrite it mid-run (before a restart)
            /// or compare it with what the server reports and saves.
            /// </summary>
            internal readonly string Path;
            /// <summary>
            /// Text of the file as it was before the test; null means there was no file, which
            /// Dispose turns into a delete.
            /// </summary>
            private readonly string m_before;

            /// <param name="text">The file's text for the test; null keeps the present file (or none).</param>
            internal SettingsFile(string name, string text)
            {
                // BareServer.Home is the OZ_HOME the server reads its config folder from.
                Path = System.IO.Path.Combine(BareServer.Home, "config", name);
                // The earlier text is read before anything is written; otherwise Dispose would
                // restore the test's own text.
                m_before = File.Exists(Path) ? File.ReadAllText(Path) : null;
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                // With null text the present file stays untouched, so a test can append entries to
                // it (as the external-module test does with assembly.properties). The file is
                // still restored at the end.
                if (text != null)
                    File.WriteAllText(Path, text);
            }

            /// <summary>
            /// A using chain disposes in reverse order. When the SettingsFile is declared before
            /// the BareServer, the server has stopped by the time its file is put back.
            /// </summary>
            public void Dispose()
            {
                if (m_before == null)
                    File.Delete(Path);
                else
                    File.WriteAllText(Path, m_before);
            }
        }

        /// <summary>A fresh folder under OZ_HOME/logs for one test's log files.</summary>
        private static string LogFolder(string name)
        {
            // The folder also holds non-log files a test makes (licence, cache folders, mail
            // attachment). The name keeps tests apart.
            string folder = Path.Combine(BareServer.Home, "logs", name);
            // Leftovers from an earlier run are removed first. Otherwise an old server.log or .cah
            // file could satisfy an assertion that the current run should have earned.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string MonitorSettings(string file)
        {
            // Turns the monitor on and sends its log to the given file, with backslashes turned to
            // forward slashes in the path. The text ends with a newline so more lines can follow.
            return "MONITOR.Active=true\nMONITOR.File=" + file.Replace('\\', '/') + "\n";
        }

        private static string LogSettings(string folder, string more)
        {
            // A DEBUG rolling log at folder/server.log with 10MB files and two backups. The extra
            // text is appended as is, so each extra line must end in its own newline; for example,
            // more = "CONSOLE.Type=Stdout\n" adds one whole line.
            return "Priority=DEBUG\nROLLING_FILE.Type=RollingFile\nROLLING_FILE.File=" + folder.Replace('\\', '/')
                + "/server.log\nROLLING_FILE.MaxFileSize=10MB\nROLLING_FILE.MaxBackupIndex=2\n" + more;
        }

        /// <summary>
        /// Reads the whole stream as UTF-8. Disposing the StreamReader also closes the stream,
        /// including a wrapping GZipStream and the download it reads from.
        /// </summary>
        private static string ReadAll(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void MonitorGivesMemoryInfo()
        {
            using (BareServer server = new BareServer())
            {
                Monitor monitor = new Monitor("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // Free memory must be positive and no larger than the total; for example, Free 0
                // or Free above Total would both fail InRange.
                MemoryStatus memory = monitor.GetMemoryInfo();
                Assert.True(memory.TotalMemory > 0);
                Assert.InRange(memory.FreeMemory, 1, memory.TotalMemory);
            }
        }

        [Fact]
        public void MonitorGivesServerInfoAndVersions()
        {
            using (BareServer server = new BareServer())
            {
                Monitor monitor = new Monitor("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                OZServerInfo info = monitor.GetServerInfo();
                // (The OS name comes from kernel32 GetVersionEx: empty off Windows.)
                Assert.False(string.IsNullOrEmpty(info.ServerVersion));
                Assert.False(string.IsNullOrEmpty(info.FrameworkVersion));
            }
        }

        [Fact]
        public void MonitorDownloadsTheMonitorLog()
        {
            string file = Path.Combine(LogFolder("monitor-download"), "monitor.log");
            using (new SettingsFile("monitor.properties", MonitorSettings(file)))
            using (BareServer server = new BareServer())
            {
                Monitor monitor = new Monitor("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // A request is sent first so the monitor has a start and an end line to write
                // before the log is downloaded. "end" is padded with two spaces to the width of
                // "start" before the tab.
                monitor.GetServerInfo();
                string text = ReadAll(monitor.DownloadLog());
                Assert.Contains("start\t", text);
                Assert.Contains("end  \t", text);
            }
        }

        [Fact]
        public void SetLicenseRechecksAndRefusesWithoutALicence()
        {
            using (BareServer server = new BareServer())
            {
                // The bare server names no licence file: the check fails.
                AdminClient client = new AdminClient(server.Port, BareServer.Admin, BareServer.AdminPassword);
                // With no licence named, SET_LICENSE still answers normally, and the failure comes
                // back in LicenseError rather than as an exception.
                FrameworkResponseServerInfo response = (FrameworkResponseServerInfo)client.Send(new FrameworkRequestServerInfo(), OZFrameworkConst.SET_LICENSE);
                Assert.NotNull(response.LicenseError);

                // A licence file (as a standalone server names it) whose entry carries no valid
                // signature fails as well, and grants nothing.
                string file = Path.Combine(LogFolder("licence"), "ozlicense.xml");
                // A licence entry whose SIGNATURE value is expected not to verify; the test only
                // relies on its being refused.
                File.WriteAllText(file, "<?xml version=\"1.0\"?><OZLICENSE><LICENSE PRODUCT=\"OZ-SERVER-FRAMEWORK-.NET\" VERSION=\"1.0\" MAX-CLIENT=\"100\" SIGNATURE=\"AAAA\"/></OZLICENSE>");
                // LicenseInfo is process-wide static state. The finally block clears both the file
                // setting and the attributes so later tests in the same process see no licence.
                oz.script.LicenseInfo.Set(file, "OZ-SERVER-FRAMEWORK-.NET", "1.0");
                try
                {
                    response = (FrameworkResponseServerInfo)client.Send(new FrameworkRequestServerInfo(), OZFrameworkConst.SET_LICENSE);
                    Assert.Contains("OZ License Error", response.LicenseError);
                    // A failed check must leave LicenseAttributes empty, so nothing from the
                    // unsigned entry is granted.
                    Assert.Empty(oz.script.LicenseInfo.LicenseAttributes);
                }
                finally
                {
                    oz.script.LicenseInfo.Set(null, null, null);
                    oz.script.LicenseInfo.LicenseAttributes = null;
                }

                // A guest session is refused outright: the request throws instead of returning a
                // LicenseError.
                AdminClient guest = new AdminClient(server.Port, "guest", "guest");
                Assert.Throws<OZAPIException>(() => guest.Send(new FrameworkRequestServerInfo(), OZFrameworkConst.SET_LICENSE));
            }
        }

        [Fact]
        public void MonitorNeedsAnAdministrator()
        {
            using (BareServer server = new BareServer())
            {
                Monitor guest = new Monitor("127.0.0.1", server.Port, "guest", "guest", false, false);
                // Memory information is an administrator request, so the guest gets
                // OZAPIException. The next call shows the same session can still be served.
                Assert.Throws<OZAPIException>(() => guest.GetMemoryInfo());
                // Versions are open to every session.
                Assert.NotNull(guest.GetServerInfo());
            }
        }

        [Fact]
        public void ServiceCollectsGarbageAndRestarts()
        {
            // Target of the monitor log once the restart has re-read monitor.properties.
            string file = Path.Combine(LogFolder("restart"), "monitor.log");
            using (BareServer server = new BareServer())
            using (SettingsFile settings = new SettingsFile("monitor.properties", "MONITOR.Active=false\n"))
            {
                Service service = new Service("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                Monitor monitor = new Monitor("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                service.GarbageCollect();
                // No monitor log while the monitor is off.
                Assert.Throws<OZAPIException>(() => monitor.DownloadLog());

                // A restart reads the settings again; it takes place once the next connection
                // has been accepted. The stop requests get no reply, so the call ends with the
                // connection closing.
                File.WriteAllText(settings.Path, MonitorSettings(file));
                // Restart's requests get no reply, so the call ends when the server closes the
                // connection. That IOException is the expected outcome and is swallowed.
                try
                {
                    service.Restart();
                }
                catch (IOException)
                {
                }
                // The connection that sets the restart off is served while the server restarts
                // (OZServer's accept loop), so its answer is not checked; the next one meets the
                // restarted server.
                service.Ping();
                // The second ping must meet the restarted server and succeed.
                Assert.True(service.Ping());
                Assert.Contains("start\t", ReadAll(monitor.DownloadLog()));
            }
        }

        [Fact]
        public void LogConfigurationIsReadAndSet()
        {
            string folder = LogFolder("log-config");
            using (SettingsFile settings = new SettingsFile("log.properties", LogSettings(folder, "")))
            using (BareServer server = new BareServer())
            {
                Log log = new Log("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // GetConfiguration hands back log.properties exactly as it is on disk.
                Assert.Equal(File.ReadAllText(settings.Path), log.GetConfiguration());

                // The new text is saved as given, except that MaxHistory is kept within 0..1000.
                log.SetConfiguration(LogSettings(folder, "ROLLING_FILE.MaxHistory=5000\n"));
                string saved = log.GetConfiguration();
                // MaxHistory=5000 is stored as 1000, the top of its allowed range. The file on
                // disk then equals what the server reports.
                Assert.Contains("ROLLING_FILE.MaxHistory=1000", saved);
                Assert.Equal(saved, File.ReadAllText(settings.Path));
            }
        }

        [Fact]
        public void LogFilesAreListedDownloadedAndTailed()
        {
            string folder = LogFolder("log-files");
            using (new SettingsFile("log.properties", LogSettings(folder, "")))
            using (BareServer server = new BareServer())
            {
                Log log = new Log("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                string[] names = log.GetFileNames();
                // GetFileNames lists names only, without folders, so the rolling file is found as
                // "server.log".
                Assert.Contains("server.log", names);
                string whole = ReadAll(log.DownloadLog());
                Assert.Contains("ready to service", whole);
                // A named file comes gzip-compressed; names outside the log folder are refused.
                string one = ReadAll(new GZipStream(log.DownloadLog("server.log"), CompressionMode.Decompress));
                Assert.Contains("ready to service", one);
                // A relative path out of the log folder is refused, as is a name with no file
                // behind it.
                Assert.Throws<OZAPIException>(() => log.DownloadLog("../../config/log.properties"));
                Assert.Throws<OZAPIException>(() => log.DownloadLog("none.log"));

                // Tail: the first call (time -1) marks the end of the log, the next brings what
                // was written since.
                _Log_ tail = new _Log_("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // time and offset are passed by ref. Starting from -1 and 0, the first call marks
                // the current end of the log, and the updated values make the second call return
                // only lines written after it.
                long time = -1;
                int offset = 0;
                Assert.Contains("Start real time log request", ReadAll(tail.GetRecentLog(ref time, ref offset)));
                // A garbage collection writes a log line between the two tail calls, so the second
                // call has known text to return.
                new Service("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false).GarbageCollect();
                Assert.Contains("Garbage collection finished", ReadAll(tail.GetRecentLog(ref time, ref offset)));
            }
        }
            /// <summary>
            /// Minimal ICacheEntry that lets the test hand the cache manager a key and its bytes
            /// directly.
            /// </summary>
            private sealed class CacheEntry : ICacheEntry
        {
            public string CacheKey { get; set; }
            public byte[] CacheData { get; set; }
        }

        [Fact]
        public void CacheSettingsAreSetSavedAndReadBack()
        {
            // Slashes are normalised so the expected path matches the text the server reports
            // back.
            string folder = LogFolder("cache-settings").Replace('\\', '/');
            using (SettingsFile settings = new SettingsFile("cachemngr.properties", "CACHE_FILE_PATH=" + folder + "/disk\nDM_CACHE_FILE_PATH=" + folder + "/dm\n"))
            using (BareServer server = new BareServer())
            {
                Cache cache = new Cache("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                OZAttributeList config = cache.GetConfiguration();
                Assert.Equal(folder + "/disk", config["CACHE_FILE_PATH"]);

                // New keys added to the returned list go back with SetConfiguration. The ORDERS
                // prefix forms a per-alias cache setting.
                config["ORDERS.active"] = "true";
                config["ORDERS.diskCacheValidTime"] = "60";
                cache.SetConfiguration(config);

                OZAttributeList read = cache.GetConfiguration();
                // "true" comes back as "True": the server reports its parsed boolean, not the text
                // it was sent.
                Assert.Equal("True", read["ORDERS.active"]);
                Assert.Equal("60", read["ORDERS.diskCacheValidTime"]);
                // Unset values come back with their defaults.
                Assert.Equal("100", read["ORDERS.freeMemoryPercentage"]);
                // The set values are also saved in cachemngr.properties.
                Assert.Contains("ORDERS.diskCacheValidTime=60", File.ReadAllText(settings.Path));
            }
        }

        [Fact]
        public void CachedDataIsDeletedByKeyPrefix()
        {
            string folder = LogFolder("cache-delete").Replace('\\', '/');
            using (new SettingsFile("cachemngr.properties", "CACHE_FILE_PATH=" + folder + "/disk\nDM_CACHE_FILE_PATH=" + folder + "/dm\n"
                + "ORDERS.active=true\nORDERS.diskCacheValidTime=60\n"))
            using (BareServer server = new BareServer())
            {
                // The server caches a query result on disk (its data-module path does this; here
                // the cache manager is called in the server's process).
                // A cached data module begins with its type (DataModuleType.Normal = 1).
                CacheEntry entry = new CacheEntry { CacheKey = "ORDERS:select * from orders", CacheData = new byte[] { 0, 0, 0, 1, 7 } };
                // The cache manager of the server running in this process, reached without a
                // request.
                oz.framework.mid.OZCacheManager manager = zWjZ.CacheManager;
                // GetCacheData on an empty cache gives a miss; registering the entry with that
                // miss result stores it, and the next lookup hits.
                manager.RegisterCacheData(entry, manager.GetCacheData(entry));
                Assert.True(manager.GetCacheData(entry).CacheHit);
                // A disk-cached entry shows up as exactly one .cah file under CACHE_FILE_PATH.
                Assert.Single(Directory.GetFiles(folder + "/disk", "*.cah"));

                CacheImpl client = new CacheImpl("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // The delete matches by key prefix: "ORDERS:select" covers "ORDERS:select * from
                // orders". Both the in-memory entry and its .cah file must go.
                client.DeleteCachedData("ORDERS:select");
                Assert.False(manager.GetCacheData(entry).CacheHit);
                Assert.Empty(Directory.GetFiles(folder + "/disk", "*.cah"));

                CacheImpl guest = new CacheImpl("127.0.0.1", server.Port, "guest", "guest", false, false);
                // Deleting cached data is an administrator request; a guest is refused.
                Assert.Throws<OZAPIException>(() => guest.DeleteCachedData("ORDERS"));
            }
        }

        /// <summary>
        /// Pool settings for an alias. Items keys match the db.properties keys, and MaxConnections
        /// 3 is saved as maxconns=3.
        /// </summary>
        private static ConnectionPoolInfo PostgresPool(string alias)
        {
            ConnectionPoolInfo info = new ConnectionPoolInfo();
            info.Alias = alias;
            info.Vendor = "POSTGRESQL";
            info.MaxConnections = 3;
            info.Items["serverAddress"] = "127.0.0.1";
            info.Items["portNo"] = "5432";
            info.Items["dbName"] = "oztest";
            info.Items["user"] = "oz";
            info.Items["password"] = "oz";
            return info;
        }

        [Fact]
        public void ConnectionPoolsAreListedAddedSavedAndRemoved()
        {
            // One pool, admin_pg, with maxconns=2, so the test can tell the value read from the
            // file apart from the added pool's 3.
            using (SettingsFile settings = new SettingsFile("db.properties", "admin_pg.vendor=POSTGRESQL\nadmin_pg.serverAddress=127.0.0.1\nadmin_pg.portNo=5432\n"
                + "admin_pg.dbName=oztest\nadmin_pg.user=oz\nadmin_pg.password=oz\nadmin_pg.maxconns=2\n"))
            using (BareServer server = new BareServer())
            {
                oz.framework.api.ConnectionPool pools = new oz.framework.api.ConnectionPool("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                ConnectionPoolInfo[] infos = pools.GetPoolInfos();
                Assert.Equal(new[] { "admin_pg" }, Array.ConvertAll(infos, i => i.Alias));
                Assert.Equal(2, pools.GetPoolInfo("admin_pg").MaxConnections);

                // A connection taken from the pool shows in its status.
                var connection = zWjZ.ConnectionManager.GetConnectionByAlias("admin_pg");
                try
                {
                    ConnectionPoolStatus status = Assert.Single(pools.GetPoolStatuses());
                    Assert.Equal(oz.framework.db.Status.OK, status.Status);
                    Assert.Equal(1, status.CheckedOutConnectionCount);
                }
                finally
                {
                    // The connection goes back in finally so a failed assertion doesn't leave the
                    // pool one connection short.
                    zWjZ.ConnectionManager.FreeConnectionByAlias("admin_pg", connection);
                }

                pools.AddPool(PostgresPool("admin_pg2"));
                Assert.Equal("POSTGRESQL", pools.GetPoolInfo("admin_pg2").Vendor);
                // The added pool appears in the statuses next to admin_pg, giving two.
                Assert.Equal(2, pools.GetPoolStatuses().Length);
                pools.Save();
                // AddPool only changes the running server; Save writes the pools, including the
                // new one, to db.properties.
                Assert.Contains("admin_pg2.maxconns=3", File.ReadAllText(settings.Path));

                pools.RemovePool("admin_pg");
                pools.Save();
                Assert.Equal(new[] { "admin_pg2" }, Array.ConvertAll(pools.GetPoolInfos(), i => i.Alias));
                // The search text includes the dot so that lines of admin_pg2 don't match.
                Assert.DoesNotContain("admin_pg.", File.ReadAllText(settings.Path));
            }
        }

        [Fact]
        public void ConnectionPoolErrorsComeBackFromTheServer()
        {
            using (SettingsFile settings = new SettingsFile("db.properties", ""))
            using (BareServer server = new BareServer())
            {
                oz.framework.api.ConnectionPool pools = new oz.framework.api.ConnectionPool("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                pools.AddPool(PostgresPool("admin_dup"));
                // The same alias twice, an unknown alias, and a guest are refused.
                Assert.Throws<OZAPIException>(() => pools.AddPool(PostgresPool("ADMIN_DUP")));
                Assert.Throws<OZAPIException>(() => pools.GetPoolInfo("nosuchpool"));
                Assert.Throws<OZAPIException>(() => pools.RemovePool("nosuchpool"));
                oz.framework.api.ConnectionPool guest = new oz.framework.api.ConnectionPool("127.0.0.1", server.Port, "guest", "guest", false, false);
                Assert.Throws<OZAPIException>(() => guest.GetPoolInfos());
                // None of the refused requests changed anything: the only pool is still the one
                // added first.
                Assert.Single(pools.GetPoolInfos());
            }
        }
            /// <summary>
        /// A small SMTP sink on loopback: accepts every sender and recipient and keeps each
        /// message's text (headers and body as sent).
        /// </summary>
        internal sealed class SmtpSink : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system pick a free port; the constructor reads the chosen
            /// one back for the mail profiles.
            /// </summary>
            private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<string> m_messages = new List<string>();
            internal readonly int Port;

            internal SmtpSink()
            {
                m_listener.Start();
                Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
                // A background thread, so an accept loop still running doesn't keep the test
                // process alive.
                new Thread(Accept) { IsBackground = true }.Start();
            }

            private void Accept()
            {
                try
                {
                    while (true)
                    {
                        // Each client gets its own thread. Stop makes AcceptTcpClient throw, which
                        // ends the loop through the catch blocks below.
                        TcpClient client = m_listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private void Serve(TcpClient client)
            {
                using (client)
                using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    // The 220 greeting has to come first; the client waits for it before its first
                    // command.
                    writer.WriteLine("220 sink");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // The verb is the first four characters in upper case. For example, "mail
                        // FROM:<x>" gives "MAIL" and "ok" stays "OK"; anything but DATA and QUIT
                        // is answered 250.
                        string verb = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                        if (verb == "DATA")
                        {
                            writer.WriteLine("354 go on");
                            StringBuilder text = new StringBuilder();
                            // Message lines are kept until the lone "." that ends DATA, or until
                            // the connection closes.
                            while ((line = reader.ReadLine()) != null && line != ".")
                                text.AppendLine(line);
                            lock (m_messages)
                            {
                                // The message is added under the lock, and PulseAll wakes a
                                // WaitFor blocked on the same object.
                                m_messages.Add(text.ToString());
                                System.Threading.Monitor.PulseAll(m_messages);
                            }
                            writer.WriteLine("250 kept");
                        }
                        else if (verb == "QUIT")
                        {
                            writer.WriteLine("221 bye");
                            return;
                        }
                        else
                        {
                            writer.WriteLine("250 ok");
                        }
                    }
                }
            }

            /// <summary>The messages so far, once there are at least count of them (or 20 s).</summary>
            internal string[] WaitFor(int count)
            {
                lock (m_messages)
                {
                    // The loop waits in 500 ms slices until enough messages have arrived or 20
                    // seconds have passed. It then returns whatever it has, so a count assertion
                    // fails instead of hanging.
                    DateTime end = DateTime.Now.AddSeconds(20);
                    while (m_messages.Count < count && DateTime.Now < end)
                        System.Threading.Monitor.Wait(m_messages, 500);
                    return m_messages.ToArray();
                }
            }

            public void Dispose()
            {
                // Stopping the listener ends the accept thread. Connections already being served
                // end when their clients close.
                m_listener.Stop();
            }
        }

        /// <summary>
        /// An active profile that sends from and to fixed addresses through the sink's port on
        /// loopback. The prefix is put before each subject.
        /// </summary>
        private static NameValueCollection MailProfile(int port, string prefix)
        {
            NameValueCollection profile = new NameValueCollection();
            profile["active"] = "true";
            profile["fromSend"] = "server@oz.test";
            profile["toSend"] = "admin@oz.test";
            profile["SMTPServer"] = "127.0.0.1";
            profile["SMTPServerPort"] = port.ToString();
            profile["PrefixSubjectMessage"] = prefix;
            return profile;
        }

        [Fact]
        public void MailProfilesAreListedAddedModifiedAndRemoved()
        {
            using (SettingsFile settings = new SettingsFile("mail.properties", ""))
            using (BareServer server = new BareServer())
            {
                Mail mail = new Mail("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // The empty mail.properties written by SettingsFile means no profiles at start.
                Assert.Empty(mail.GetMailAliasNames());

                mail.AddAlias("alerts", MailProfile(2525, "[OZ]"));
                Assert.Equal(new[] { "alerts" }, mail.GetMailAliasNames());
                NameValueCollection read = mail.GetAliasConfig("alerts");
                Assert.Equal("2525", read["SMTPServerPort"]);
                // Unset keys are saved with their defaults.
                Assert.Equal("0", read["SendRetryCount"]);
                // AddAlias saves at once, with the alias name as the key prefix in
                // mail.properties.
                Assert.Contains("alerts.SMTPServer=127.0.0.1", File.ReadAllText(settings.Path));

                mail.ModifyAlias("alerts", "alerts", MailProfile(2526, "[OZ]"));
                Assert.Equal("2526", mail.GetAliasConfig("alerts")["SMTPServerPort"]);
                // Modifying with a new name renames the profile: "alerts" disappears and "ops"
                // replaces it.
                mail.ModifyAlias("alerts", "ops", MailProfile(2527, "[OPS]"));
                Assert.Equal(new[] { "ops" }, mail.GetMailAliasNames());
                Assert.Equal("[OPS]", mail.GetAliasConfig("ops")["PrefixSubjectMessage"]);

                // A second profile of the same name, an unknown one and a guest are refused.
                Assert.Throws<OZAPIException>(() => mail.AddAlias("ops", MailProfile(25, "")));
                // Removing the old name after the rename is refused, because no profile of that
                // name is left.
                Assert.Throws<OZAPIException>(() => mail.RemoveAlias("alerts"));
                Mail guest = new Mail("127.0.0.1", server.Port, "guest", "guest", false, false);
                Assert.Throws<OZAPIException>(() => guest.GetMailAliasNames());

                mail.RemoveAlias("ops");
                Assert.Empty(mail.GetMailAliasNames());
                // After the last removal, no "ops." key remains in the file.
                Assert.DoesNotContain("ops.", File.ReadAllText(settings.Path));
            }
        }

        [Fact]
        public void MailIsSentThroughAProfile()
        {
            string attachment = Path.Combine(LogFolder("mail-send"), "report.txt");
            File.WriteAllText(attachment, "attached report text");
            using (SmtpSink sink = new SmtpSink())
            using (new SettingsFile("mail.properties", ""))
            using (BareServer server = new BareServer())
            {
                Mail mail = new Mail("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                mail.AddAlias("reports", MailProfile(sink.Port, "[OZ]"));

                // SendSync returns only after the send, and true means the sink accepted the
                // message.
                Assert.True(mail.SendSync("reports", "kim@oz.test", "Kim", "lee@oz.test", "park@oz.test", null,
                    "Monthly report", "See the attachment.", false, attachment, "report.txt"));
                string message = Assert.Single(sink.WaitFor(1));
                // The profile's prefix and the subject are joined with one space.
                Assert.Contains("Subject: [OZ] Monthly report", message);
                Assert.Contains("kim@oz.test", message);
                Assert.Contains("park@oz.test", message);
                Assert.Contains("report.txt", message);

                // An inactive profile sends nothing.
                NameValueCollection off = MailProfile(sink.Port, "");
                off["active"] = "false";
                mail.ModifyAlias("reports", "reports", off);
                // An inactive profile makes SendSync return false.
                Assert.False(mail.SendSync("reports", "kim@oz.test", "Kim", "lee@oz.test", null, null, "No", "No", false, null, null));
            }
        }

        [Fact]
        public void AlertMailsGoOutOnStartFailedServiceAndStop()
        {
            string folder = LogFolder("alert-mail");
            using (SmtpSink sink = new SmtpSink())
            using (new SettingsFile("mail.properties", "alerts.active=true\nalerts.fromSend=server@oz.test\nalerts.toSend=admin@oz.test\n"
                + "alerts.SMTPServer=127.0.0.1\nalerts.SMTPServerPort=" + sink.Port + "\n"))
            using (new SettingsFile("log.properties", LogSettings(folder, "Mail.alias=alerts\nMail.FilterType=positive\nMail.FilterServiceCode="
                + (int)OZFrameworkConst.GET_MEMORYINFO + "\n")))
            using (SettingsFile assemblies = new SettingsFile("assembly.properties", null))
            {
                // Registers the EchoExternal class from this test assembly as external module
                // 30100, appended to the existing assembly entries.
                File.AppendAllText(assemblies.Path, "\n30100.filepath=" + typeof(EchoExternal).Assembly.Location + "\n30100.isexternalmodule=true\n"
                    + "30100.active=true\n30100.classname=" + typeof(EchoExternal).FullName + "\n");
                using (BareServer server = new BareServer())
                {
                    // The first mail is the start notice, sent as the server comes up.
                    Assert.Contains("OZ Server started.", sink.WaitFor(1)[0]);

                    // An external module's request and a protocol error pass the filter only when it names them.
                    Assert.Equal("30100:cba", UslTests.Exchange(server.Port, 30100, "abc"));
                    UslTests.Exchange(server.Port, 30200, "abc");

                    // A failed service whose code the positive filter names is mailed; others are not.
                    Monitor guest = new Monitor("127.0.0.1", server.Port, "guest", "guest", false, false);
                    // A request that succeeds sends no alert.
                    guest.GetServerInfo();
                    Assert.Throws<OZAPIException>(() => guest.GetMemoryInfo());
                    // The refused memory request is the second message, which also proves nothing
                    // came between it and the start notice. The alert names the log file.
                    string alert = sink.WaitFor(2)[1];
                    Assert.Contains("Service Code   : " + (int)OZFrameworkConst.GET_MEMORYINFO, alert);
                    Assert.Contains("server.log", alert);
                }
                // Read after the server is disposed: exactly three messages, the last being the
                // stop notice.
                string[] all = sink.WaitFor(3);
                Assert.Equal(3, all.Length);
                Assert.Contains("OZ Server stopped.", all[2]);
            }
        }
            /// <summary>
            /// Sends a property request under the given code. fill sets the request's fields first,
            /// and the reply is cast to FrameworkResponseProperties, the type these codes answer
            /// with.
            /// </summary>
            private static FrameworkResponseProperties Send(AdminClient client, OZFrameworkConst code, Action<FrameworkRequestProperties> fill = null)
        {
            FrameworkRequestProperties request = new FrameworkRequestProperties();
            if (fill != null)
                fill(request);
            return (FrameworkResponseProperties)client.Send(request, code);
        }

        private static OZAttributeList Attributes(params string[] pairs)
        {
            // Takes name, value pairs. For example, Attributes("a", "1", "b", "2") gives a=1 and
            // b=2, and no arguments give an empty list.
            OZAttributeList list = new OZAttributeList();
            for (int i = 0; i < pairs.Length; i += 2)
                list[pairs[i]] = pairs[i + 1];
            return list;
        }

        [Fact]
        public void PropertyGroupsAreSetSavedAndReadBack()
        {
            using (SettingsFile udl = new SettingsFile("ozudl.properties", ""))
            using (SettingsFile usl = new SettingsFile("uslmngr.properties", ""))
            using (SettingsFile policy = new SettingsFile("spmgr.properties", "user.multilogin=true\nuser.sessionTimeout=10000\n"))
            using (BareServer server = new BareServer())
            {
                AdminClient client = new AdminClient(server.Port, BareServer.Admin, BareServer.AdminPassword);

                // Each SET is checked twice: through the matching GET and in the file the server
                // saves.
                Send(client, OZFrameworkConst.SET_UDL_PROPERTY, r => r.Properties = Attributes("OZ_USER_DEFINED_LOG.Active", "false", "OZ_UDL_MONITOR.Active", "false"));
                Assert.Equal("false", Send(client, OZFrameworkConst.GET_UDL_PROPERTY).Properties["OZ_UDL_MONITOR.Active"]);
                Assert.Contains("OZ_UDL_MONITOR.Active=false", File.ReadAllText(udl.Path));

                Send(client, OZFrameworkConst.SET_USL_PROPERTY, r => r.Properties = Attributes("USL.Active", "false"));
                Assert.Equal("false", Send(client, OZFrameworkConst.GET_USL_PROPERTY).Properties["USL.Active"]);
                Assert.Contains("USL.Active=false", File.ReadAllText(usl.Path));

                IStringDictionary loaded = Send(client, OZFrameworkConst.SECURE_POLICY_LOAD).Properties;
                // SECURE_POLICY_LOAD reads the values from spmgr.properties as written before the
                // server started.
                Assert.Equal("10000", loaded["user.sessionTimeout"]);
                Send(client, OZFrameworkConst.SECURE_POLICY_SAVE, r => r.Properties = Attributes("user.multilogin", "true", "user.sessionTimeout", "20000"));
                Assert.Equal("20000", Send(client, OZFrameworkConst.SECURE_POLICY_LOAD).Properties["user.sessionTimeout"]);
                Assert.Contains("user.sessionTimeout=20000", File.ReadAllText(policy.Path));
            }
        }

        [Fact]
        public void NamedSettingsAreAddedModifiedAndRemoved()
        {
            using (SettingsFile sources = new SettingsFile("datasource.properties", ""))
            using (SettingsFile assemblies = new SettingsFile("assembly.properties", null))
            using (SettingsFile viewers = new SettingsFile("schedulerforhtml5svgviewer.properties", ""))
            using (BareServer server = new BareServer())
            {
                AdminClient client = new AdminClient(server.Port, BareServer.Admin, BareServer.AdminPassword);

                // Data sources: the vendors' keys, then one source added, renamed and removed.
                Assert.True(Send(client, OZFrameworkConst.GET_DATASOURCE_PROPERTY_LIST).Dictionary.Count > 0);
                Send(client, OZFrameworkConst.ADD_DATASOURCE, r => { r.DataSourceName = "sales"; r.DataSourceVendor = "POSTGRESQL"; r.Properties = Attributes("serverAddress", "127.0.0.1"); });
                // One MODIFY renames the source and changes its vendor and address together.
                Send(client, OZFrameworkConst.MODIFY_DATASOURCE, r => { r.DataSourceName = "sales"; r.ModifiedDataSourceName = "sales2"; r.DataSourceVendor = "MARIADB"; r.Properties = Attributes("serverAddress", "127.0.0.2"); });
                // The alias list maps each source name to its settings, where VENDOR holds the
                // vendor.
                IStringDictionary source = (IStringDictionary)Send(client, OZFrameworkConst.GET_DATASOURCE_ALIAS_LIST).Dictionary["sales2"];
                Assert.Equal("MARIADB", source["VENDOR"]);
                Assert.Equal("127.0.0.2", source["serverAddress"]);
                Assert.Contains("sales2.serverAddress=127.0.0.2", File.ReadAllText(sources.Path));
                Send(client, OZFrameworkConst.REMOVE_DATASOURCE, r => r.DataSourceName = "sales2");
                Assert.Empty(Send(client, OZFrameworkConst.GET_DATASOURCE_ALIAS_LIST).Dictionary);

                // External modules live among the assemblies, marked as such.
                Send(client, OZFrameworkConst.ADD_EXTERNAL_MODULE, r => { r.ExternalModuleName = "plugin"; r.Properties = Attributes("filepath", "%OZ_HOME%/plugin.dll"); });
                Send(client, OZFrameworkConst.MODIFY_EXTERNAL_MODULE, r => { r.ExternalModuleName = "plugin"; r.ModifiedExternalModuleName = "plugin2"; r.Properties = Attributes("filepath", "%OZ_HOME%/plugin2.dll"); });
                IDictionary modules = Send(client, OZFrameworkConst.GET_EXTERNAL_MODULE_LIST).Dictionary;
                Assert.Equal(new[] { "plugin2" }, modules.Keys.Cast<string>().ToArray());
                Assert.Contains("plugin2.", File.ReadAllText(assemblies.Path));
                Send(client, OZFrameworkConst.REMOVE_EXTERNAL_MODULE, r => r.ExternalModuleName = "plugin2");
                Assert.Empty(Send(client, OZFrameworkConst.GET_EXTERNAL_MODULE_LIST).Dictionary);
                // Removing the module left the entries already in assembly.properties, such as
                // Npgsql, in place.
                Assert.Contains("Npgsql.name=Npgsql", File.ReadAllText(assemblies.Path));

                // SVG viewer (HTML5 manager) aliases; one name starts with the other.
                Send(client, OZFrameworkConst.ADD_SVGVIEWER_ALIAS, r => { r.AliasName = "viewer"; r.Properties = Attributes("html5manager_ip", "127.0.0.1", "html5manager_port", "9521", "active", "false"); });
                Send(client, OZFrameworkConst.ADD_SVGVIEWER_ALIAS, r => { r.AliasName = "viewer2"; r.Properties = Attributes("html5manager_ip", "127.0.0.1", "html5manager_port", "9522", "active", "false"); });
                Send(client, OZFrameworkConst.MODIFY_SVGVIEWER_ALIAS, r => { r.AliasName = "viewer"; r.ModifiedAliasName = "viewer"; r.Properties = Attributes("html5manager_ip", "127.0.0.1", "html5manager_port", "9600", "active", "false"); });
                IStringDictionary viewer = (IStringDictionary)Send(client, OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST).Dictionary["viewer"];
                Assert.Equal("9600", viewer["html5manager_port"]);
                Assert.Contains("9600", File.ReadAllText(viewers.Path));
                Send(client, OZFrameworkConst.REMOVE_SVGVIEWER_ALIAS, r => r.AliasName = "viewer");
                IDictionary left = Send(client, OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST).Dictionary;
                Assert.Equal(new[] { "viewer2" }, left.Keys.Cast<string>().ToArray());
                Assert.Equal("9522", ((IStringDictionary)left["viewer2"])["html5manager_port"]);
                Send(client, OZFrameworkConst.REMOVE_SVGVIEWER_ALIAS, r => r.AliasName = "viewer2");
                Assert.Empty(Send(client, OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST).Dictionary);
            }
        }

        [Fact]
        public void PropertyRequestsRefuseGuestsAndUnknownNames()
        {
            using (new SettingsFile("datasource.properties", ""))
            using (BareServer server = new BareServer())
            {
                AdminClient client = new AdminClient(server.Port, BareServer.Admin, BareServer.AdminPassword);
                AdminClient guest = new AdminClient(server.Port, "guest", "guest");
                // Guests are refused property reads of both the UDL and the security-policy kind.
                Assert.Throws<OZAPIException>(() => Send(guest, OZFrameworkConst.GET_UDL_PROPERTY));
                Assert.Throws<OZAPIException>(() => Send(guest, OZFrameworkConst.SECURE_POLICY_LOAD));
                Assert.Throws<OZAPIException>(() => Send(client, OZFrameworkConst.REMOVE_DATASOURCE, r => r.DataSourceName = "nosuchsource"));
                Send(client, OZFrameworkConst.ADD_DATASOURCE, r => { r.DataSourceName = "sales"; r.DataSourceVendor = "POSTGRESQL"; r.Properties = Attributes(); });
                // The same data source name added twice is refused the second time.
                Assert.Throws<OZAPIException>(() => Send(client, OZFrameworkConst.ADD_DATASOURCE, r => { r.DataSourceName = "sales"; r.DataSourceVendor = "POSTGRESQL"; r.Properties = Attributes(); }));
            }
        }
            [Fact]
        public void MonitorLogIsAdministeredAndHoldsEachRequest()
        {
            string folder = LogFolder("monitor-admin");
            string file = Path.Combine(folder, "monitor.log");
            using (SettingsFile settings = new SettingsFile("monitor.properties", MonitorSettings(file)))
            using (BareServer server = new BareServer())
            {
                AdminClient client = new AdminClient(server.Port, BareServer.Admin, BareServer.AdminPassword);
                FrameworkResponseMonitorLog config = (FrameworkResponseMonitorLog)client.Send(new FrameworkRequestMonitorLog(), OZFrameworkConst.GET_CONFIG);
                // GET_CONFIG returns monitor.properties as its raw text.
                Assert.Equal(File.ReadAllText(settings.Path), config.Properties);

                // Each request leaves a start line and an end line: tab-separated, the end line
                // with the service code, status, parameters and client address.
                new oz.framework.api.ConnectionPool("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false).GetPoolInfos();
                FrameworkResponseMonitorLog list = (FrameworkResponseMonitorLog)client.Send(new FrameworkRequestMonitorLog(), OZFrameworkConst.GET_LOG_LIST);
                Assert.Equal(new[] { "monitor.log" }, list.LogFileList);
                FrameworkRequestMonitorLog get = new FrameworkRequestMonitorLog();
                get.FileName = "monitor.log";
                string text = ReadAll(new GZipStream(((FrameworkResponseMonitorLog)client.Send(get, OZFrameworkConst.GET_LOG_FILE)).Data, CompressionMode.Decompress));
                // The end line carries the service code between tabs. Matching "\tcode\t" keeps
                // the code from being found inside another number.
                string end = Array.Find(text.Split('\n'), l => l.StartsWith("end") && l.Contains("\t" + (int)OZFrameworkConst.GET_POOL_INFO_LIST + "\t"));
                Assert.NotNull(end);
                Assert.Contains("127.0.0.1", end);

                // A new configuration applies at once: the next lines go to the new file.
                string other = Path.Combine(folder, "monitor2.log");
                FrameworkRequestMonitorLog set = new FrameworkRequestMonitorLog();
                set.Properties = MonitorSettings(other);
                // CONFIGURE_STRING saves the new text and switches the monitor to the new file
                // right away.
                client.Send(set, OZFrameworkConst.CONFIGURE_STRING);
                Assert.Contains("monitor2.log", File.ReadAllText(settings.Path));
                FrameworkRequestMonitorLog tail = new FrameworkRequestMonitorLog();
                tail.LastModifiedTime = -1;
                // Any request after the switch writes its start line to monitor2.log; the answer
                // itself is not used.
                client.Send(tail, OZFrameworkConst.GET_RECENT_LOG);
                Assert.Contains("start\t", File.ReadAllText(other));
            }
        }

        [Fact]
        public void DataBindSettingsAreSetSavedAndReadBack()
        {
            using (SettingsFile settings = new SettingsFile("databind.properties", ""))
            using (BareServer server = new BareServer())
            {
                DataBind bind = new DataBind("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // With an empty databind.properties, the fetch size comes back as 4096.
                Assert.Equal("4096", bind.GetConfiguration()["ConcurrentFetchSize"]);

                // A fetch size under 256 is raised to 256, a negative first row becomes 0.
                bind.SetConfiguration(Attributes("ConcurrentFetchSize", "100", "ConcurrentFirstRow", "-5"));
                OZAttributeList read = bind.GetConfiguration();
                // 100 is raised to 256 and -5 becomes 0, and the saved file holds the raised
                // value.
                Assert.Equal("256", read["ConcurrentFetchSize"]);
                Assert.Equal("0", read["ConcurrentFirstRow"]);
                Assert.Contains("ConcurrentFetchSize=256", File.ReadAllText(settings.Path));

                DataBind guest = new DataBind("127.0.0.1", server.Port, "guest", "guest", false, false);
                Assert.Throws<OZAPIException>(() => guest.GetConfiguration());
            }
        }

        [Fact]
        public void EncryptedSettingOpensAConnectionPool()
        {
            string encrypted;
            // Encrypt keeps the key but renames it with a _encrypted suffix and hides the value,
            // so "=oz" must not appear.
            Assert.True(Encryption.Encrypt("admin_enc.password=oz", out encrypted));
            Assert.StartsWith("admin_enc.password_encrypted=", encrypted);
            Assert.DoesNotContain("=oz", encrypted);
            // Text without a key prefix, such as "no-namespace", cannot be encrypted; Encrypt
            // returns false and the out string is set instead.
            Assert.False(Encryption.Encrypt("no-namespace", out string error));

            using (new SettingsFile("db.properties", "admin_enc.vendor=POSTGRESQL\nadmin_enc.serverAddress=127.0.0.1\nadmin_enc.portNo=5432\n"
                + "admin_enc.dbName=oztest\nadmin_enc.user=oz\n" + encrypted + "\n"))
            using (BareServer server = new BareServer())
            {
                // The server decrypts the password when it opens the pool, so getting a connection
                // proves the encrypted line was understood.
                var connection = zWjZ.ConnectionManager.GetConnectionByAlias("admin_enc");
                Assert.NotNull(connection);
                zWjZ.ConnectionManager.FreeConnectionByAlias("admin_enc", connection);
            }
        }

        [Fact]
        public void ServerLogRollsBySize()
        {
            string folder = LogFolder("rolling-size");
            // With 2KB files and two backups, the test expects start-up at DEBUG to fill the log
            // past both backups.
            using (new SettingsFile("log.properties", "Priority=DEBUG\nROLLING_FILE.Type=RollingFile\nROLLING_FILE.File=" + folder.Replace('\\', '/')
                + "/server.log\nROLLING_FILE.MaxFileSize=2KB\nROLLING_FILE.MaxBackupIndex=2\n"))
            using (BareServer server = new BareServer())
            {
                // Exactly three files, so older backups beyond index 2 were not kept.
                Assert.Equal(new[] { "server.log", "server.log.1", "server.log.2" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray());
                // A rolled backup lies between 1 and 4 KB, around the 2KB limit.
                Assert.InRange(new FileInfo(Path.Combine(folder, "server.log.1")).Length, 1024, 4096);
                // Lines: time, [thread], level, logger - message.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d{3} \[[^\]]+\] (DEBUG|INFO|WARN|ERROR) \S+ - ", File.ReadAllText(Path.Combine(folder, "server.log.1")));
            }
        }

        private static string DailySettings(string folder, int maxHistory)
        {
            // A daily rolling log that appends to server.log at INFO. MaxHistory is the number of
            // days kept.
            return "Priority=INFO\nROLLING_FILE.Type=DailyRollingFile\nROLLING_FILE.Append=true\nROLLING_FILE.File=" + folder.Replace('\\', '/')
                + "/server.log\nROLLING_FILE.MaxHistory=" + maxHistory + "\n";
        }

        /// <summary>A file in the folder last written the given number of days ago.</summary>
        private static string OldFile(string folder, string name, int days, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            DateTime then = DateTime.Now.AddDays(-days);
            // Both creation and write times are set back, so the file counts as that many days old
            // whichever time the server reads.
            File.SetCreationTime(path, then);
            File.SetLastWriteTime(path, then);
            return path;
        }

        [Fact]
        public void DailyServerLogRollsOverYesterdaysFile()
        {
            string folder = LogFolder("rolling-daily");
            // server.log dated yesterday must be rolled at start.
            OldFile(folder, "server.log", 1, "yesterday's line\n");
            using (new SettingsFile("log.properties", DailySettings(folder, 0)))
            using (BareServer server = new BareServer())
            {
                // A rolled file takes the name server.log-. plus the date of the day it belonged
                // to, here yesterday's.
                string rolled = Path.Combine(folder, "server.log-." + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
                Assert.Equal("yesterday's line\n", File.ReadAllText(rolled));
                Assert.Contains("ready to service", File.ReadAllText(Path.Combine(folder, "server.log")));
            }
        }

        [Fact]
        public void DailyRollingCleansFilesOlderThanTheHistory()
        {
            string folder = LogFolder("rolling-history");
            // With MaxHistory 3, the 10-day-old rolled file must be deleted. monitor.log is just
            // as old but is not a server.log file, so it must stay, and the 2-day-old log is
            // rolled and kept.
            OldFile(folder, "server.log", 2, "two days ago\n");
            string old = OldFile(folder, "server.log-.old", 10, "ten days ago\n");
            string monitor = OldFile(folder, "monitor.log", 10, "kept\n");
            using (new SettingsFile("log.properties", DailySettings(folder, 3)))
            using (BareServer server = new BareServer())
            {
                // The cleaner runs on its own thread after the roll.
                for (int i = 0; i < 50 && File.Exists(old); i++)
                    Thread.Sleep(100);
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(monitor));
                Assert.True(File.Exists(Path.Combine(folder, "server.log-." + DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"))));
            }
        }

        [Fact]
        public void ConsoleWriterFollowsTheSettings()
        {
            string folder = LogFolder("console");
            // Console.Out is process-wide, so the original writer is kept and put back in finally,
            // even when a server start throws.
            TextWriter before = Console.Out;
            try
            {
                // The server is started and stopped once with the console writer and once without
                // it. The start text must appear in the captured output only in the first case.
                foreach (bool console in new[] { true, false })
                {
                    StringWriter output = new StringWriter();
                    Console.SetOut(output);
                    using (new SettingsFile("log.properties", LogSettings(folder, console ? "CONSOLE.Type=Stdout\n" : "")))
                    using (BareServer server = new BareServer())
                    {
                    }
                    // Restored before the assertion so a failure is reported on the real console.
                    Console.SetOut(before);
                    Assert.Equal(console, output.ToString().Contains("ready to service"));
                }
            }
            finally
            {
                Console.SetOut(before);
            }
        }

        [Fact]
        public void UserDefinedMonitorLoggerGetsEachRequest()
        {
            // The recorder's state is static and outlives a test, so it is cleared before this
            // server starts.
            UdlMonitorRecorder.Reset();
            using (new SettingsFile("ozudl.properties", "OZ_UDL_MONITOR.Active=true\nOZ_UDL_MONITOR.Class=" + typeof(UdlMonitorRecorder).FullName + "\n"))
            using (BareServer server = new BareServer())
            {
                // Initialised with a connection from its pool.
                Assert.True(UdlMonitorRecorder.InitializedWithConnection);
                new Service("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false).GarbageCollect();
                // Waits for the garbage collection request's end target, then checks it carries
                // the loopback client address.
                oz.udl.IMonitorLogTarget end = UdlMonitorRecorder.WaitForEnd((int)OZFrameworkConst.GARBAGE_COLLECT);
                Assert.NotNull(end);
                Assert.Equal("127.0.0.1", end.IPAddress);
            }
        }
            [Fact]
        public void ModuleCodesReachTheServersExporter()
        {
            // (The server blanks error texts for its clients; its log keeps them.)
            string folder = LogFolder("module");
            using (new SettingsFile("log.properties", LogSettings(folder, "")))
            using (BareServer server = new BareServer())
            {
                Module module = new Module("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
                // Each of these is one request to the exporter the server keeps for this client.
                module.MemoAllowed = true;
                module.Password = "secret";
                module.AddParameter("connection.pcount", "0");
                module.AddApplicationParameter("applet.mode", "viewer");
                module.AddODIParameter("orders", "year", "2024");
                module.RedirectODIPath("orders", "/sales");

                // No report registered yet: the package is refused by the server.
                string log = Path.Combine(folder, "server.log");
                // With no report added, GetOZD is refused. The reason is only in the server log,
                // because the client's error text is blanked.
                Assert.Throws<OZAPIException>(() => module.GetOZD());
                Assert.Contains("No report entry is registered", File.ReadAllText(log));

                // Once a report is registered the server goes on to fetch its form, which this
                // repository does not hold.
                IReportInfo report = module.AddReport("monthly.ozr", "/sales", "Monthly");
                // AddReport returns the entry it registered, with the item name it was given.
                Assert.Equal("monthly.ozr", report.ItemName);
                Assert.Throws<OZAPIException>(() => module.GetOZD());
                // With a report registered, the request gets as far as fetching the report's form.
                // The stack trace in the log shows where it failed.
                Assert.Contains("at ReportExporter.getForm", File.ReadAllText(log));
            }
        }
    }

    /// <summary>
    /// A user-defined monitor logger (OZ_UDL_MONITOR.Class) that keeps what it is handed.
    /// </summary>
    public sealed class UdlMonitorRecorder : oz.udl.IUserDefinedLogger
    {
        /// <summary>
        /// Targets handed over by the server, shared between the server's threads and the test. The
        /// list is also the lock object and the signal for WaitFor.
        /// </summary>
        private static readonly List<oz.udl.IMonitorLogTarget> s_targets = new List<oz.udl.IMonitorLogTarget>();
        /// <summary>
        /// Set by Init; true only when the server passed a connection.
        /// </summary>
        internal static bool InitializedWithConnection;

        internal static void Reset()
        {
            lock (s_targets)
            {
                s_targets.Clear();
                InitializedWithConnection = false;
            }
        }

        /// <summary>
        /// Pool alias the server takes the connection for Init and Trace from.
        /// </summary>
        public string DbAlias { get { return "oztest_pg"; } }

        public void Init(OZConnection con, oz.framework.log.OZLog log)
        {
            InitializedWithConnection = con != null;
        }

        public void Trace(oz.udl.IUserDefinedLogTarget target, OZConnection con, oz.framework.log.OZLog log)
        {
            lock (s_targets)
            {
                // Targets arrive as the general interface, and this recorder keeps them as monitor
                // targets. PulseAll wakes a WaitFor blocked on the list.
                s_targets.Add((oz.udl.IMonitorLogTarget)target);
                System.Threading.Monitor.PulseAll(s_targets);
            }
        }

        /// <summary>The end-of-request target of the given service code (or null after 10 s).</summary>
        internal static oz.udl.IMonitorLogTarget WaitForEnd(int serviceCode)
        {
            lock (s_targets)
            {
                // The test checks again on every pulse, or every 200 ms, for the end target with
                // the given code. After 10 seconds it returns null, which the caller's NotNull
                // check reports.
                DateTime until = DateTime.Now.AddSeconds(10);
                while (true)
                {
                    oz.udl.IMonitorLogTarget found = s_targets.Find(t => t.ServiceCode == serviceCode && t.Mark.StartsWith("end"));
                    if (found != null || DateTime.Now > until)
                        return found;
                    System.Threading.Monitor.Wait(s_targets, 200);
                }
            }
        }
    }
}
