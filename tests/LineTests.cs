using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Xunit;
using BetsManager = Core.BL.Managers.BetsManager;

namespace Tests
{
    /// <summary>
    /// Tests in one xUnit collection share one ServerFixture and run one after another, which the
    /// Core's static server list and events require.
    /// </summary>
    [Collection("server")]
    public class LineTests
    {
        readonly CancellationToken none = CancellationToken.None;

        readonly ServerFixture server;

        public LineTests(ServerFixture server)
        {
            this.server = server;
            server.UseServers();
        }

        [Fact]
        public async Task SportsComeInTheirOrder()
        {
            var sports = await BetsManager.GetOfflineSportsTaskAsync(none, "eng");

            Assert.Null(sports.Error);
            // The names are compared as a sequence, so the order of the reply's dictionary is
            // checked too.
            Assert.Equal(new[] { "Football", "Ice hockey", "Basketball" }, sports.Reply.Values.Select(s => s.Name));
            // The earliest event start is each sport's closest event, which the time filter reads.
            Assert.All(sports.Reply.Values, s => Assert.Equal(s.Championships.Values.SelectMany(c => c.Events.Values).Min(e => e.BeginTime), s.ClosestEvent));
        }

        [Fact]
        public async Task ChampionshipsOfTheChosenSports()
        {
            var result = await BetsManager.GetOfflineChampionshipsTaskAsync(none, new long[] { 1 }, "eng");

            Assert.Null(result.Error);
            var football = Assert.Single(result.Reply.Values);
            // The keys are sorted so that the check does not depend on the dictionary's order.
            Assert.Equal(new long[] { 101, 102, 103 }, football.Championships.Keys.OrderBy(k => k));
            Assert.True(football.Championships[103].IsLongTerm);
        }

        [Fact]
        public async Task EventsOfTheChosenChampionshipsWithTheirMainOdds()
        {
            var result = await BetsManager.GetOfflineEventsByChampTaskAsync(none, new long[] { 102 }, false, "eng");

            Assert.Null(result.Error);
            // The reply is keyed by sport, then championship, then event; sport 1 holds
            // championship 102.
            var cup = result.Reply[1].Championships[102];
            var match = cup.Events[1012];
            Assert.Equal("Bayview Albion - Dunmore Harriers", match.Name);
            Assert.True(match.IsOdinarsOnly);
            // A pre-match event must start in the future.
            Assert.True(match.BeginTime > DateTime.Now);
            Assert.NotEmpty(Odds(match));
        }

        [Fact]
        public async Task OneEventWithAllItsMarkets()
        {
            var result = await BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(none, new long[] { 1005 }, 0, "eng");

            Assert.Null(result.Error);
            var match = result.NewOrModifiedItems[1].Championships[101].Events[1005];
            Assert.Equal("Oakdale United - Harbor City", match.Name);
            var markets = match.MainCoefficients.Values.Concat(match.ExtraCoefficients.Values).ToList();
            Assert.True(markets.Count > 2);
            // Every odd across both market sets must pay more than the stake.
            Assert.All(Odds(match), odd => Assert.True(odd.Value > 1));
            Assert.Contains(markets, m => m.IsTabular);
        }

        [Fact]
        public async Task LiveSportsAndTheirEvents()
        {
            var sports = await BetsManager.GetLiveSportsTaskAsync(none, "eng");
            var events = await BetsManager.GetLiveEventsTaskAsync(none, "eng");

            Assert.Null(sports.Error);
            Assert.Equal(3, sports.Reply.Count);
            Assert.Null(events.Error);
            var live = events.Reply.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Values).ToList();
            Assert.Contains(live, e => e.Id == 1001 && e.Status == SportEvent.EventStatus.Running);
            // Event 1005 is a pre-match event, so it must not appear in the live list.
            Assert.DoesNotContain(live, e => e.Id == 1005);
        }

