/*
 * Test fixture that launches the Python server script, waits for its port to accept connections
 * and exports the connection string the tests use, and whose Dispose kills the server and deletes
 * its file. The assembly attribute turns off parallel test runs, so tests that change
 * RSSDB_CONNECTION or the shared data never overlap.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts stubs/sqlserver.py on a free port with a fresh database file and points
    /// RSSDB_CONNECTION at it.
    /// </summary>
    public class StandIn : IDisposable
    {
        Process server;
        /// <summary>
        /// GetTempFileName creates an empty file, which is deleted before launch so the script
        /// finds no file there, while the path is kept for cleanup.
        /// </summary>
        string file = Path.GetTempFileName();

        public StandIn()
        {
            string root = AppContext.BaseDirectory;
            // Walks up parent folders until one holds the script; TrimEnd drops a trailing slash
            // so GetDirectoryName really moves up a level.
            while (!File.Exists(Path.Combine(root, "stubs", "sqlserver.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // Port 0 lets the system pick a free port, and the listener is stopped at once so the
            // server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.Delete(file);
            server = Process.Start("python3", $"{Path.Combine(root, "stubs", "sqlserver.py")} {port} {file}");
            // Retries about 100 times, 100 ms apart; after that the when filter stops catching and
            // the SocketException fails the fixture.
            for (int i = 0; ; i++)
            {
                try { new TcpClient("127.0.0.1", port).Dispose(); break; }
                catch (SocketException) when (i < 100) { Thread.Sleep(100); }
            }
            Environment.SetEnvironmentVariable("RSSDB_CONNECTION",
                $"Data Source=127.0.0.1,{port};Initial Catalog=RssDB;User ID=rss;Password=rss");
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            File.Delete(file);
        }
    }
}
