using System.Collections.Generic;
using System.Threading.Tasks;
using Core.BL;
using Core.DL;
using Xunit;
using BetsManager = Core.BL.Managers.BetsManager;

namespace Tests
{
    public class PayloadRulesTests
    {
        /// <summary>
        /// The constructors link each championship and event into its parent, so the event needs no
        /// variable and is still found under championship 10. The comment tags whose data ends up
        /// held.
        /// </summary>
        static Dictionary<long, SportType> Sports(long eventId, string comment)
        {
            var sport = new SportType(1, "Football");
            var championship = new Championship(10, "Premier", sport);
            new SportEvent(eventId, "Reds", "Blues", championship).Comment = comment;
            return new Dictionary<long, SportType> { { sport.Id, sport } };
        }

        /// <summary>
        /// The counter orders the frames, and modifyDate becomes the held date once the frame
        /// applies.
        /// </summary>
        static BetsManager.WebSocketMessageReceivedEventArgs Frame(long counter, long modifyDate, string comment)
        {
            var raw = new WebSocketMessageRawDataReceivedEventArgs(counter, WebSocketType.LiveBets, WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType.Events, modifyDate, null);
            return new BetsManager.WebSocketMessageReceivedEventArgs(Sports(100, comment), raw, null);
        }

        [Fact]
        public async Task SnapshotReplacesEverythingHeld()
        {
            var held = new SportTypePayloadCompletedEventArgs(Sports(100, "held"), new List<long>(), 10, null);

            // A snapshot drops event 100 instead of merging with it, and its date becomes the held
            // date.
            await held.ApplyChanges(new SportTypePayloadCompletedEventArgs(Sports(200, "new"), new List<long>(), 20, null).SetIsSnapshot(true));

            var championship = held.NewOrModifiedItems[1].Championships[10];
            Assert.Equal(new long[] { 200 }, championship.Events.Keys);
            Assert.Equal(20, held.HttpModifyDate);
        }

        [Fact]
        public async Task FramesApplyInCounterOrderAndAGapAsksForChanges()
        {
            var held = new SportTypePayloadCompletedEventArgs(Sports(100, "held"), new List<long>(), 10, null);
            var asked = new List<long>();
            held.GetChangesNeededEvent += md => asked.Add(md);

            // Frame 2 comes before frame 1. The end state holds frame 2's data and date with no
            // request for changes, so frames are put back in counter order rather than applied as
            // they arrive.
            await held.ApplyWebSocketChanges(Frame(2, 12, "second"));
            await held.ApplyWebSocketChanges(Frame(1, 11, "first"));
            Assert.Equal("second", held.NewOrModifiedItems[1].Championships[10].Events[100].Comment);
            Assert.Equal(12, held.HttpModifyDate);
            Assert.Empty(asked);

            // Counter 4 after 2 skips 3. That asks once for changes since the last applied date,
            // 12.
            await held.ApplyWebSocketChanges(Frame(4, 14, "fourth"));
            Assert.Equal(new long[] { 12 }, asked);
        }
    }
}
