using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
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
            App = StandIn.StandInServer.Start("https://127.0.0.1:" + Port, TestData(false));
            BaseSource.SetUserAgent("tests", "1");
            BaseSource.CoreWebsocketIPs = new[] { new CoreWebsocketServer("127.0.0.1", "wss", Port) };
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

        /// <summary>
        /// The server's own data with a one-second tick, so that tests see odds move; with
        /// ending, the live basketball match 3002 is in its last seconds and leaves the live
        /// scores as soon as it ends.
        /// </summary>
        static string TestData(bool ending)
        {
            string source = Path.Combine(AppContext.BaseDirectory, "data"), folder = Path.Combine(Path.GetTempPath(), "stand-in-test-data-" + ending);
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            var world = JsonNode.Parse(File.ReadAllText(Path.Combine(source, "world.json")));
            world["tickSeconds"] = 1;
            if (ending)
            {
                world["events"].AsArray().Single(e => (long)e["id"] == EndingEvent)["start"] = -56.9;
                world["recentMinutes"] = 0;
            }
            File.WriteAllText(Path.Combine(folder, "world.json"), world.ToJsonString());
            return folder;
        }

        public const long EndingEvent = 3002;

        /// <summary>
        /// A second stand-in whose match 3002 ends a few seconds after it starts; the Core uses it
        /// until this is disposed.
        /// </summary>
        public IDisposable WorldWithAnEndingEvent()
        {
            int port = FreePort();
            var app = StandIn.StandInServer.Start("https://127.0.0.1:" + port, TestData(true));
            UseServers(new CoreServer("127.0.0.1", null, port));
            return new Stopper(() =>
            {
                UseServers();
                app.StopAsync().GetAwaiter().GetResult();
            });
        }

        sealed class Stopper : IDisposable
        {
            readonly Action stop;

            public Stopper(Action stop)
            {
                this.stop = stop;
            }

            public void Dispose()
            {
                stop();
            }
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
