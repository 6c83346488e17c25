using System.IO;
using Phone;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app as a user runs it: the Phone host against the stand-in server. Each test drives the
    /// app from its own thread, which becomes the UI thread.
    /// </summary>
    [Collection("server")]
    public class PhoneTests
    {
        readonly ServerFixture server;

        public PhoneTests(ServerFixture server)
        {
            this.server = server;
            server.UseServers();
        }

        /// <summary>
        /// Returns the host and, through screen, the text dump of the first screen.
        /// </summary>
        PhoneHost Start(out string screen)
        {
            var phone = new PhoneHost();
            // These tests share one data folder; only the restart test uses a folder of its own.
            screen = phone.Start("127.0.0.1:" + server.Port, Path.Combine(Path.GetTempPath(), "phone-tests"));
            return phone;
        }

        [Fact]
        public void AppStartsToTheHomeScreenWithItsTilesAndDrawer()
        {
            Start(out string home);

            // A dump starts with "Activity" and the screen type, then lists views as "#id"
            // followed by their quoted text.
            Assert.StartsWith("Activity GUIAndroid.Screens.MainScreen", home);
            foreach (var tile in new[] { "#home_button_bet", "#home_button_score", "#home_button_live_bet", "#home_button_live_score", "#home_button_live" })
                Assert.Contains(tile, home);
            foreach (var item in new[] { "\"Bets\"", "\"Scores\"", "\"Live Bets\"", "\"Live Scores\"", "\"Event Calendar\"", "\"Helpdesk\"", "\"Exit\"" })
                Assert.Contains("#MenuItemTitle " + item, home);
        }

        [Fact]
        public void EachHomeTileOpensItsScreenWithTheServersDataAndBackReturns()
        {
            var phone = Start(out _);
            // Each entry holds a tile, the screen it opens, and a text from the server's data that
            // this screen must show.
            var tiles = new[]
            {
                ("home_button_bet", "BetsSportTypesScreen", "\"Football\""),
                ("home_button_score", "ScoresScreen", "Northland Premier League"),
                ("home_button_live_bet", "LiveBetsSportTypesScreen", "\"Ice hockey\""),
                ("home_button_live_score", "LiveScoresScreen", "Riverton FC - Oakdale United"),
                ("home_button_live", "LiveEventsCalendarScreen", "Eastgate Athletic - Stonebridge Town")
            };
            foreach (var (tile, screen, data) in tiles)
            {
                string opened = phone.Execute("tap " + tile);
                Assert.StartsWith("Activity GUIAndroid.Screens." + screen, opened);
                Assert.Contains(data, opened);
                // Back must land on the home screen before the next tile is tried.
                Assert.StartsWith("Activity GUIAndroid.Screens.MainScreen", phone.Execute("back"));
            }
        }

        [Fact]
        public void EachDrawerItemOpensItsScreen()
        {
            var phone = Start(out _);
            var screens = new[] { "BetsSportTypesScreen", "ScoresScreen", "LiveBetsSportTypesScreen", "LiveScoresScreen", "LiveEventsCalendarScreen", "Helpdesk.HelpdeskScreen" };
            // Drawer rows 0 to 5 open their screens in this order; row 6 is Exit.
            for (int row = 0; row < screens.Length; row++)
            {
                Assert.StartsWith("Activity GUIAndroid.Screens." + screens[row], phone.Execute("child expandableListView " + row + " -1"));
                Assert.StartsWith("Activity GUIAndroid.Screens.MainScreen", phone.Execute("back"));
            }
            // Exit asks first. Negative keeps the app on the home screen, and positive ends it.
            string exit = phone.Execute("child expandableListView 6 -1");
            Assert.Contains("Do you want to exit?", exit);
            Assert.StartsWith("Activity GUIAndroid.Screens.MainScreen", phone.Execute("tap negative"));
            phone.Execute("child expandableListView 6 -1");
            phone.Execute("tap positive");
            Assert.True(phone.AppEnded);
        }

        [Fact]
        public void ExitThenYesEndsTheAppAndTellsThePeriodicServiceToStop()
        {
            var phone = Start(out _);
            Assert.Contains("Do you want to exit?", phone.Execute("menu action_exit"));
            // Once the app has ended, no activity is left to show.
            Assert.StartsWith("(no activity", phone.Execute("tap positive"));
            Assert.True(phone.AppEnded);
            // Ending the app must send ACTION_EXIT to the periodic service, as read back from the
            // host's service log.
            Assert.Contains(AndroidStandIn.Host.ServiceLog, line => line.Contains("act=" + GUIAndroidService.PeriodicTasksService.ACTION_EXIT));
        }

        [Fact]
        public void SettingsSurviveARestartOfTheAppWithTheSameDataFolder()
        {
            string data = Path.Combine(Path.GetTempPath(), "phone-tests-restart");
            // Clearing the folder makes the first start show the default 30 instead of whatever a
            // past run left.
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            var phone = new PhoneHost();
            phone.Start("127.0.0.1:" + server.Port, data);
            Assert.Contains("#etBetsRefreshPeriod \"30\"", phone.Execute("tap flLanguage"));
            phone.Execute("type etBetsRefreshPeriod 45");

            // A second host on the same folder must read back the 45 typed into the first one.
            var restarted = new PhoneHost();
            restarted.Start("127.0.0.1:" + server.Port, data);
            Assert.Contains("#etBetsRefreshPeriod \"45\"", restarted.Execute("tap flLanguage"));
        }
    }
}
