/*
 * Starts the WcrServer process through dotnet on a loopback port chosen by FreePort, and collects
 * its standard output lines for the tests. xUnit makes one instance for each test class that uses
 * it and disposes it afterwards, which kills the process. The assembly attribute turns off
 * parallel runs, since the tests set process-wide environment variables and share the router and
 * proxy instances.
 */
using System;
using System.Collections.Generic;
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
    /// Runs the stand-in server on a free loopback port and keeps the lines it prints.
    /// </summary>
    public class WcrServerFixture : IDisposable
    {
        public readonly string Prefix = "http://127.0.0.1:" + FreePort() + "/";
        private readonly List<string> m_ListLines = new List<string>();
        private readonly Process m_Process;

        public WcrServerFixture()
        {
            // Set by the first output line, which the server prints only after listener.Start, so
            // the constructor returns once requests can be served.
            ManualResetEvent listening = new ManualResetEvent(false);
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "WcrServer.dll"), Prefix });
            psi.RedirectStandardOutput = true;
            m_Process = Process.Start(psi);
            m_Process.OutputDataReceived += (s, e) =>
            {
                // e.Data is null when the output stream ends, which is why Printed skips null
                // lines.
                lock (m_ListLines) { m_ListLines.Add(e.Data); }
                listening.Set();
            };
            m_Process.BeginOutputReadLine();
            Assert.True(listening.WaitOne(30000), "the stand-in server did not start");
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free loopback port, which is then released so the
        /// caller can listen on it.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public int LineCount
        {
            get { lock (m_ListLines) { return m_ListLines.Count; } }
        }

        /// <summary>
        /// Waits a little for the server to print a line holding text.
        /// </summary>
        public bool Printed(string text)
        {
            // Polls 50 times, 100 ms apart (about five seconds), because the server prints its
            // line only after answering and may lag behind the client.
            for (int i = 0; i < 50; i++)
            {
                lock (m_ListLines)
                {
                    if (m_ListLines.Exists(l => l != null && l.Contains(text)))
                        return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            m_Process.Kill();
            m_Process.WaitForExit();
        }
    }
}
