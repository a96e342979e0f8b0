/*
 * Starts the server executable under mono at most once per process and hands it a free loopback
 * port and a data folder. It waits until the port accepts connections, then sets the two address
 * environment variables to that port. Read lets tests inspect files the server writes into its
 * data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Starts the server stand-in once for the whole run, on a free port of 127.0.0.1, and points
    /// Api's address settings at it before Api is first used.
    /// </summary>
    public static class StorageServer
    {
        /// <summary>
        /// A new GUID-named folder per test process, passed to the server on its command line.
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
        private static Process process;

        public static void Start()
        {
            if (process != null)
            {
                return;
            }
            // Binding to port 0 makes the OS pick a free port. The listener is stopped so the
            // server can bind that number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server.exe")}\" {port} \"{DataFolder}\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Reading both redirected streams asynchronously keeps the child from stalling on a
            // full output pipe.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => process.Kill();
            // Waits up to 100 tries of 100 ms; if the port never opens, it goes on anyway and the
            // later calls fail.
            for (int tries = 0; tries < 100 && !Listening(port); tries++)
            {
                Thread.Sleep(100);
            }
            string address = $"http://127.0.0.1:{port}/";
            Environment.SetEnvironmentVariable("baseEndPointWebsite", address);
            Environment.SetEnvironmentVariable("baseEndPointPrimaryServer", address);
        }

        private static bool Listening(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string for a missing file, so a Contains assertion fails with a message
        /// rather than an exception.
        /// </summary>
        public static string Read(string file)
        {
            string path = Path.Combine(DataFolder, file);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
