/*
 * Turns replies from the scores service into trees of sport types, championships and events, and
 * exposes static task-based calls that fetch and return those trees. One shared instance holds the
 * data source. Each public call awaits a raw reply from it and hands the reply to one of two
 * parsers: one for dated score lists, one for live scores with snapshot handling. Parsing walks
 * nested dictionaries level by level; a bad item is reported through CallError.ProcessNotification
 * and skipped, while a failure outside those levels turns the whole reply into a parse error. The
 * dated call can fetch two adjacent days, cache each, and merge them into one tree limited to
 * events on the requested date.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GetScoresCompletedEventArgs = Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs;

namespace Core.DAL
{
    /// <summary>
    /// The public entry points are static and all go through the instance in Sm. The parsers keep
    /// their work in locals, so the data source is the only state shared between calls.
    /// </summary>
    public class ScoresManager
    {
        /// <summary>
        /// Created once when the type is initialized. Every static call below uses it to reach
        /// ScoresDataSource and the two parsers.
        /// </summary>
        private static ScoresManager Sm = new ScoresManager();

        /// <summary>
        /// Issues the raw requests; it is assigned only in the constructor.
        /// </summary>
        private ScoresSource ScoresDataSource;

        protected ScoresManager()
        {
            ScoresDataSource = new ScoresSource();
        }

        /// <summary>
        /// Parses a dated scores reply into sport types keyed by Id, and also returns ModDate (0
        /// when absent) and the call's error. When e already carries an error, parsing is skipped
        /// and null items are returned. Unlike the live overload, newItems also stays null when the
        /// reply has no SportTypes at all.
        /// </summary>
        private GetScoresCompletedEventArgs HandleScoreResponse(ApiCallCompletedEventArgs e)
        {
            Dictionary<long, SportType> newItems = null;
            long modifyDate = 0;
            if (e.Error == null)
            {
                try
                {
                    if (e.Reply.HasOptionalAttribute("SportTypes",typeof(Dictionary<string, object>)))
                    {
                        CultureInfo ic = CultureInfo.InvariantCulture;
                        // Fixed pattern read with the invariant culture. A value with a zone
                        // suffix, fractional seconds or any other extra text fails ParseExact.
                        const string timeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
                        newItems = new Dictionary<long, SportType>();
                        var types = e.Reply["SportTypes"] as Dictionary<string, object>;
                        foreach (KeyValuePair<string, object> sportType in types)
                        {
                            try
                            {
                                // stId, chId and evId build a slash path that is used only in
                                // error messages. A bad event therefore reads like "3/12/845": the
                                // keys of its sport type, group and event.
                                var stId = string.Format("{0}", sportType.Key);
                                SportType st;
                                var stType = sportType.Value as Dictionary<string, object>;
                                long stTypeId = 0;
                                // Any exception from these checks or the casts below goes to the
                                // catch at the end of this sport type's block. That catch reports
                                // it and skips the rest of this sport type only.
                                stType.CheckAttribute("Id", typeof(long), stId);
                                stType.CheckAttribute("O", typeof(string), stId);
                                st = new SportType((stTypeId = (long)stType["Id"]), Convert.ToString(stType["O"]));
                                // The sport type is stored before Groups is checked, so a sport
                                // type whose Groups is missing or mistyped is still returned, just
                                // without championships from this reply.
                                newItems.Add(stTypeId, st);
                                stType.CheckAttribute("Groups", typeof(Dictionary<string, object>), stId);

                                var champs = stType["Groups"] as Dictionary<string, object>;
                                foreach (var champ in champs)
                                {
                                    try
                                    {
                                        var chId = string.Format("{0}/{1}", stId, champ.Key);
                                        Championship ch;

                                        var championship = champ.Value as Dictionary<string, object>;
                                        championship.CheckAttribute("Id", typeof(long), chId);
                                        championship.CheckAttribute("O", typeof(string), chId);
                                        // ch is not added to any collection here. It is only
                                        // handed to each SportEvent below as its parent.
                                        ch = new Championship((long) championship["Id"], Convert.ToString(championship["O"]), st);
                                        championship.CheckAttribute("Events", typeof(Dictionary<string, object>), chId);
                                        var events = championship["Events"] as Dictionary<string, object>;
                                        foreach (var eve in events)
                                        {
                                            try
                                            {
                                                var evId = string.Format("{0}/{1}", chId, eve.Key);
                                                var evt = eve.Value as Dictionary<string, object>;
                                                long evtId;
                                                string evtName, evtTeam2;
                                                evt.CheckAttribute("Id", typeof(long), evId);
                                                evtId = (long) evt["Id"];
                                                evt.CheckAttribute("O", typeof(string), evId);
                                                evtName = Convert.ToString(evt["O"]);

                                                SportEvent game;
                                                // O1E is optional. Without it, the event is built
                                                // with null in place of the second name.
                                                if (evt.HasOptionalAttribute("O1E", typeof (string), evId))
                                                {
                                                    evtTeam2 = Convert.ToString(evt["O1E"]);
                                                    game = new SportEvent(evtId, evtName, evtTeam2, ch);
                                                }
                                                else
                                                {
                                                    game = new SportEvent(evtId, evtName, null, ch);
                                                }
                                                // Each optional text field is copied only when it is
                                                // present with the expected type. A missing field
                                                // leaves the event's property as the constructor set
                                                // it.
                                                if (evt.HasOptionalAttribute("SC", typeof (string), evId))
                                                {
                                                    game.Score = Convert.ToString(evt["SC"]);
                                                }
                                                if (evt.HasOptionalAttribute("SA", typeof(string), evId))
                                                {
                                                    game.AdditionalScore = Convert.ToString(evt["SA"]);
                                                }
                                                if (evt.HasOptionalAttribute("V", typeof (string), evId))
                                                {
                                                    game.Comment = Convert.ToString(evt["V"]);
                                                }
                                                if (evt.HasOptionalAttribute("SI", typeof (string), evId))
                                                {
                                                    game.IntermediateScores = Convert.ToString(evt["SI"]);
                                                }
                                                // Unlike the fields above, D is required, so an
                                                // event without a begin time is reported and skipped
                                                // by the per-event catch.
                                                evt.CheckAttribute("D", typeof (string), evId);
                                                try
                                                {
                                                    game.BeginTime = DateTime.ParseExact(Convert.ToString(evt["D"]), timeFormat, ic);
                                                }
                                                catch(Exception ex)
                                                {
                                                    // Rewraps the parse failure with the event path, for
                                                    // example "3/12/845.D:" followed by the original
                                                    // message, which the per-event catch then reports.
                                                    // The original exception type and stack trace are
                                                    // not kept.
                                                    throw new Exception(string.Format("{0}.D:{1}",evId,ex.Message));
                                                }

                                                if (evt.HasOptionalAttribute("E", typeof(List<object>), evId))
                                                {
                                                    // gr and esg track the group of the most recent
                                                    // grouped entry, so grouping goes by runs. GR values
                                                    // A, A, B, A give three groups (A, B, A), because A
                                                    // returning after B starts a new group. Entries
                                                    // without GR attach straight to the event and do not
                                                    // end a run, so A, none, A stays one group.
                                                    string gr = null;
                                                    const string grEvId = "{0}.E";
                                                    var gEvId = string.Format(grEvId, evId);
                                                    ExtraScoreGroup esg = null;
                                                    var xScores = evt["E"] as List<object>;
                                                    foreach (var xScore in xScores)
                                                    {
                                                        string grName;
                                                        // HasOptionalAttribute is called on the element as a
                                                        // plain object; the casts below treat every element
                                                        // as a dictionary.
                                                        if (xScore.HasOptionalAttribute("GR", typeof (string), gEvId))
                                                        {
                                                            grName = Convert.ToString((xScore as Dictionary<string, object>)["GR"]);
                                                        }
                                                        else
                                                        {
                                                            grName = null;
                                                        }
                                                        var xTitle = xScore.HasOptionalAttribute("I", typeof (string), gEvId) ? Convert.ToString((xScore as Dictionary<string, object>)["I"]) : "";
                                                        xScore.CheckAttribute("C", typeof (long), gEvId);
                                                        xScore.CheckAttribute("V", typeof (string), gEvId);
                                                        if (grName == null)
                                                        {
                                                            // The created object is not kept here, so any link
                                                            // to the event can only come through the owner
                                                            // argument given to the constructor.
                                                            new ExtraScoreSingle((long) (xScore as Dictionary<string, object>)["C"],
                                                                                 Convert.ToString(
                                                                                     (xScore as Dictionary<string, object>)["V"]),
                                                                                 xTitle, game);
                                                        }
                                                        else
                                                        {
                                                            if(gr != grName)
                                                            {
                                                                esg = new ExtraScoreGroup(grName,game);
                                                                gr = grName;
                                                            }
                                                            new ExtraScoreSingle((long)(xScore as Dictionary<string, object>)["C"],
                                                                Convert.ToString(
                                                                    (xScore as Dictionary<string, object>)["V"]),
                                                                xTitle, esg);
                                                        }
                                                    }
                                                    // ExtrasCount is set only when E is present;
                                                    // otherwise it keeps whatever value the event
                                                    // already had.
                                                    game.ExtrasCount = game.ExtraScores.Count;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Reports this event's failure with its path message
                                                // and moves on to the next event. The rest of the
                                                // reply is unaffected.
                                                CallError.ProcessNotification(e.Url,ex.Message);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Same handling one level up: the rest of this
                                        // championship is skipped and the next group is parsed.
                                        CallError.ProcessNotification(e.Url, ex.Message);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Same handling at the sport type level; the sport type may
                                // already be in newItems by this point.
                                CallError.ProcessNotification(e.Url, ex.Message);
                            }
                        }
                    }

                    // ModDate is read whether or not SportTypes was present, so a reply carrying
                    // only a modify date still returns that date.
                    if(e.Reply.HasOptionalAttribute("ModDate",typeof(long)))
                    {
                        modifyDate = (long) e.Reply["ModDate"];
                    }
                }
                catch (Exception ex)
                {
                    Logging.Error(ex.Message);
                    // Overwrites e.Error and drops any partly built items, so callers get either
                    // parsed items or null with a Parse error. modifyDate is still 0 here, because
                    // it is assigned last.
                    e.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, e.Url, ex.Message, null, null);
                    newItems = null;
                }
            }
            return new GetScoresCompletedEventArgs(newItems, modifyDate, e.Error);
        }

        /// <summary>
        /// Parses a live scores reply. It differs from the dated parser in several ways. newItems
        /// starts empty, so a valid reply without SportTypes gives an empty dictionary. Events is
        /// optional per group. SV is required. The Split list of event ids is returned as well.
        /// isSnapshot is only stored on the result and does not affect parsing.
        /// </summary>
        private GetScoresCompletedEventArgs HandleScoreResponse(ApiCallCompletedEventArgs e, bool isSnapshot)
        {
            Dictionary<long, SportType> newItems = null;
            List<long> liveEventIds = null;
            long modifyDate = 0;
            if (e.Error == null)
            {
                try
                {
                    CultureInfo ic = CultureInfo.InvariantCulture;
                    const string timeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
                    newItems = new Dictionary<long, SportType>();
                    if (e.Reply.HasOptionalAttribute("SportTypes", typeof(Dictionary<string, object>)))
                    {
                        var types = e.Reply["SportTypes"] as Dictionary<string, object>;
                        foreach (KeyValuePair<string, object> sportType in types)
                        {
                            try
                            {
                                var stId = string.Format("{0}", sportType.Key);
                                SportType st;
                                var stType = sportType.Value as Dictionary<string, object>;
                                long stTypeId = 0;
                                stType.CheckAttribute("Id", typeof(long), stId);
                                stType.CheckAttribute("O", typeof (string), stId);
                                st = new SportType((stTypeId = (long) stType["Id"]), Convert.ToString(stType["O"]));
                                newItems.Add(stTypeId, st);
                                stType.CheckAttribute("Groups", typeof(Dictionary<string, object>), stId);

                                var champs = stType["Groups"] as Dictionary<string, object>;
                                foreach (var champ in champs)
                                {
                                    try
                                    {
                                        // Here the path omits the sport type key, so event paths
                                        // read like "12/845".
                                        var chId = string.Format("{0}", champ.Key);
                                        Championship ch;

                                        var championship = champ.Value as Dictionary<string, object>;
                                        championship.CheckAttribute("Id", typeof(long), chId);
                                        championship.CheckAttribute("O", typeof(string), chId);
                                        ch = new Championship((long) championship["Id"], Convert.ToString(championship["O"]), st);
                                        if (championship.HasOptionalAttribute("Events", typeof(Dictionary<string, object>), chId))
                                        {
                                            var events = championship["Events"] as Dictionary<string, object>;
                                            foreach (var eve in events)
                                            {
                                                try
                                                {
                                                    var evId = string.Format("{0}/{1}", chId, eve.Key);
                                                    var evt = eve.Value as Dictionary<string, object>;
                                                    long evtId;
                                                    string evtName, evtTeam2;
                                                    evt.CheckAttribute("Id", typeof(long), evId);
                                                    evtId = (long) evt["Id"];
                                                    evt.CheckAttribute("O", typeof(string), evId);
                                                    evtName = Convert.ToString(evt["O"]);

                                                    SportEvent game;
                                                    if (evt.HasOptionalAttribute("O1E", typeof(string), evId))
                                                    {
                                                        evtTeam2 = Convert.ToString(evt["O1E"]);
                                                        game = new SportEvent(evtId, evtName, evtTeam2, ch);
                                                    }
                                                    else
                                                    {
                                                        game = new SportEvent(evtId, evtName, null, ch);
                                                    }
                                                    // SV must be present. A value matching none of the
                                                    // three listed statuses leaves Status as the
                                                    // constructor set it, without any error.
                                                    evt.CheckAttribute("SV", typeof(long), evId);
                                                    var status = (long) evt["SV"];
                                                    switch (status)
                                                    {
                                                        case (long) SportEvent.EventStatus.Paused:
                                                            game.Status = SportEvent.EventStatus.Paused;
                                                            break;
                                                        case (long) SportEvent.EventStatus.Running:
                                                            game.Status = SportEvent.EventStatus.Running;
                                                            break;
                                                        case (long) SportEvent.EventStatus.Finished:
                                                            game.Status = SportEvent.EventStatus.Finished;
                                                            break;
                                                    }
                                                    if (evt.HasOptionalAttribute("SC", typeof(string), evId))
                                                    {
                                                        game.Score = Convert.ToString(evt["SC"]);
                                                    }
                                                    // In this reply the comment comes from SV1, not V,
                                                    // and LI supplies the statistics link.
                                                    if (evt.HasOptionalAttribute("SV1", typeof(string), evId))
                                                    {
                                                        game.Comment = Convert.ToString(evt["SV1"]);
                                                    }
                                                    if (evt.HasOptionalAttribute("SI", typeof(string), evId))
                                                    {
                                                        game.IntermediateScores = Convert.ToString(evt["SI"]);
                                                    }
                                                    if (evt.HasOptionalAttribute("LI", typeof(string), evId))
                                                    {
                                                        game.StatLink = Convert.ToString(evt["LI"]);
                                                    }
                                                    // The begin time is optional here. When DT is
                                                    // missing, BeginTime keeps its constructor value; a
                                                    // malformed DT is still reported and the event
                                                    // skipped.
                                                    if (evt.HasOptionalAttribute("DT", typeof (string), evId))
                                                    {
                                                        try
                                                        {
                                                            game.BeginTime = DateTime.ParseExact(Convert.ToString(evt["DT"]), timeFormat,
                                                                                     ic);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            throw new Exception(string.Format("{0}.DT:{1}", evId, ex.Message));
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    CallError.ProcessNotification(e.Url, ex.Message);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        CallError.ProcessNotification(e.Url, ex.Message);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                CallError.ProcessNotification(e.Url, ex.Message);
                            }
                        }
                    }
                    // Each Split element is unboxed straight to long. An element boxed as any
                    // other type throws, and the outer catch then discards the whole reply, not
                    // just this list.
                    if (e.Reply.HasOptionalAttribute("Split", typeof(List<object>)))
                    {
                        liveEventIds = new List<long>();
                        var eventIds = e.Reply["Split"] as List<object>;
                        foreach (var evtId in eventIds)
                        {
                            liveEventIds.Add((long)evtId);
                        }
                    }
                    if (e.Reply.HasOptionalAttribute("ModDate", typeof(long)))
                    {
                        modifyDate = (long)e.Reply["ModDate"];
                    }
                }
                catch (Exception ex)
                {
                    // Both outputs are cleared together below, so a failed parse never returns
                    // sport types without the live id list or the other way round.
                    Logging.Error(ex.Message);
                    e.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, e.Url, ex.Message, null, null);
                    newItems = null;
                    liveEventIds = null;
                }
            }
            var scores = new GetScoresCompletedEventArgs(newItems, liveEventIds, modifyDate, e.Error);
            // The flag only travels on the result for callers to check.
            scores.SetIsSnapshot(isSnapshot);
            return scores;
        }

        #region Scores Task Based Api

        /// <summary>
        /// Fetches live scores changed since md. When the first reply says a snapshot is needed,
        /// that reply is dropped unparsed and a second request with md 0 is made, and its result is
        /// marked as a snapshot. Otherwise the result counts as a snapshot only when md itself was
        /// 0.
        /// </summary>
        public static async Task<GetScoresCompletedEventArgs> GetLiveScoresTaskAsync(CancellationToken token, long md, string LangIso3)
        {
            var result = await Sm.ScoresDataSource.GetLiveScoresTask(token, md, LangIso3);
            GetScoresCompletedEventArgs scores;
            if (BaseParser.IsSnapshotRequestNedded(result))
            {
                var newRes = await Sm.ScoresDataSource.GetLiveScoresTask(token, 0, LangIso3);
                scores = Sm.HandleScoreResponse(newRes, true);
            }
            else
            {
                scores = Sm.HandleScoreResponse(result, md == 0);
            }
            return scores;
        }

        /// <summary>
        /// Fetches one day's scores changed since md and parses them with the dated parser, with no
        /// caching, shifting or merging.
        /// </summary>
        public static async Task<GetScoresCompletedEventArgs> GetScoresTaskAsync(CancellationToken token,
                                                             DateTime dtDate, long md, string LangIso3)
        {
            var res = await Sm.ScoresDataSource.GetScoresTask(token, dtDate, md, LangIso3);
            return (Sm.HandleScoreResponse(res));
        }

        /// <summary>
        /// Получает список событий.
        /// </summary>
        /// <param name="date">Дата.</param>
        public static async Task<GetScoresCompletedEventArgs> GetScoresTaskAsync(CancellationToken token, DateTime date, long md1, long md2,string LangIso3, bool CacheResult = true)
        {
            // The task for the requested date always comes first in this list, and any second-day
            // task comes second. The caching and merge steps below rely on that order.
            var tasks = new List<Task<GetScoresCompletedEventArgs>>();
            var task = new Task<GetScoresCompletedEventArgs>
                (() =>
                {
                    // Blocks a pool thread until the request finishes. If the request faulted or
                    // was cancelled, Wait throws an AggregateException, which faults this task in
                    // turn.
                    var res = Sm.ScoresDataSource.GetScoresTask(token, date, md1, LangIso3);
                    res.Wait();
                    return (Sm.HandleScoreResponse(res.Result));
                });
            tasks.Add(task);
            task.Start();

            // A second day is fetched only when the day shift is nonzero and the date is before
            // today. For example, with a shift of -1 and a date two days back, the date is
            // requested with md1 and the day before it with md2.
            if(Core.BL.Managers.TimeZoneManager.CurrentDayShift != 0 && date.Date < DateTime.Now.Date)
            {
                var secondDate = date.AddDays(Core.BL.Managers.TimeZoneManager.CurrentDayShift);
                task = new Task<GetScoresCompletedEventArgs>
                    (() =>
                    {
                        var res = Sm.ScoresDataSource.GetScoresTask(token, secondDate, md2, LangIso3);
                        res.Wait();
                        return (Sm.HandleScoreResponse(res.Result));
                    });
                tasks.Add(task);
                task.Start();
            }

            // WaitAll runs on a pool thread so the caller awaits instead of blocking. If either
            // task faulted, it throws here and nothing is cached or merged.
            await Task.Factory.StartNew(() => Task.WaitAll(tasks.ToArray()));
            if (CacheResult)
            {
                // Each non-empty result is cached under the date it was requested for, the second
                // one under the shifted date, before any filtering by date.
                if(tasks.Count > 0 && tasks[0].Result.NewOrModifiedItems.Count > 0)
                {
                    CachingManager.CacheScoresToDataBase(tasks[0].Result, date, DL.LanguageMapper.CurrentLanguage);
                }

                if(tasks.Count > 1 && tasks[1].Result.NewOrModifiedItems.Count > 0)
                {
                    CachingManager.CacheScoresToDataBase(tasks[1].Result, date.AddDays(Core.BL.Managers.TimeZoneManager.CurrentDayShift), DL.LanguageMapper.CurrentLanguage);
                }
            }

            // With a nonzero shift the result always goes through MergeScores, even when only one
            // day was fetched, so events not starting on date are dropped. With no shift, the
            // first day's result is returned unfiltered, exactly as parsed.
            if (Core.BL.Managers.TimeZoneManager.CurrentDayShift != 0)
            {
                return await ScoresManager.MergeScores(tasks[0].Result, tasks.Count > 1 ? tasks[1].Result : null, date);
            }
            return tasks[0].Result;
        }

        #endregion

        /// <summary>
        /// Combines two dated results on a pool task into a new tree holding only events whose
        /// begin time falls on date. The first result's error takes priority over the second's, and
        /// the modify date is the larger of the two. scores1 must not be null, because its modify
        /// date is read unconditionally. A result carrying an error contributes its error but no
        /// events.
        /// </summary>
        public static Task<GetScoresCompletedEventArgs> MergeScores(GetScoresCompletedEventArgs scores1,GetScoresCompletedEventArgs scores2, DateTime date)
        {
            return Task<GetScoresCompletedEventArgs>.Factory.StartNew(
                () =>
                {
                    var ns = new Dictionary<long, SportType>();
                    CallError error = null;
                    if (scores1 != null && scores1.Error != null)
                    {
                        error = scores1.Error;
                    }
                    else if (scores2 != null && scores2.Error != null)
                    {
                        error = scores2.Error;
                    }
                    if (scores1 != null)
                    {
                        // scores1 is copied first with no sorting. scores2 then replaces events
                        // with the same ids and triggers the sorting pass.
                        FillFilteredByDateDictionary(ref ns, scores1, date,false);
                    }
                    if(scores2 != null)
                    {
                        FillFilteredByDateDictionary(ref ns, scores2, date, true);
                    }
                    return new GetScoresCompletedEventArgs(ns, Math.Max(scores1.ScoresModifyDate1,
                                    scores2 != null ? scores2.ScoresModifyDate1 : 0), error);
                    }
            );
        }

        /// <summary>
        /// Copies the events on date from scores into target. It creates fresh SportType and
        /// Championship entries in target as needed and reuses the source SportEvent objects as
        /// they are. Sport types and championships with no event on date never appear in target.
        /// Nothing happens when scores is null or has an error, or when target is null.
        /// </summary>
        private static void FillFilteredByDateDictionary(ref Dictionary<long, SportType> target, GetScoresCompletedEventArgs scores, DateTime date, bool checkCollision = false)
        {
            if (scores != null && scores.Error == null && target != null)
            {
                foreach (var item in scores.NewOrModifiedItems.Values)
                {
                    foreach (var c in item.Championships.Values)
                    {
                        // Only calendar days are compared, so an event late in the evening of date
                        // is kept and one just after midnight the next day is not.
                        foreach (var e in c.Events.Values.Where(e => e.BeginTime.Date == date.Date))
                        {
                            if (target.ContainsKey(item.Id))
                            {
                                if(target[item.Id].Championships.ContainsKey(c.Id))
                                {
                                    if (target[item.Id].Championships[c.Id].Events.ContainsKey(e.Id))
                                    {
                                        // An event id already in target is replaced, so when both
                                        // sources hold the same event, the later source wins.
                                        target[item.Id].Championships[c.Id].Events[e.Id] = e;
                                    }
                                    else
                                    {
                                       target[item.Id].Championships[c.Id].Events.Add(e.Id,e);
                                    }
                                }
                                else
                                {
                                    // The new league's parent is the sport type entry held in
                                    // target, not the source sport type item.
                                    target[item.Id].Championships[c.Id] = new Championship(c.Id,c.Name,target[item.Id]);
                                    target[item.Id].Championships[c.Id].Events.Add(e.Id,e);
                                }
                            }
                            else
                            {
                                // The new sport type is built from id and name only; nothing else
                                // from the source sport type is carried over.
                                target.Add(item.Id,new SportType(item.Id,item.Name));
                                target[item.Id].Championships[c.Id] = new Championship(c.Id, c.Name, target[item.Id]);
                                target[item.Id].Championships[c.Id].Events.Add(e.Id, e);
                            }
                        }
                        if (checkCollision)
                        {
                            // This reorders the source championship's own Events by begin time,
                            // not the target entry's. It runs for every championship in the
                            // source, including those with no event on date.
                            c.Events = c.Events.Values.OrderBy(ei=>ei.BeginTime).ToDictionary(ei => ei.Id); // sorting events
                        }
                    }
                    if (checkCollision)
                    {
                        // sorting championships
                        item.Championships = item.Championships.Values.OrderBy(ci => ci.Name).ToDictionary(ci => ci.Id);
                    }
                }
                if (checkCollision)
                {
                    // sorting sportTypes
                    target = target.Values.OrderBy(ui => ui.Name).ToDictionary(ui => ui.Id);
                }
            }
        }

    }
}
