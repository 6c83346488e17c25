using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.BL;
using Core.DL;
using Xunit;

namespace Tests
{
    public class SportsParserTests
    {
        /// <summary>
        /// The reply holds the edge cases checked below: Hockey has the lower order, event 101 has
        /// a text id and no name, event 102 starts before event 100, and championship 11 has no
        /// name.
        /// </summary>
        const string Reply = @"{""sports"": {
            ""1"": {""id"": 1, ""name"": ""Football"", ""order"": 2, ""championships"": {
                ""10"": {""id"": 10, ""name"": ""Premier"", ""events"": {
                    ""100"": {""id"": 100, ""ts"": ""Reds"", ""name"": ""Blues"", ""start"": ""2030/03/07 18:30"", ""status"": 1, ""OB"": 1},
                    ""101"": {""id"": ""101"", ""ts"": ""Greens""},
                    ""102"": {""id"": 102, ""ts"": ""Whites"", ""name"": ""Blacks"", ""start"": ""2030/03/06 12:00""}}},
                ""11"": {""id"": 11, ""events"": {}}}},
            ""2"": {""id"": 2, ""name"": ""Hockey"", ""order"": 1, ""championships"": {}}}}";

        [Fact]
        public async Task ReplyBecomesSportsChampionshipsAndEventsAndABadEntryIsReportedAndSkipped()
        {
            var args = new ApiCallCompletedEventArgs(fastJSON.JSON.Parse(Reply) as Dictionary<string, object>, "/line/events");

            // The reply is passed in as a parsed dictionary together with the call path.
            var result = await Core.DAL.BetsManager._me.ParsePayloadLiveEventsDetailed(args, true);

            Assert.Null(result.Error);
            // Sports come in their order; the championship without a name is dropped.
            Assert.Equal(new long[] { 2, 1 }, result.NewOrModifiedItems.Keys.ToArray());
            var football = result.NewOrModifiedItems[1];
            var premier = Assert.Single(football.Championships.Values);
            Assert.Same(football, premier.Parent);
            // The event with a text id is skipped; the others are ordered by begin time.
            Assert.Equal(new long[] { 102, 100 }, premier.Events.Keys.ToArray());
            Assert.Equal(2, premier.EventsCount);
            // With a single championship, the sport's count equals that championship's count.
            Assert.Equal(2, football.EventsCount);
            var match = premier.Events[100];
            Assert.Equal("Reds - Blues", match.Name);
            Assert.Equal(new System.DateTime(2030, 3, 7, 18, 30, 0), match.BeginTime);
            Assert.Equal(SportEvent.EventStatus.Running, match.Status);
            // Status 1 reads as Running, and "OB": 1 sets IsOdinarsOnly.
            Assert.True(match.IsOdinarsOnly);
            Assert.Same(premier, match.Parent);
            // UnsentNotifications is static, so it can also hold entries from other tests; only
            // containment is checked.
            Assert.Contains(BaseApiCallCompletedEventArgs.UnsentNotifications, n => n.ToString().Contains("e_101"));
            Assert.Contains(BaseApiCallCompletedEventArgs.UnsentNotifications, n => n.ToString().Contains("champ_11"));
        }

        /// <summary>
        /// A template row whose ID is a "block.key" path into the data, IsH marks a head row, and
        /// Text holds a single RT entry.
        /// </summary>
        static object TemplateItem(string id, string text, long head)
        {
            return new Dictionary<string, object> { { "ID", id }, { "IsH", head }, { "Text", new List<object> { new Dictionary<string, object> { { "RT", text } } } } };
        }

        [Fact]
        public void AHeadRowOfPlainTextOpensItsOwnGroupBeforeTheMarketsOfABlock()
        {
            var template = new Template(1, new List<object> { TemplateItem("", "Match", 1L), TemplateItem("B.W1", "Home", 0L) }, null, null);

            var groups = template.FillByData(7, new Dictionary<string, object> { { "B", new Dictionary<string, object> { { "W1", 1.5 } } } });

            // The head row names its own group, and the markets of block B follow in a group with
            // an empty name.
            Assert.Equal(new[] { "Match", "" }, groups.Select(g => g.Name).ToArray());
            Assert.Equal(1.5, Assert.Single(groups[1].Coefficients.Values).Value);
        }
    }
}
