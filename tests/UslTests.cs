using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using oz.external;
using oz.framework.api;
using oz.framework.cp.io;
using oz.framework.log;
using oz.usl;
using oz.util;
using Xunit;

namespace tests
{
    /// <summary>
    /// A stream that XORs every byte with one key both ways; the USL plug-in pair below wraps the
    /// wire in it.
    /// </summary>
    internal sealed class XorStream : Stream
    {
        internal const byte Key = 0x5A;
        internal static int Wrapped;
        private readonly Stream m_base;

        internal XorStream(Stream baseStream)
        {
            m_base = baseStream;
            Interlocked.Increment(ref Wrapped);
        }

        public override bool CanRead { get { return m_base.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return m_base.CanWrite; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { m_base.Flush(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int n = m_base.Read(buffer, offset, count);
            for (int i = 0; i < n; i++)
                buffer[offset + i] ^= Key;
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            byte[] b = new byte[count];
            for (int i = 0; i < count; i++)
                b[i] = (byte)(buffer[offset + i] ^ Key);
            m_base.Write(b, 0, count);
        }
    }

    /// <summary>Server half of the test USL plug-in (named in uslmngr.properties).</summary>
    public sealed class XorUSLServer : OZUSLServer
    {
        public override Stream CreateSecureInputStream(Stream input) { return new XorStream(input); }
        public override Stream CreateSecureOutputStream(Stream output) { return new XorStream(output); }
    }

    /// <summary>Client half: the server names "tests.XorUSL", the client loads "tests.XorUSLAPI".</summary>
    public sealed class XorUSLAPI : OZUSLClient
    {
        public override OZDataStream CreateSecureInputStream(OZDataStream input, OZAttributeList parameters)
        {
            return new OZDataStream(new XorStream(input.BaseStream));
        }

        public override OZDataStream CreateSecureOutputStream(OZDataStream output, OZAttributeList parameters)
        {
            return new OZDataStream(new XorStream(output.BaseStream));
        }
    }

    /// <summary>
    /// Test external module, registered under alias "30100" in assembly.properties: answers a
    /// request of protocol version 30100 with the reversed line it was sent.
    /// </summary>
    public sealed class EchoExternal : IExternal
    {
        public OZLog Logger { set { } }
        public void Init() { }
        public void Release() { }

        public bool HandleMessage(int version, Socket socket, IStringDictionary @params)
        {
            using (NetworkStream ns = new NetworkStream(socket, false))
            {
                StreamReader reader = new StreamReader(ns);
                string line = reader.ReadLine();
                char[] c = line.ToCharArray();
                Array.Reverse(c);
                byte[] reply = System.Text.Encoding.UTF8.GetBytes(version + ":" + new string(c) + "\n");
                ns.Write(reply, 0, reply.Length);
                ns.Flush();
            }
            return true;
        }

        public bool HandleMessage(int version, HttpContext context, IStringDictionary @params)
        {
            return false;
        }
    }

    /// <summary>
    /// User security logic (USL 3.0) and external modules: plug-ins from this assembly named in
    /// the server's settings, driven over the socket.
    /// </summary>
    public class UslTests : IDisposable
    {
        /// <summary>
        /// The client keeps the negotiated plug-in per server address for the process; dropped
        /// after each test so a later server on the same port is not spoken to through it.
        /// </summary>
        public void Dispose()
        {
            lock (ServerConnector.ConnectionInfoTable.SyncRoot)
            {
                foreach (object key in new System.Collections.ArrayList(ServerConnector.ConnectionInfoTable.Keys))
                {
                    if (key is string && ((string)key).StartsWith("USL:"))
                        ServerConnector.ConnectionInfoTable.Remove(key);
                }
            }
        }

        private static string UslSettings(string serverClass)
        {
            return "UseUserSecurityLogicVer30=true\n"
                + "OZDefault_SERVER=" + serverClass + "\n"
                + "OZDefault_CLIENT=tests.XorUSL\n";
        }

        [Fact]
        public void ServiceAndRepositoryCallsRunThroughTheUslPlugins()
        {
            using (new AdminTests.SettingsFile("uslmngr.properties", UslSettings(typeof(XorUSLServer).FullName)))
            using (BareServer server = new BareServer())
            {
                Service service = new Service("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, true);
                int before = XorStream.Wrapped;
                Assert.True(service.Ping());
                Assert.True(service.GetHandlerCount() >= 1);
                // Each request wraps the client's and the server's input and output in the plug-ins.
                Assert.Equal(8, XorStream.Wrapped - before);

                Repository repository = new Repository("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, true);
                Assert.True(repository.GetUserID(BareServer.Admin) >= 0);
            }
        }

        /// <summary>
        /// The plug-ins of the nearest category above the report win over OZDefault_*; the
        /// negotiated pair then serves every connector to that server.
        /// </summary>
        [Fact]
        public void CategoryPathPicksItsPluginsOverTheDefault()
        {
            string settings = "UseUserSecurityLogicVer30=true\n"
                + "OZDefault_SERVER=tests.NoSuchUSLServer\n"
                + "OZDefault_CLIENT=tests.XorUSL\n"
                + "category.[/reports]_SERVER=" + typeof(XorUSLServer).FullName + "\n"
                + "category.[/reports]_CLIENT=tests.XorUSL\n";
            using (new AdminTests.SettingsFile("uslmngr.properties", settings))
            using (BareServer server = new BareServer())
            {
                AdminTests.AdminClient client = new AdminTests.AdminClient(server.Port, BareServer.Admin, BareServer.AdminPassword);
                Assert.True(client.USE_USL());
                client.GetUSL("sales.ozr", "/reports/monthly");

                Service service = new Service("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, true);
                int before = XorStream.Wrapped;
                Assert.True(service.GetHandlerCount() >= 1);
                Assert.Equal(4, XorStream.Wrapped - before);
            }
        }

        [Fact]
        public void UnknownServerPluginComesBackAsTheServersUslError()
        {
            // The client message level MIDDLE lets the server's message through to the client.
            using (new AdminTests.SettingsFile("spmgr.properties", "client_message_secure_level=MIDDLE\n"))
            using (new AdminTests.SettingsFile("uslmngr.properties", UslSettings("tests.NoSuchUSLServer")))
            using (BareServer server = new BareServer())
            {
                OZAPIException e = Assert.Throws<OZAPIException>(() =>
                    new Service("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, true).GetHandlerCount());
                Assert.Contains("plugging user security logic[tests.NoSuchUSLServer] failed", e.Message);
            }
        }

        [Fact]
        public void ExternalModuleAnswersItsProtocolVersion()
        {
            string settings = "30100.filepath=" + typeof(EchoExternal).Assembly.Location + "\n"
                + "30100.isexternalmodule=true\n"
                + "30100.active=true\n"
                + "30100.classname=" + typeof(EchoExternal).FullName + "\n";
            using (AdminTests.SettingsFile file = new AdminTests.SettingsFile("assembly.properties", null))
            {
                File.AppendAllText(file.Path, "\n" + settings);
                using (BareServer server = new BareServer())
                {
                    Assert.Equal("30100:cba", Exchange(server.Port, 30100, "abc"));

                    // A version in the external range with no module is the framework's protocol error.
                    string reply = Exchange(server.Port, 30200, "abc");
                    Assert.DoesNotContain("cba", reply);
                    Assert.Contains(typeof(oz.framework.cp.message.OZCPExceptionMessage).FullName, reply);
                }
            }
        }

        /// <summary>Sends the version int and one line; returns the reply read to the end.</summary>
        internal static string Exchange(int port, int version, string line)
        {
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                NetworkStream ns = client.GetStream();
                byte[] v = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(version));
                ns.Write(v, 0, 4);
                byte[] b = System.Text.Encoding.UTF8.GetBytes(line + "\n");
                ns.Write(b, 0, b.Length);
                ns.Flush();
                client.Client.Shutdown(SocketShutdown.Send);
                MemoryStream ms = new MemoryStream();
                ns.ReadTimeout = 10000;
                ns.CopyTo(ms);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray()).TrimEnd('\n');
            }
        }
    }
}
