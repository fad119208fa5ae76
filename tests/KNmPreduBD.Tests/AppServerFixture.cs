using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmPreduBD.Tests
{
    /// <summary>
    /// Runs the stand-in app server under Mono on a free loopback port and collects what it prints
    /// </summary>
    public class AppServerFixture : IDisposable
    {
        static readonly string exe = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/AppServer/bin/Debug/net48/AppServer.exe");
        readonly List<string> lines = new List<string>();
        Process process;

        public string Port { get; }

        public AppServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port, which is read and then released for the
            // server to take.
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        void Start()
        {
            // Earlier "listening" lines stay in the list, so after a restart this waits for one
            // more than before rather than finding the old line.
            int started = Count("AppServer listening");
            process = new Process { StartInfo = new ProcessStartInfo("mono", $"\"{exe}\" {Port}") { RedirectStandardOutput = true } };
            // This handler runs on another thread, hence the lock; a null Data marks the end of
            // the output and is skipped.
            process.OutputDataReceived += (sender, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            if (!WaitFor("AppServer listening", started + 1)) throw new Exception("The stand-in app server did not start");
        }

        public void Restart()
        {
            Dispose();
            Start();
        }

        int Count(string start)
        {
            lock (lines) return lines.Count(line => line.StartsWith(start));
        }

        /// <summary>
        /// Waits up to 20 seconds until at least count of the printed lines begin with start
        /// </summary>
        public bool WaitFor(string start, int count = 1)
        {
            // Polls every 50 ms and gives up after 20 seconds.
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20; Thread.Sleep(50))
            {
                if (Count(start) >= count) return true;
            }
            return false;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
