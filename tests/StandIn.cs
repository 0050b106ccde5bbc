using Aliyun.OSS;
using StandInServers;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// Starts the stand-in servers once for the test process and makes them its HTTP proxy, so the
    /// program's own hosts reach loopback.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public static readonly StandInServer Server;

        static StandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("no_proxy", null);
            Server = new StandInServer(port) { OssRoot = OssClient.StorageRoot };
            Server.Start();
        }

        public void Dispose()
        {
            Server.Dispose();
        }

        /// <summary>
        /// A fresh folder for one test's files.
        /// </summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dazzle-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
