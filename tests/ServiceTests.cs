using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// This collection shares the single ServerFixture with LineTests, and its tests run one at a
    /// time.
    /// </summary>
    [Collection("server")]
    public class ServiceTests
    {
        readonly ServerFixture server;
        readonly CancellationToken none = CancellationToken.None;

        public ServiceTests(ServerFixture server)
        {
            this.server = server;
            server.UseServers();
        }

        /// <summary>
        /// Flattens a sports dictionary into all of its events, whatever championship each one
        /// belongs to.
        /// </summary>
        static IEnumerable<SportEvent> Events(Dictionary<long, SportType> sports)
        {
            return sports.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Values);
        }

        [Fact]
        public async Task ScoresOfADayAndTheTwoDayMergeOfAnotherTimeZone()
        {
            // Yesterday is a finished day, so every event in its scores must carry a score.
            var yesterday = DateTime.Now.Date.AddDays(-1);
            var day = await ScoresManager.GetScoresTask(none, yesterday, 0, "eng");
            Assert.Null(day.Error);
            Assert.NotEmpty(Events(day.NewOrModifiedItems));
            Assert.All(Events(day.NewOrModifiedItems), e => Assert.False(string.IsNullOrEmpty(e.Score)));

            // Time zone index 0 gives a day shift of 1, so one local day spans two server days.
            // The longer overload must merge them and return only events that begin on yesterday's
            // local date.
            TimeZoneManager.CurrentTimeZoneIndex = 0;
            try
            {
                Assert.Equal(1, TimeZoneManager.CurrentDayShift);
                var merged = await ScoresManager.GetScoresTask(none, yesterday, 0, 0, "eng", false);
                Assert.Null(merged.Error);
                Assert.NotEmpty(Events(merged.NewOrModifiedItems));
                Assert.All(Events(merged.NewOrModifiedItems), e => Assert.Equal(yesterday, e.BeginTime.Date));
            }
            finally
            {
                // Restores the default zone even after a failed assertion, because the zone index
                // is static.
                TimeZoneManager.SetDefaultTimeZone();
            }
        }

        [Fact]
        public async Task LiveScoresFollowTheirModifyDateAndDropAnEndedMatch()
        {
            // Disposing the block restores the shared server once the ending match is no longer
            // needed.
            using (server.WorldWithAnEndingEvent())
            {
                // An empty holder, filled by applying the first snapshot, which shows that
                // ApplyChanges works on an empty starting state.
                var held = new SportTypePayloadCompletedEventArgs(null, 0, null);
                var first = await ScoresManager.GetLiveScoresTaskAsync(none, 0, "eng");
                Assert.Null(first.Error);
                Assert.True(first.IsSnapshot);
                await held.ApplyChanges(first);
                Assert.Contains(Events(held.NewOrModifiedItems), e => e.Id == ServerFixture.EndingEvent && e.Status == SportEvent.EventStatus.Running);
                // A scores reply held on its own takes the same updates.
                var heldScores = await ScoresManager.GetLiveScoresTaskAsync(none, 0, "eng");

                // A modifyDate the server no longer knows is answered by a snapshot.
                var stale = await ScoresManager.GetLiveScoresTaskAsync(none, 12345, "eng");
                Assert.Null(stale.Error);
                Assert.True(stale.IsSnapshot);

                // The loop polls at most 30 times, 500 ms apart, and stops as soon as the ending
                // match is gone from the holder.
                for (int i = 0; i < 30 && Events(held.NewOrModifiedItems).Any(e => e.Id == ServerFixture.EndingEvent); i++)
                {
                    await Task.Delay(500);
                    var update = await ScoresManager.GetLiveScoresTaskAsync(none, held.HttpModifyDate, "eng");
                    Assert.Null(update.Error);
                    // The holder's modifyDate is set by hand, but heldScores gets no such
                    // assignment, so the equality checked at the end has to come from its
                    // ApplyChanges alone.
                    held.HttpModifyDate = update.HttpModifyDate;
                    await heldScores.ApplyChanges(update);
                    await held.ApplyChanges(update);
                }
                Assert.DoesNotContain(Events(held.NewOrModifiedItems), e => e.Id == ServerFixture.EndingEvent);
                Assert.Equal(Events(held.NewOrModifiedItems).Select(e => e.Id).OrderBy(id => id), Events(heldScores.NewOrModifiedItems).Select(e => e.Id).OrderBy(id => id));
                Assert.Equal(held.HttpModifyDate, heldScores.HttpModifyDate);
            }
        }

        [Fact]
        public async Task StatisticsPagesOfEventGridAndPage()
        {
            var page = await StatisticsManager.GetEventStatisticTaskAsync(none, "1001", "eng");
            var grid = await StatisticsManager.GetTournamentGridTaskAsync(none, "101", "eng");
            var byKeys = await StatisticsManager.GetPageStatisticTaskAsync(none, new Dictionary<string, string> { { "days", "3" } }, "eng");

            // The event page, the tournament grid and the page by keys are checked in the same
            // way.
            foreach (var stats in new[] { page, grid, byKeys })
            {
                Assert.Null(stats.Error);
                // The calendar range of the reply goes into the page's date picker.
                Assert.Contains("defaultDate:'", stats.Html);
            }
            Assert.Contains("Riverton FC", page.Html);
        }

        [Fact]
        public async Task HelpdeskRefusesUnauthorizedCallsThenChatsWithAnOperator()
        {
            // Sets the static device id that the helpdesk calls use for the rest of the run.
            HelpdeskManager.deviceId = "test-device";
            // Not authorized: the error comes back without a request, even with no server reachable.
            server.UseServers(new CoreServer("127.0.0.1", null, ServerFixture.FreePort()));
            var refused = await HelpdeskManager.AddMessageTaskAsync(none, "hello", "eng");
            Assert.Equal(CallError.ErrorTypes.BL, refused.Error.ErrorType);
            Assert.Equal(0, refused.Error.Code);
            server.UseServers();

            // Calling operators fills the static Groups list, and its first group is used to
            // authorize.
            var operators = await HelpdeskManager.CallOperatorsTaskAsync(none, "eng");
            Assert.Null(operators.Error);
            Assert.NotEmpty(HelpdeskManager.Groups);

            var authorized = await HelpdeskManager.AuthorizeTaskAsync(none, "Ann", null, HelpdeskManager.Groups[0].Id, "my question", "eng");
            Assert.Null(authorized.Error);
            Assert.True(HelpdeskManager.IsAuthorized());
            Assert.Equal("Ann", HelpdeskManager.UserInfo.Login);

            var sent = await HelpdeskManager.AddMessageTaskAsync(none, "are you there?", "eng");
            Assert.Null(sent.Error);
            Assert.Contains(HelpdeskManager.Messages, m => m.Message == "are you there?");

            int count = HelpdeskManager.Messages.Count;
            // The loop polls at most 20 times, 500 ms apart, until the message count grows past
            // what it was after the client's own message.
            for (int i = 0; i < 20 && HelpdeskManager.Messages.Count == count; i++)
            {
                await Task.Delay(500);
                Assert.Null((await HelpdeskManager.ListMessagesTaskAsync(none, "eng")).Error);
            }
            Assert.True(HelpdeskManager.Messages.Count > count);

            Assert.Null((await HelpdeskManager.HistoryRequestTaskAsync(none, "ann@example.com", "eng")).Error);
            Assert.Null((await HelpdeskManager.CloseDialogTaskAsync(none, "eng")).Error);
            // Closing the dialog ends the helpdesk authorization.
            Assert.False(HelpdeskManager.IsAuthorized());

            var mail = await HelpdeskManager.SendMailTaskAsync(none, "offline question", "ann@example.com", "Ann", 0, null, "eng");
            Assert.Null(mail.Error);
            Assert.True(mail.IsSent);
        }

        [Fact]
        public async Task UserSettingsComeFromTheServerAndReachTheListeners()
        {
            SettingsManager.GeneralSettings changed = null;
            // Records the settings object that the listeners receive.
            SettingsManager.GeneralSettingsChangedEvent += s => changed = s;

            var settings = await SettingsManager.GetUserSettingsTaskAsync(none, SettingsManager.CurrentUserSettings.ModifyDate);
            Assert.NotNull(settings);
            Assert.True(settings.ModifyDate > 0);
            SettingsManager.UpdateGeneralSettings(settings);

            // Assert.Same shows that listeners get the exact object passed to
            // UpdateGeneralSettings, not a copy.
            Assert.Same(settings, changed);
            Assert.True(SettingsManager.IsSettingEnabled("ShowRandomLive"));
            Assert.False(SettingsManager.IsSettingEnabled("no such setting"));
        }

        /// <summary>
        /// Toto is refused until the segments are synchronised, then the active segment allows it;
        /// checked once, by whichever toto test runs first.
        /// </summary>
        static readonly Lazy<Task> totoAllowed = new Lazy<Task>(async () =>
        {
            // Because the Lazy runs this body once per test run, the check for a refusal before
            // synchronisation can hold only for whichever toto test awaits it first.
            var none = CancellationToken.None;
            Assert.False(SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto));
            var refused = await BetsManager.GetTotoListTaskAsync(none, false, 1, 10, "eng");
            Assert.Equal(CallError.ErrorTypes.BL, refused.Error.ErrorType);
            Assert.Equal((long)BLErrorCodes.ForbiddenSection, refused.Error.Code);
            var refusedWins = await BetsManager.GetTotoWinBetsAsync(none, 0, 401, 1, 10, "eng");
            Assert.Equal((long)BLErrorCodes.ForbiddenSection, refusedWins.Error.Code);

            Segment previous = null;
            // Captures the segment that was active before synchronisation; it is expected to have
            // id 0.
            SegmentsManager.ActiveSegmentChangedEvent += old => previous = old;
            var segments = await SegmentsManager.SyncronizeSegmentsTaskAsync(none, "eng");
            Assert.Null(segments.Error);
            Assert.Equal(1, SegmentsManager.ActiveSegment.Id);
            Assert.Equal(0, previous.Id);
            Assert.True(SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto));
        });

        [Fact]
        public async Task TotoIsRefusedUntilTheActiveSegmentAllowsIt()
        {
            // Awaiting the shared task ensures that segments are synchronised before toto is used.
            await totoAllowed.Value;

            var list = await BetsManager.GetTotoListTaskAsync(none, false, 1, 10, "eng");
            Assert.Null(list.Error);
            var draw = list.Reply.Values.First();
            var coupon = await BetsManager.GetTotoBetsListTaskAsync(none, draw.Id, "test-device", "eng");
            Assert.Null(coupon.Error);
            var toto = coupon.Reply.Values.Single();
            // The ticket picks every bet of every championship on the coupon.
            var picks = toto.BetChampsList.Values.SelectMany(c => c.BetsList.Values).Select(b => b.Id).ToArray();
            Assert.NotEmpty(picks);

            var checkout = await BetsManager.CheckoutTotoTaskAsync(none, toto.Id, 100, new long[0], picks, new long[0], new long[0], "test-device", toto.Hash, "eng");
            Assert.Null(checkout.Error);
            Assert.Equal(BetsManager.TotoCheckoutCompletedEventArgs.Status.OK, checkout.TotoStatus);

            var open = await BetsManager.GetTotoWinBetsAsync(none, 0, draw.Id, 1, 10, "eng");
            Assert.Null(open.Error);
            // The draw is still open, so its winning table has no rows.
            Assert.Equal(0, open.ItemsCount);
            Assert.Empty(open.WinBetsList);
        }

        [Fact]
        public async Task WinningTablesOfCalculatedDrawsFollowTheirTicketsAndResults()
        {
            await totoAllowed.Value;
            // Rebuilds the expected winners from the server's own data. Marks "#1", "#2" and so on
            // number the archive's tickets across all draws, in file order.
            var toto = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "service.json")))["toto"];
            var tickets = toto["archive"].AsArray().SelectMany(a => a["tickets"].AsArray().Select(t => (Draw: (long)a["id"], Picks: t.AsArray().Select(o => (string)o).ToList())))
                .Select((t, i) => (Mark: "#" + (i + 1), t.Draw, t.Picks)).ToList();
            var draws = await BetsManager.GetTotoListTaskAsync(none, true, 1, 10, "eng");
            Assert.Equal(3, draws.Reply.Count);
            foreach (var draw in draws.Reply.Values)
            {
                var coupon = (await BetsManager.GetTotoBetsListTaskAsync(none, draw.Id, "test-device", "eng")).Reply[draw.Id];
                // The bet id minus 100 times the draw id minus 1 gives the zero-based match index;
                // for draw 401, bet 40101 becomes 40101 − 40100 − 1 = 0. Win values 1, 2 and 3 map
                // to the characters '1', 'X' and '2'.
                var results = coupon.BetChampsList.Values.SelectMany(c => c.BetsList.Values).ToDictionary(b => (int)(b.Id - draw.Id * 100 - 1), b => "1X2"[(int)b.Win - 1]);
                // A hit is a match whose result character appears in the ticket's pick string for
                // that match; the pick "1X" covers both '1' and 'X'.
                var winners = tickets.Where(t => t.Draw == draw.Id).Select(t => (t.Mark, t.Picks, Hits: results.Count(r => t.Picks[r.Key].Contains(r.Value))))
                    .Where(t => t.Hits >= results.Count - 2).ToList();    // the three tiers: all matches, one or two missed

                var table = await BetsManager.GetTotoWinBetsAsync(none, 0, draw.Id, 1, 10, "eng");
                Assert.Null(table.Error);
                Assert.Equal(winners.Count, table.ItemsCount);
                // The server must list the same winners, in the same order of their marks.
                Assert.Equal(winners.Select(t => t.Mark), table.WinBetsList.Select(row => row.Mark));
                foreach (var (row, ticket) in table.WinBetsList.Zip(winners))
                {
                    // The number of combinations is the product of the pick lengths; the picks
                    // "1", "1X" and "1X2" give 1 × 2 × 3 = 6 bets, and Sum is 6 times the price.
                    long combinations = ticket.Picks.Take(results.Count).Aggregate(1L, (p, o) => p * o.Length);
                    Assert.Equal(combinations, row.BetsCount);
                    Assert.Equal(combinations * (double)toto["price"], row.Sum);
                    // Win14 needs all hits, Win13 allows at most one miss, and Win12 is always 1
                    // because every winner has at most two misses; the lower tiers stay 0.
                    Assert.Equal(new long[] { ticket.Hits == results.Count ? 1 : 0, ticket.Hits >= results.Count - 1 ? 1 : 0, 1, 0, 0, 0 },
                        new[] { row.Win14, row.Win13, row.Win12, row.Win11, row.Win10, row.Win9 });
                    Assert.Equal(draw.JackpotType != TotoItem.JackpotTypeEnum.None ? row.Win14 : 0, row.WinJ);
                    // ToPay is the sum of PayPerRub over every tier whose EventsCount the ticket's
                    // hits reach, compared to 2 decimal places.
                    Assert.Equal(coupon.TotoWinList.Where(t => ticket.Hits >= t.EventsCount).Sum(t => t.PayPerRub), row.ToPay, 2);
                }

                // The second API for the same draw must return the same marks and payouts.
                var sameRows = await BetsManager.GetTotoWinBetsTaskAsync(none, draw.Id, 1, 10, "eng");
                Assert.Equal(table.WinBetsList.Select(row => (row.Mark, row.ToPay)), sameRows.WinBetsList.Select(row => (row.Mark, row.ToPay)));
            }
        }

        [Fact]
        public async Task ErrorReportsAndQueuedCallErrorsReachTheServer()
        {
            Assert.NotNull(BaseSource.GetInstance());
            Assert.True(await ErrorReportingManager.SendErrorReport(none, "first report", "second report"));

            // The Guid makes the queued message unique, so it can be found in the server's kept
            // reports.
            CallError.ProcessNotification("/test", "queued failure " + Guid.NewGuid());
            Assert.True(BaseApiCallCompletedEventArgs.HasUnsentNotifications);
            // Sending the queued reports must empty the queue.
            Assert.True(await BaseApiCallCompletedEventArgs.SendPayloadErrorReports());
            Assert.False(BaseApiCallCompletedEventArgs.HasUnsentNotifications);

            using (var client = new HttpClient())
            {
                string kept = await client.GetStringAsync("https://127.0.0.1:" + server.Port + "/api/v1/live/report");
                Assert.Contains("second report", kept);
                Assert.Contains("queued failure", kept);
            }
        }
    }
}
