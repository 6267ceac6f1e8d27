using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using com.jaltalin.bareserver.dotnet;
using oz.server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Starts the bare server as the desktop host does, through a loader, on a free loopback port.
    /// The server home is the folder of the server assembly; its local repository lists one
    /// administrator in bin/user.cif.
    /// </summary>
    internal sealed class BareServer : IDisposable
    {
        internal const string Admin = "admin";
        internal const string AdminPassword = "admin-secret";

        internal readonly int Port;
        internal readonly IServerLoader Loader;

        internal BareServer(IServerLoader loader = null)
        {
            WriteAdministrator();
            Loader = loader ?? new OZBareServerLoader();
            int port = FreePort();
            Loader.Start(ref port, true);
            Port = port;
        }

        internal static string Home
        {
            get { return Path.GetDirectoryName(typeof(oz.server.OZServer).Assembly.Location); }
        }

        /// <summary>
        /// A free loopback port below 9999, the range in which the bare server looks for the next
        /// free port.
        /// </summary>
        internal static int FreePort()
        {
            for (int port = 8005 + new Random().Next(1000); port < 9990; port++)
            {
                if (!Accepts(port))
                {
                    return port;
                }
            }
            throw new InvalidOperationException("No free port below 9990");
        }

        internal static bool Accepts(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static void WriteAdministrator()
        {
            string bin = Path.Combine(Home, "bin");
            Directory.CreateDirectory(bin);
            string hash;
            using (SHA1 sha1 = SHA1.Create())
            {
                hash = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(AdminPassword)));
            }
            File.WriteAllText(Path.Combine(bin, "user.cif"), Admin + "=" + hash + "\n");
        }

        public void Dispose()
        {
            oz.server.OZServer.StopBareServer();
        }
    }
}
