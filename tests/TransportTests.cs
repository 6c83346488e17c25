using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit shares one ServerFixture across this collection and never runs its tests in parallel,
    /// so changes to the server list cannot overlap.
    /// </summary>
    [Collection("server")]
    public class TransportTests
    {
        readonly ServerFixture server;

        public TransportTests(ServerFixture server)
        {
            this.server = server;
            // xUnit builds a new instance for every test, so this call runs before each one,
            // including the tests that then pass their own servers.
            server.UseServers();
        }

        [Fact]
        public async Task CallRoundTripsOverHttps()
        {
            var time = await TimeZoneManager.GetCurrentServerTimeTaskAsync(CancellationToken.None);

            Assert.Null(time.Error);
            // The client adds three hours to the server's unix time.
            Assert.InRange((time.Date.Value - System.DateTime.UtcNow).TotalHours, 2.9, 3.1);
        }

        [Fact]
        public async Task FailedEnvelopeBecomesTheCallErrorItsCodeNames()
        {
            // The server has no method at this path, so its failed envelope must come back as an
            // API error.
            var reply = await new SegmentsSource().GetApiRequestTask("/api/v1/no/such/method", CancellationToken.None);

            Assert.Equal(CallError.ErrorTypes.API, reply.Error.ErrorType);
            Assert.Equal((long)APIErrorCodes.NotCorrectMessage, reply.Error.Code);
            Assert.Contains("no such method", reply.Error.Message);
        }

        [Fact]
        public async Task FailingServersAreSkippedForTheNextOne()
        {
            // Reachable servers are tried first, so both dead ones come before the stand-in.
            var dead1 = new CoreServer("127.0.0.1", null, ServerFixture.FreePort()) { Reachable = true };
            var dead2 = new CoreServer("127.0.0.1", null, ServerFixture.FreePort()) { Reachable = true };
            server.UseServers(dead1, dead2, server.Server);

            var time = await TimeZoneManager.GetCurrentServerTimeTaskAsync(CancellationToken.None);

            Assert.Null(time.Error);
            Assert.NotNull(time.Date);
        }

        [Fact]
        public async Task NoReachableServerGivesTheNetworkError()
        {
            // The only server here is not marked Reachable.
            server.UseServers(new CoreServer("127.0.0.1", null, ServerFixture.FreePort()));

            var time = await TimeZoneManager.GetCurrentServerTimeTaskAsync(CancellationToken.None);

            Assert.Equal(CallError.ErrorTypes.Network, time.Error.ErrorType);
            Assert.Equal((long)NetworkErrorCodes.NonCoreServer, time.Error.Code);
            Assert.Null(time.Date);
        }
    }
}
