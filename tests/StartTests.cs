/*
 * Start-up tests for the bare server. Each test starts a server in one of three ways: in-process
 * through a loader, through the BareServer helper, or as a child process under mono. It then
 * probes the server from outside with sockets, the Service client, hand-built protocol frames or
 * HTTP. A stop is checked by BareServer.Accepts turning false. The two child-process tests read
 * the child's standard output to learn when it listens or why it ended.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using com.jaltalin.bareserver.dotnet;
using oz.framework.api;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.cp.message.repository;
using oz.framework.errorcode;
using oz.server;
using Xunit;

namespace tests
{
    public class StartTests
    {
        [Fact]
        public void BareServerTakesTheNextFreePortAndStops()
        {
            // Occupy a port the helper reports as free, so the loader below finds it already
            // taken.
            int taken = BareServer.FreePort();
            TcpListener occupant = new TcpListener(IPAddress.Loopback, taken);
            occupant.Start();
            try
            {
                OZBareServerLoader80 loader = new OZBareServerLoader80();
                int port = taken;
                // Start takes the occupied port by ref. As the assertions expect, it writes back a
                // higher port that it actually bound.
                loader.Start(ref port, true);
                try
                {
                    Assert.True(port > taken);
                    Assert.True(BareServer.Accepts(port));
                }
                finally
                {
                    // Stopping in finally keeps a failed assertion from leaving the server on its
                    // port. The refusal checked next shows the stop has finished by the time this
                    // call returns.
                    oz.server.OZServer.StopBareServer();
                }
                Assert.False(BareServer.Accepts(port));
            }
            finally
            {
                // The occupant is released only after the server it pushed aside has stopped.
                occupant.Stop();
            }
        }

        [Fact]
        public void BareRepositoryRootCanBeChanged()
        {
            // A fresh directory name per run. The trailing slash is part of the value, because the
            // getter must return exactly the string that was set.
            string root = Path.Combine(Path.GetTempPath(), "oz-root-" + Guid.NewGuid().ToString("N")) + "/";
            using (BareServer server = new BareServer())
            {
                // The helper's loader is cast to the repository interface, and the test depends on
                // the cast succeeding.
                IManipulateRepository repository = (IManipulateRepository)server.Loader;
                // The previous root is kept so finally can restore it for later tests.
                string before = repository.GetBareRepositoryRoot();
                repository.SetBareRepositoryRoot(root);
                try
                {
                    Assert.Equal(root, repository.GetBareRepositoryRoot());
                    // A guest ping shows the server still answers with the new root in place.
                    Assert.True(new Service("127.0.0.1", server.Port, "guest", "guest", false, false).Ping());
                }
                finally
                {
                    repository.SetBareRepositoryRoot(before);
                }
            }
        }

        [Fact]
        public void ServiceClientPingsCountsHandlersAndStopsTheServer()
        {
            // No Dispose: the server is stopped through the protocol, not by the host.
            BareServer server = new BareServer();
            // Administrator credentials, because Stop is refused to other users, as
            // StopNeedsAnAdministrator shows.
            Service service = new Service("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
            Assert.True(service.Ping());
            // The handler of the Ping's connection may still be ending: count again until it has.
            int count = service.GetHandlerCount();
            // Polls every 100 ms for up to ten seconds and stops as soon as the count is 1.
            for (DateTime end = DateTime.Now.AddSeconds(10); count != 1 && DateTime.Now < end; count = service.GetHandlerCount())
                System.Threading.Thread.Sleep(100);
            Assert.Equal(1, count);

            try
            {
                service.Stop();
            }
            catch (Exception)
            {
                // The stop reply carries no protocol header; the connection just closes.
            }
            // After Stop the port refuses connections, and a new Ping returns false rather than
            // throwing.
            Assert.False(BareServer.Accepts(server.Port));
            Assert.False(service.Ping());
        }

        [Fact]
        public void StopNeedsAnAdministrator()
        {
            using (BareServer server = new BareServer())
            {
                Service guest = new Service("127.0.0.1", server.Port, "guest", "guest", false, false);
                // A guest's Stop throws OZAPIException and leaves the server running, which the
                // following Ping proves.
                Assert.Throws<OZAPIException>(() => guest.Stop());
                Assert.True(guest.Ping());
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheServerError()
        {
            using (BareServer server = new BareServer())
            {
                // With the fourth argument true, the constructor itself throws on the wrong
                // password; the other tests pass false there.
                OZAPIException refused = Assert.Throws<OZAPIException>(() => new Service("127.0.0.1", server.Port, BareServer.Admin, "wrong", true, false));

                // The same refusal on the wire: protocol version, then the error message with its
                // code. The client API hands on the server's message.
                OZRepositoryRequestUserLogin login = new OZRepositoryRequestUserLogin();
                login.Environment.UserName = BareServer.Admin;
                login.Environment.Password = "wrong";
                // The login message is built by hand with the login code, so its reply can be read
                // field by field.
                login.MessageCode = (int)OZRepositoryMessage.LOGIN_TO_SERVER;
                using (TcpClient client = new TcpClient("127.0.0.1", server.Port))
                {
                    OZDataStream stream = new OZDataStream(client.GetStream());
                    // Each connection opens with the protocol version int, and then the message
                    // writes itself. Flush sends both before any read.
                    stream.WriteInt((int)OZFrameworkConst.OZOLAP_CP_VERSION);
                    login.Write(stream);
                    stream.Flush();

                    // The reply repeats the version, then names its message class by full type
                    // name, which decides how the rest is read.
                    Assert.Equal((int)OZFrameworkConst.OZOLAP_CP_VERSION, stream.ReadInt());
                    Assert.Equal(typeof(OZCPExceptionMessage).FullName, stream.ReadString());
                    OZCPExceptionMessage error = new OZCPExceptionMessage();
                    error.Read(stream);
                    Assert.Equal(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, error.Code);
                    // The client exception carries the same text the server put in its error
                    // message.
                    Assert.Equal(error.Message, refused.Message);
                }
            }
        }

        [Fact]
        public void HostExampleStartsTheBareHttpServer()
        {
            // As README's Start section says: BareHost <port> 80 -DoBareHttpServer, then a file
            // of the home's viewer folder fetched over HTTP; end of input stops the host.
            Directory.CreateDirectory(Path.Combine(BareServer.Home, "viewer"));
            // A known file in the home's viewer folder, fetched back later to prove the HTTP mode
            // serves that folder.
            File.WriteAllText(Path.Combine(BareServer.Home, "viewer", "host.html"), "<html>host</html>");
            // Runs BareHost.exe under mono with a free port, 80 and the HTTP switch.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(BareServer.Home, "BareHost.exe") + "\" " + BareServer.FreePort() + " 80 -DoBareHttpServer");
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = BareServer.Home;
            using (Process host = Process.Start(start))
            {
                string line;
                // Skips output until the listening line; what follows the prefix is the host:port
                // used for the URL. A null line means the host ended first, which the next assert
                // catches.
                while ((line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("OZ bare server listening on "))
                {
                }
                Assert.NotNull(line);
                using (WebClient client = new WebClient())
                {
                    Assert.Equal("<html>host</html>", client.DownloadString("http://" + line.Substring("OZ bare server listening on ".Length) + "/host.html"));
                }
                // Closing standard input tells the host to end. Its remaining output is drained so
                // a full pipe cannot hold it up before WaitForExit.
                host.StandardInput.Close();
                host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(60000));
            }
        }

        [Fact]
        public void StandaloneServerRefusesToStartWithoutALicence()
        {
            // The server home beside oz.exe holds no licence file. The daemon checks the licence
            // before it opens its port, logs the licence exception and ends. (At the default
            // secure level the exception text itself is blanked.)
            string exe = Path.Combine(BareServer.Home, "oz.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = BareServer.Home;
            using (Process server = Process.Start(start))
            {
                // ReadToEnd returns only when the child closes its output, so the exit wait after
                // it should be short.
                string output = server.StandardOutput.ReadToEnd();
                Assert.True(server.WaitForExit(60000));
                // The log must name the licence handler and the exception type, and the ready
                // message must never appear.
                Assert.Contains("LicenseHandler - OZLicenseCheckException", output);
                Assert.DoesNotContain("ready to service", output);
            }
        }
    }
}
