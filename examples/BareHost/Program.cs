using System;
using System.Threading;
using com.jaltalin.bareserver.dotnet;
using oz.server;

// Does the desktop host's part for the bare server: creates the loader, starts it, prints the
// bound port and runs until stopped (Ctrl+C or end of input).
//   BareHost [port] [80] [type]   -- "80" picks OZBareServerLoader80 instead of OZBareServerLoader;
//   a type ("-DoBareHttpServer" for the bare HTTP server) is handed to Start with the temp folder
internal static class Program
{
    private static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8005;
        IServerLoader loader = args.Length > 1 && args[1] == "80" ? (IServerLoader)new OZBareServerLoader80() : new OZBareServerLoader();
        if (args.Length > 2)
            loader.Start(args[2], ref port, true, System.IO.Path.GetTempPath());
        else
            loader.Start(ref port, true);
        Console.WriteLine("OZ bare server listening on 127.0.0.1:" + port);

        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
        new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
        stop.WaitOne();

        oz.server.OZServer.StopBareServer();
        return 0;
    }
}
