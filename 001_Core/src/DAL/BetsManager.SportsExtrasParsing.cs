/*
 * Turns a parsed API reply, held as nested string-keyed dictionaries of sports, championships and
 * events, into betting model objects. GetSports reads each event's fields after checking their
 * types and hands any event line to ParseLine, which registers the event's sport and fills the
 * event's main coefficients through ParseCommonExtrasLine. GetExtras walks the same nesting but
 * keeps only each event's extras, as group containers in Id order keyed by a long read from the
 * event. Both run their parse inside a started task and return completed-event args holding the
 * result and ea.Error; a parse failure caught at the top level leaves the result null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core.DAL;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// The result holds only sports that have at least one event with a line, because ParseLine
        /// is the one place that adds to the dictionary. A non-numeric key makes long.Parse throw:
        /// at sport or championship level that entry is reported and skipped. Any failure inside an
        /// event, including inside ParseLine, ends the whole parse with a GeneralError and a null
        /// result.
        /// </summary>
        public async Task<BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetSports(BL.BaseApiCallCompletedEventArgs ea, bool isFromTotoBets)
        {
            // This stays null when the call already failed, so the returned args carry null sports
            // along with the incoming error.
            Dictionary<long, SportType> sports = null;

            // StartNew with an async lambda yields a Task<Task>. The first await gets the inner
            // task and the second waits for the lambda body to finish, including its awaited
            // ParseLine calls, so sports is complete before the result is built.
            await await Task.Factory.StartNew(async () =>
            {
                if (ea.Error != null)
                    return;
                sports = new Dictionary<long, SportType>();

                try
                {
                    // The top-level sports attribute is optional; when it is absent, the result is
                    // an empty dictionary with no error.
                    if (BaseParser.HasOptionalAttribute(ea.Reply, global::e.a(36619), typeof(Dictionary<string, object>), global::e.a(36524)))
                        foreach (var sportPair in ea.Reply[global::e.a(36619)] as Dictionary<string, object>)
                        {
                            try
                            {
                                // One SportType is made per sport key, and every championship and
                                // event below points back to this instance, which is what
                                // ParseLine stores.
                                var s = new SportType(long.Parse(sportPair.Key), null);

                                // Each level's path is formatted from its parent's path and its
                                // own key, and is passed to the attribute checks and to ParseLine.
                                string sportPath = string.Format(global::e.a(36524), sportPair.Key);
                                BaseParser.CheckAttribute(sportPair.Value, global::e.a(36385), typeof(Dictionary<string, object>), sportPath);
                                foreach (var champPair in (sportPair.Value as Dictionary<string, object>)[global::e.a(36385)] as Dictionary<string, object>)
                                {
                                    try
                                    {
                                        var c = new Championship(long.Parse(champPair.Key), null, s);
                                        string champPath = string.Format(global::e.a(36556), sportPath, champPair.Key);
                                        BaseParser.CheckAttribute(champPair.Value, global::e.a(36511), typeof(Dictionary<string, object>), champPath);
                                        foreach (var eventPair in (champPair.Value as Dictionary<string, object>)[global::e.a(36511)] as Dictionary<string, object>)
                                        {
                                            try
                                            {
                                                var e = new SportEvent(long.Parse(eventPair.Key), null, null, c);
                                                string eventPath = string.Format(global::e.a(36562), champPath, eventPair.Key);
                                                // These type checks run before the reads below,
                                                // whose casts and as-conversions rely on those
                                                // types.
                                                BaseParser.CheckAttribute(eventPair.Value, global::e.a(36484), typeof(long), eventPath);
                                                BaseParser.CheckAttribute(eventPair.Value, global::e.a(36591), typeof(bool), eventPath);
                                                BaseParser.CheckAttribute(eventPair.Value, global::e.a(36598), typeof(string), eventPath);
                                                BaseParser.CheckAttribute(eventPair.Value, global::e.a(36618), typeof(long), eventPath);
                                                BaseParser.CheckAttribute(eventPair.Value, global::e.a(36619), typeof(long), eventPath);
                                                BaseParser.CheckAttribute(eventPair.Value, global::e.a(36506), typeof(string), eventPath);
                                                // When the value is not a long, as yields null, and
                                                // Convert.ToString of a null object gives an empty
                                                // string rather than throwing.
                                                e.Score = Convert.ToString((eventPair.Value as Dictionary<string, object>)[global::e.a(36487)] as long?);
                                                // This is a direct cast, so a missing key or a
                                                // non-bool value throws and, being inside the event
                                                // try, aborts the whole parse.
                                                e.isFinished = (bool)(eventPair.Value as Dictionary<string, object>)[global::e.a(36591)];
                                                e.GameId = (eventPair.Value as Dictionary<string, object>)[global::e.a(36484)] as long?;
                                                // StartDate, like AwayTeamId below, falls back to 0
                                                // when the value is not a long.
                                                e.StartDate = (eventPair.Value as Dictionary<string, object>)[global::e.a(36619)] as long? ?? 0L;

                                                e.Name = (eventPair.Value as Dictionary<string, object>)[global::e.a(36598)] as string;
                                                long homeTeamId;
                                                // The home team Id arrives as a string, and a failed
                                                // TryParse gives 0 instead of throwing: "123" gives
                                                // 123, while "abc" or null gives 0.
                                                e.HomeTeamId = long.TryParse((eventPair.Value as Dictionary<string, object>)[global::e.a(36506)] as string, out homeTeamId) ? homeTeamId : 0L;
                                                e.AwayTeamId = (eventPair.Value as Dictionary<string, object>)[global::e.a(36618)] as long? ?? 0L;

                                                // Events without a line object are still parsed but
                                                // never cause their sport to be added to sports.
                                                if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36520), typeof(Dictionary<string, object>), eventPath))
                                                {
                                                    await ParseLine(sports, (eventPair.Value as Dictionary<string, object>)[global::e.a(36520)] as Dictionary<string, object>, eventPath, e, ea);
                                                }
                                            }
                                            catch (System.Exception ex)
                                            {
                                                Logging.Error(ex.Message);

                                                // Unlike the sport and championship catches, an
                                                // event failure records an error, drops everything
                                                // parsed so far and returns from the lambda, which
                                                // ends all the loops.
                                                ea.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.GeneralError, ea.Url, ex.Message, null, null);

                                                sports = null;

                                                return;
                                            }
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // A championship-level failure, such as a bad key, is only
                                        // reported; the loop moves on to the next championship,
                                        // and sports already added stay.
                                        CallError.ProcessNotification(ea.Url, ex.Message);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                CallError.ProcessNotification(ea.Url, ex.Message);
                            }
                        }
                }
                catch (System.Exception ex)
                {
                    // Reached when something outside the per-sport try throws; it is marked as a
                    // structure error rather than a general one.
                    ea.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, ea.Url, ex.Message, null, null);
                    sports = null;
                }
            });

            // ea.Error is whatever the lambda left: the incoming error, a parse error set above,
            // or null.
            return new BL.Managers.BetsManager.GetSportsCompletedEventArgs(sports, ea.Error);
        }

        /// <summary>
        /// Puts the event's sport into sports, then parses the event's line (its odds groups) into
        /// the event's main coefficients.
        /// </summary>
        private async Task ParseLine(Dictionary<long, SportType> sports, Dictionary<string, object> line, string path, SportEvent ev, BL.BaseApiCallCompletedEventArgs args)
        {
            // The event's parent is its championship, and that championship's parent is the sport,
            // as the constructors in GetSports and GetExtras set them up.
            var sport = ev.Parent.Parent;
            // Many events share one SportType instance, so only the first event adds it; without
            // this check Add would throw on the duplicate key.
            if (!sports.ContainsKey(sport.Id))
                sports.Add(sport.Id, sport);
            // The coefficients are filled into the event's own MainCoefficients, so the parsed
            // odds land on the event object rather than in sports.
            await ParseCommonExtrasLine(ev.MainCoefficients, line, path, ev, args);
        }

        /// <summary>
        /// Results are keyed by a long attribute read from each event, not by the event's own key.
        /// Failures at every level inside the sports loop are only reported and skipped, so one bad
        /// event does not drop the rest; only a failure outside that loop nulls the result.
        /// </summary>
        public async Task<BL.Managers.BetsManager.GetExtrasCompletedEventArgs> GetExtras(ApiCallCompletedEventArgs ea)
        {
            // This stays null when the call already failed, so the args carry null extras together
            // with the incoming error.
            Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> extras = null;

            // The double await waits until the async lambda, including every awaited
            // ParseCommonExtrasLine call, has finished before extras is returned.
            await await Task.Factory.StartNew(async () =>
            {
                if (ea.Error != null)
                    return;
                extras = new Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>>();

                try
                {
                    if (BaseParser.HasOptionalAttribute(ea.Reply, global::e.a(36651), typeof(Dictionary<string, object>), global::e.a(36693)))
                        foreach (var sportPair in ea.Reply[global::e.a(36651)] as Dictionary<string, object>)
                        {
                            try
                            {
                                var s = new SportType(long.Parse(sportPair.Key), null);

                                var sportPath = string.Format(global::e.a(36834), sportPair.Key);
                                BaseParser.CheckAttribute(sportPair.Value, global::e.a(36851), typeof(Dictionary<string, object>), sportPath);
                                foreach (var champPair in (sportPair.Value as Dictionary<string, object>)[global::e.a(36851)] as Dictionary<string, object>)
                                {
                                    try
                                    {
                                        var c = new Championship(long.Parse(champPair.Key), null, s);
                                        var champPath = string.Format(global::e.a(35910), sportPath, champPair.Key);
                                        BaseParser.CheckAttribute(champPair.Value, global::e.a(36436), typeof(Dictionary<string, object>), champPath);
                                        foreach (var evPair in (champPair.Value as Dictionary<string, object>)[global::e.a(36436)] as Dictionary<string, object>)
                                        {
                                            try
                                            {
                                                var e = new SportEvent(long.Parse(evPair.Key), null, null, c);

                                                var eventPath = string.Format(global::e.a(36277), champPath, evPair.Key);
                                                // Only events that carry an extras object
                                                // contribute, and the long key attribute is checked
                                                // only for those events.
                                                if (BaseParser.HasOptionalAttribute(evPair.Value, global::e.a(36640), typeof(Dictionary<string, object>), eventPath))
                                                {
                                                    BaseParser.CheckAttribute(evPair.Value, global::e.a(36388), typeof(long), eventPath);
                                                    var containers = new Dictionary<long, SportEvent.GroupsContainer>();
                                                    await this.ParseCommonExtrasLine(containers, (evPair.Value as Dictionary<string, object>)[global::e.a(36640)] as Dictionary<string, object>, eventPath, e, ea);
                                                    // The containers are rebuilt, keyed by Id and
                                                    // inserted in ascending Id order. ToDictionary
                                                    // throws if two containers share an Id, and the
                                                    // event catch reports that.
                                                    containers = (from e1 in containers.Values orderby e1.Id select e1).ToDictionary(e1 => e1.Id);
                                                    // A second event with the same key makes Add throw;
                                                    // that event is reported and skipped, and the first
                                                    // event's groups are kept.
                                                    extras.Add((long)(evPair.Value as Dictionary<string, object>)[global::e.a(36388)], containers);
                                                    containers = null;
                                                }
                                            }
                                            catch (System.Exception ex)
                                            {
                                                // Here an event-level failure only skips that event,
                                                // unlike in GetSports, where it ends the whole
                                                // parse.
                                                CallError.ProcessNotification(ea.Url, ex.Message);
                                            }
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        CallError.ProcessNotification(ea.Url, ex.Message);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                CallError.ProcessNotification(ea.Url, ex.Message);
                            }
                        }
                }
                catch (System.Exception ex)
                {
                    Logging.Error(ex.Message);
                    // Only this outer catch logs, sets a structure error and nulls extras; the
                    // inner catches leave ea.Error untouched.
                    ea.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, ea.Url, ex.Message, null, null);

                    extras = null;
                }
            });

            // ea.Error here is either the incoming error, the structure error set above, or null.
            return new BL.Managers.BetsManager.GetExtrasCompletedEventArgs(extras, ea.Error);
        }
    }
}
