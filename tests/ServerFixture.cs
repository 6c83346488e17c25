using System;
using System.Net;
using System.Net.Sockets;
using Core.DL;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stand-in server, started once on a free port of this machine, and the Core pointed at
    /// it. Tests that use it share the Core's static state, so they run one at a time.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly int Port;
        public readonly WebApplication App;

        public ServerFixture()
        {
            Port = FreePort();
            App = StandIn.StandInServer.Start("https://127.0.0.1:" + Port);
            BaseSource.SetUserAgent("tests", "1");
            UseServers();
        }

        public CoreServer Server
        {
            get { return new CoreServer("127.0.0.1", null, Port); }
        }

        /// <summary>Points the Core at the given servers, or at the stand-in alone.</summary>
        public void UseServers(params CoreServer[] servers)
        {
            BaseSource.CoreIPs = servers.Length > 0 ? servers : new[] { Server };
        }

        /// <summary>A port of this machine that nothing listens on.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
