/*
 * Passes score requests through to the data layer and holds the reply as sport types keyed by id,
 * each with its leagues and their events. Each manager method awaits the matching
 * Core.DAL.ScoresManager call and returns its result unchanged. GetScoresCompletedEventArgs keeps
 * a payload that ApplyChanges either replaces with a snapshot or patches with an incremental
 * update.
 */
using Core.DAL;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Core.BL.Managers
{
    public static class ScoresManager
    {
        public async static Task<GetScoresCompletedEventArgs> GetLiveScoresTaskAsync(CancellationToken token, long md, string LangIso3)
        {
            return await Core.DAL.ScoresManager.GetLiveScoresTaskAsync(token, md, LangIso3);
        }

        public async static Task<GetScoresCompletedEventArgs> GetScoresTask(CancellationToken token, DateTime date, long md, string LangIso3)
        {
            return await Core.DAL.ScoresManager.GetScoresTaskAsync(token, date, md, LangIso3);
        }

        /// <summary>
        /// This overload takes two md values and a CacheResult flag that defaults to true, and
        /// hands all of them to the data layer as given.
        /// </summary>
        public async static Task<GetScoresCompletedEventArgs> GetScoresTask(CancellationToken token, DateTime date, long md1, long md2,
            string LangIso3, bool CacheResult = true)
        {
            return await Core.DAL.ScoresManager.GetScoresTaskAsync(token, date, md1, md2, LangIso3, CacheResult);
        }

        /// <summary>
        /// Both score sets and the date go to the data layer's MergeScores, which builds the merged
        /// result.
        /// </summary>
        public async static Task<GetScoresCompletedEventArgs> GetMergedScoresTask(GetScoresCompletedEventArgs scores1, GetScoresCompletedEventArgs scores2, DateTime date)
        {
            return await Core.DAL.ScoresManager.MergeScores(scores1, scores2, date);
        }

        [Serializable]
        public class GetScoresCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
        {
            /// <summary>
            /// NonSerialized drops this field from binary serialization, so after a round trip it
            /// holds zero.
            /// </summary>
            [NonSerialized]
            public long ScoresModifyDate2;
            /// <summary>
            /// This property reads and writes the base HttpModifyDate, so setting it and setting
            /// HttpModifyDate change the same value.
            /// </summary>
            public long ScoresModifyDate1
            {
                get { return HttpModifyDate; }
                set { HttpModifyDate = value; }
            }

            public GetScoresCompletedEventArgs(Dictionary<long, SportType> reply, Int64 timestamp, Core.DL.CallError error)
                : base(reply, timestamp, error)
            {
            }

            public GetScoresCompletedEventArgs(Dictionary<long, SportType> reply, List<Int64> deletedEvents, Int64 timestamp,
                Core.DL.CallError error)
                : base(reply, deletedEvents, timestamp, error)
            {
            }

            override public async Task ApplyChanges(BasePayloadCompletedEventArgs<SportType> modifyInfo, bool GcCollect = false)
            {
                // A snapshot replaces the held items outright. An update's new or changed events go
                // into the held sport types and leagues, and its deleted events are taken out. The
                // timestamp follows the update; the error is left untouched.
                if (modifyInfo.IsSnapshot)
                {
                    // The dictionary reference is taken over, not copied, so later changes through
                    // either object show in both.
                    NewOrModifiedItems = modifyInfo.NewOrModifiedItems;
                }
                else
                {
                    foreach (var sportType in modifyInfo.NewOrModifiedItems.Values)
                    {
                        if (!NewOrModifiedItems.ContainsKey(sportType.Id))
                            NewOrModifiedItems.Add(sportType.Id, new SportType(sportType.Id, sportType.Name));
                        var heldSportType = NewOrModifiedItems[sportType.Id];
                        foreach (var championship in sportType.Championships.Values)
                        {
                            // The constructor adds the new league to the held sport type.
                            if (!heldSportType.Championships.ContainsKey(championship.Id))
                                new Championship(championship.Id, championship.Name, heldSportType);
                            foreach (var sportEvent in championship.Events.Values)
                                heldSportType.Championships[championship.Id].Events[sportEvent.Id] = sportEvent;
                        }
                    }
                    // Deletions run after additions and across every held league. An id that is
                    // both added and deleted ends up removed, and an id that is not held is
                    // skipped.
                    foreach (var sportType in NewOrModifiedItems.Values)
                        foreach (var championship in sportType.Championships.Values)
                            foreach (var eventId in modifyInfo.DeletedEventsIds)
                                championship.Events.Remove(eventId);
                }
                HttpModifyDate = modifyInfo.HttpModifyDate;
            }
        }
    }
}
