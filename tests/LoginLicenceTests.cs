using System;
using System.IO;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.cp.message.repository;
using Xunit;

namespace tests
{
    /// <summary>
    /// The viewer checks of LOGIN_TO_SERVER: the client list, the licensed viewer kinds and the
    /// client-count limits, sent as a viewer sends them over the socket.
    /// </summary>
    public class LoginLicenceTests
    {
        /// <summary>
        /// Sends LOGIN_TO_SERVER through the repo's ServerConnector with the viewer fields a
        /// report viewer fills in; returns the server's CheckLogin.
        /// </summary>
        private static bool ViewerLogin(int port, string mac, int viewerType, string deviceNo)
        {
            ServerConnector client = new ServerConnector("127.0.0.1", port, BareServer.Admin, BareServer.AdminPassword, false, false);
            OZRepositoryRequestUserLogin request = new OZRepositoryRequestUserLogin();
            client.fillEssentialInformation(request, OZRepositoryMessage.LOGIN_TO_SERVER);
            request.Environment.CurrentClientType = ClientType.ReportViewer;
            request.Environment.RVIEWER_TYPE = viewerType;
            request.Environment.DeviceNo = deviceNo;
            request.Environment.MACAddresses = mac;
            return ((OZRepositoryResponseUserLogin)client.Process(request)).CheckLogin;
        }

        [Fact]
        public void ClientListAdmitsListedViewersAndRefusesOthers()
        {
            string config = Path.Combine(BareServer.Home, "config");
            Directory.CreateDirectory(config);
            string file = Path.Combine(config, "clientlist.xml");
            // The server hides error texts from clients at its default secure level HIGH; LOW lets
            // the refusal text through.
            string policy = Path.Combine(config, "spmgr.properties");
            File.WriteAllText(policy, "client_message_secure_level=LOW\n");
            File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<ClientList use=\"true\">\n<Client>\n<MACAddress>\n<Item>00-11-22-33-44-55</Item>\n</MACAddress>\n</Client>\n</ClientList>\n");
            try
            {
                using (BareServer server = new BareServer())
                {
                    Exception refused = Assert.Throws<oz.framework.api.OZAPIException>(() => ViewerLogin(server.Port, "66-77-88-99-AA-BB", (int)ClientType.ReportViewer, null));
                    Assert.Contains("Not registered client", refused.Message);
                    // Several MACs are sent joined by %OZ%; one listed MAC is enough.
                    Assert.True(ViewerLogin(server.Port, "66-77-88-99-aa-bb%OZ%00-11-22-33-44-55", (int)ClientType.ReportViewer, null));
                }
            }
            finally
            {
                File.Delete(file);
                File.Delete(policy);
            }
        }

        /// <summary>
        /// The bare server is given the built-in licence, not a licence file, so no viewer kinds
        /// and no client counts are licensed: by the code's design the viewer-kind table stays
        /// empty (every kind passes) and the count check is off (IsMaxClient false). A WinRT viewer
        /// without a device number, which a counted licence refuses as "not supported", logs in.
        /// </summary>
        [Fact]
        public void BareServerLicensesNoViewerKindOrClientLimit()
        {
            using (BareServer server = new BareServer())
            {
                Assert.True(LicenseState.IsBareServerLicense);
                Assert.Empty(LicenseHandler.AllowRviewerHash);
                Assert.False(LicenseHandler.ClientInfo.IsMaxClient);
                Assert.True(ViewerLogin(server.Port, null, (int)ClientType.RVIEWER_TYPE_WINRT, null));
            }
        }
    }
}
