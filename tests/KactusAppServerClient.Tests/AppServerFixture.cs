using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KactusAppServerClient.Tests
{
    // Runs the stand-in app server (stubs/AppServer) under mono on a free loopback port.
    public class AppServerFixture : IDisposable
    {
        public readonly string Port;
        Process server;

        public AppServerFixture()
        {
            // Port 0 makes the OS choose a free port, which is released again so the server can
            // bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string exe = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/AppServer/bin", configuration, "net48/AppServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { RedirectStandardInput = true, RedirectStandardOutput = true });
            // Blocks until the server's first line, which it writes only once its host is open.
            server.StandardOutput.ReadLine();
        }

        public void Restart()
        {
            Dispose();
            Start();
        }

        public void Dispose()
        {
            server.StandardInput.Close();
            server.WaitForExit();
        }
    }
}