        [Fact]
        public async Task DetailedLiveThenAnIncrementalUpdateChangesOddsAndDeletesTheEndedEvent()
        {
            using var world = server.WorldWithAnEndingEvent();
            long[] ids = { 1001, ServerFixture.EndingEvent };
            // A modifyDate of 0 asks for a full snapshot, which becomes the held state that later
            // updates are applied to.
            var held = await BetsManager.GetLiveEventsDetailedTaskAsync(none, 0, ids, "eng");
            Assert.Null(held.Error);
            Assert.True(held.IsSnapshot);
            // Each odd is keyed by its own name and the names of its two parents, so its value can
            // be found again after updates have been applied.
            var before = Odds(held.NewOrModifiedItems[1].Championships[101].Events[1001]).ToDictionary(c => c.Parent.Parent.Name + c.Parent.Name + c.Name, c => c.Value);
            Assert.NotEmpty(before);

            bool changed = false, deleted = false;
            // The loop polls at most 40 times, 500 ms apart, which is about 20 seconds; it stops
            // early once both effects have been seen. The fixture's one-second tick makes the odds
            // move within that time.
            for (int i = 0; i < 40 && !(changed && deleted); i++)
            {
                await Task.Delay(500);
                var update = await BetsManager.GetLiveEventsDetailedTaskAsync(none, held.HttpModifyDate, ids, "eng");
                Assert.Null(update.Error);
                // A request made with the held modifyDate must get an incremental reply and never
                // a snapshot.
                Assert.False(update.IsSnapshot);
                deleted |= update.DeletedEventsIds.Contains(ServerFixture.EndingEvent);
                await held.ApplyChanges(update);
                var match = held.NewOrModifiedItems[1].Championships[101].Events[1001];
                // Only odds that were present in the first snapshot count; an odd whose key is new
                // cannot set changed.
                changed |= Odds(match).Any(c => before.TryGetValue(c.Parent.Parent.Name + c.Parent.Name + c.Name, out var old) && old != c.Value);
            }

            Assert.True(changed);
            Assert.True(deleted);
            // After the deletes have been applied, the held reply must also have no entry left
            // under key 3.
            Assert.False(held.NewOrModifiedItems.ContainsKey(3));
        }

        [Fact]
        public async Task WebSocketPushesKeepALiveEventCurrent()
        {
            long[] ids = { 1001 };
            var held = await BetsManager.GetLiveEventsDetailedTaskAsync(none, 0, ids, "eng");
            // The completion source is set only by a pushed frame that applies without error and
            // advances the held modifyDate. TrySetResult is used because later frames run the same
            // handler again.
            var applied = new TaskCompletionSource<bool>();
            Core.DAL.BetsManager.WebSocketMessageReceivedEventHandler pushed = async frame =>
            {
                long before = held.HttpModifyDate;
                await held.ApplyWebSocketChanges(frame);
                if (frame.Error == null && held.HttpModifyDate > before)
                    applied.TrySetResult(true);
            };
            // The handler is attached before the socket opens, so the first pushed frame cannot be
            // missed.
            BetsManager.WebSocketMessageReceivedEvent += pushed;
            try
            {
                Assert.True(Core.DL.BaseSource.InitializeWebSocket(Core.DL.WebSocketType.LiveBets, ids));
                // If the 20-second delay finishes first, Assert.Same fails.
                Assert.Same(applied.Task, await Task.WhenAny(applied.Task, Task.Delay(20000)));
                Assert.True(Core.DL.BaseSource.IsLiveBetsWsActive);
                // Opening the line socket leaves the live one open.
                Assert.True(Core.DL.BaseSource.InitializeWebSocket(Core.DL.WebSocketType.LineBets, ids));
                Assert.True(Core.DL.BaseSource.IsLiveBetsWsActive);
            }
            finally
            {
                // The static event and both sockets are reset here even if an assertion fails, so
                // that later tests get no stray pushes.
                BetsManager.WebSocketMessageReceivedEvent -= pushed;
                Core.DL.BaseSource.CloseWebSocket(Core.DL.WebSocketType.LineBets);
                Core.DL.BaseSource.CloseWebSocket(Core.DL.WebSocketType.LiveBets);
            }
        }

        [Fact]
        public async Task DetailedPreMatchEventsAreOnlyThoseAskedFor()
        {
            // This test calls the data source and the DAL parser directly rather than going
            // through the BL manager.
            var reply = await new Core.DL.BetsSource().GetOfflineEventsDetailedTask(none, new long[] { 1012 }, "eng");
            var result = await Core.DAL.BetsManager._me.ParsePayloadLiveEventsDetailed(reply, true);

            Assert.Null(result.Error);
            Assert.Equal(new long[] { 1012 }, result.NewOrModifiedItems.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Keys));
        }

        [Fact]
        public async Task FutureLiveEventsAfterNow()
        {
            var result = await BetsManager.GetFutureLiveEventsTaskAsync(none, true, DateTime.Now, "eng");

            Assert.Null(result.Error);
            var events = result.Reply.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Values).ToList();
            Assert.Contains(events, e => e.Id == 1004);
            Assert.DoesNotContain(events, e => e.Id == 1005);
        }

        /// <summary>
        /// Flattens the main and extra markets through their rows and groups down to every single
        /// coefficient.
        /// </summary>
        static System.Collections.Generic.IEnumerable<BetCoefficient> Odds(SportEvent match)
        {
            return match.MainCoefficients.Values.Concat(match.ExtraCoefficients.Values)
                .SelectMany(m => m.Rows.Values).SelectMany(r => r.Groups.Values).SelectMany(g => g.Coefficients.Values);
        }
    }
}
