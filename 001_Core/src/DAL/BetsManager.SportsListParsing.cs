/*
 * Turns the reply of a sports-list API call into a dictionary of sports keyed by SportId, each
 * filled with its championships and their events, and returns it with any error in a
 * GetSportsCompletedEventArgs. ProcessGetSports returns at once on a transport error; otherwise it
 * parses on a Task.Factory task and awaits it. Parsing walks three nested dictionaries (sports,
 * leagues, events), and each level has its own try/catch, so a bad item is reported through
 * CallError.ProcessNotification and skipped while its siblings go on. Children are sorted once
 * their parent is filled, and the parse also sets the shared TimeShift field from the server
 * clock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Core.BL;
using Core.DL;
using Core.BL.Managers;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Работа с результатом запроса GetSport
        /// </summary>
        /// <param name="e">Результат ассинхронного запроса к API</param>
        private async Task<GetSportsCompletedEventArgs> ProcessGetSports(ApiCallCompletedEventArgs e)
        {
            // Starts as null so an error reply returns no sports; the lambda below assigns it and
            // the code after the await reads it, so the two share this variable.
            Dictionary<long, SportType> sports = null;

            // A failed call is passed through as is, with null sports, and no parsing is
            // attempted.
            if (e.Error != null)
            {
                return new GetSportsCompletedEventArgs(sports, e.Error);
            }

            // The lambda is synchronous, so awaiting the task waits until the whole parse,
            // including the outer catch, has finished.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    // The invariant culture keeps date parsing independent of the device locale.
                    CultureInfo ci = CultureInfo.InvariantCulture;

                    // Used for StartDate; the pattern is day first, then a 24-hour time, and
                    // seconds are required, so a value without seconds fails ParseExact.
                    string format = @"dd/MM/yyyy HH:mm:ss";

                    // Used for CurrentDate and StartedTimeStamp; it holds the same pattern as
                    // format.
                    string timeFormat = @"dd/MM/yyyy HH:mm:ss";

                    // Created before the SportsList check, so a reply without SportsList yields an
                    // empty, non-null dictionary and no error.
                    sports = new Dictionary<long, SportType>();

                    if (BaseParser.HasOptionalAttribute(e.Reply, "SportsList", typeof(Dictionary<string, object>), "Пришедший ответ"))
                    {
                        if (BaseParser.HasOptionalAttribute(e.Reply, "CurrentDate", typeof(string), "Пришедший ответ"))
                        {
                            // Local time minus server time in seconds: a device showing 10:00:05
                            // while the server reports 10:00:00 gives 5. A parse failure here is
                            // not caught per item and reaches the outer catch, which discards the
                            // whole list.
                            TimeShift = (DateTime.Now - DateTime.ParseExact(Convert.ToString(e.Reply["CurrentDate"]), timeFormat, ci)).TotalSeconds;
                        }

                        // The keys of SportsList are not used; each sport's id comes from its own
                        // SportId value.
                        foreach (var sport in (e.Reply["SportsList"] as Dictionary<string, object>))
                        {
                            try
                            {
                                // The sport id is not known yet, so errors from the first check
                                // name only the generic block; later messages use the id.
                                string blockName = "SportsList.SportValue";

                                // Any exception from these checks and casts is caught by this
                                // sport's catch, so only this sport is dropped.
                                BaseParser.CheckAttribute(sport.Value, "SportId", typeof(long), blockName);

                                // The unboxing cast needs a boxed long exactly, which the
                                // typeof(long) check above is there to ensure.
                                long sportKey = (long)(sport.Value as Dictionary<string, object>)["SportId"];

                                blockName = string.Format("SportsList.{0}", sportKey);

                                BaseParser.CheckAttribute(sport.Value, "SportName", typeof(string), blockName);

                                SportType sportStore = new SportType(sportKey, 
                                    Convert.ToString((sport.Value as Dictionary<string, object>)["SportName"]));

                                if (BaseParser.HasOptionalAttribute(sport.Value, "Order", typeof(long), blockName))
                                {
                                    sportStore.Order = (long)(sport.Value as Dictionary<string, object>)["Order"];
                                }

                                // Added before its leagues are read, so a sport whose Leagues
                                // block fails stays in the result with no championships. A
                                // repeated SportId makes Add throw, so the later duplicate is
                                // reported and skipped and the first one kept.
                                sports.Add(sportKey, sportStore);

                                BaseParser.CheckAttribute(sport.Value, "Leagues", typeof(Dictionary<string, object>), blockName);

                                // League keys serve only to build error paths; the id is read from
                                // LeagueId.
                                foreach (KeyValuePair<string, object> championship in (sport.Value as Dictionary<string, object>)["Leagues"] as Dictionary<string, object>)
                                {
                                    try
                                    {
                                        string blockLeagueName = string.Format("{0}.{1}", blockName, championship.Key);

                                        BaseParser.CheckAttribute(championship.Value, "LeagueId", typeof(long), blockLeagueName);

                                        long championshipKey = (long)(championship.Value as Dictionary<string, object>)["LeagueId"];

                                        BaseParser.CheckAttribute(championship.Value, "LeagueName", typeof(string), blockLeagueName);

                                        // Passing sportStore to the constructor is the only link
                                        // to the sport made in this method.
                                        Championship championshipStore = new Championship(championshipKey, Convert.ToString((championship.Value as Dictionary<string, object>)["LeagueName"]), sportStore);

                                        // The ordering rule list is handed over without being
                                        // checked here.
                                        if (BaseParser.HasOptionalAttribute(championship.Value, "OrderingRule", typeof(List<object>), blockLeagueName))
                                        {
                                            championshipStore.SetOrderingRules((championship.Value as Dictionary<string, object>)["OrderingRule"] as List<object>);
                                        }

                                        // Events is required; when this check fails, the league
                                        // catch reports it and SortEvents is not reached for this
                                        // league.
                                        BaseParser.CheckAttribute(championship.Value, "Events", typeof(Dictionary<string, object>), blockLeagueName);

                                        foreach (KeyValuePair<string, object> @event in (championship.Value as Dictionary<string, object>)["Events"] as Dictionary<string, object>)
                                        {
                                            try
                                            {
                                                // Error paths grow one level at a time: sport id 5,
                                                // league key "12" and event key "77" give
                                                // "SportsList.5.12.77".
                                                string blockEventName = string.Format("{0}.{1}", blockLeagueName, @event.Key);

                                                BaseParser.CheckAttribute(@event.Value, "EventId", typeof(long), blockEventName);

                                                long eventKey = (long)(@event.Value as Dictionary<string, object>)["EventId"];

                                                // A missing Team1 becomes an empty string, while a
                                                // missing Team2 is passed as null.
                                                string team = "";

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "Team1", typeof(string), blockEventName))
                                                {
                                                    team = Convert.ToString((@event.Value as Dictionary<string, object>)["Team1"]);
                                                }

                                                SportEvent eventStore;

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "Team2", typeof(string), blockEventName))
                                                {
                                                    eventStore = new SportEvent(eventKey, team, Convert.ToString((@event.Value as Dictionary<string, object>)["Team2"]), championshipStore);
                                                }
                                                else
                                                {
                                                    eventStore = new SportEvent(eventKey, team, null, championshipStore);
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "StatLink", typeof(string), blockEventName))
                                                {
                                                    eventStore.StatLink = Convert.ToString((@event.Value as Dictionary<string, object>)["StatLink"]);
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "IsOnline", typeof(long), blockEventName))
                                                {
                                                    // Any non-zero value counts as online.
                                                    eventStore.IsOnline = ((long)(@event.Value as Dictionary<string, object>)["IsOnline"]) != 0 ? true : false;
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "CurrentGivesStatus", typeof(long), blockEventName))
                                                {
                                                    // The long is cast straight to the enum, so numbers
                                                    // outside its named values are stored unchanged.
                                                    eventStore.CurrentGivesStatus = (SportEvent.CurrentGivesStatusEnum)((long)(@event.Value as Dictionary<string, object>)["CurrentGivesStatus"]);
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "CurrentMinute", typeof(long), blockEventName))
                                                {
                                                    eventStore.CurrentMinute = (long)(@event.Value as Dictionary<string, object>)["CurrentMinute"];
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "AdditionalTime", typeof(long), blockEventName))
                                                {
                                                    eventStore.AdditionalTime = (long)(@event.Value as Dictionary<string, object>)["AdditionalTime"];
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "TimerType", typeof(long), blockEventName))
                                                {
                                                    eventStore.TimeType = (SportEvent.TimeTypesEnum)((long)(@event.Value as Dictionary<string, object>)["TimerType"]);
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "StartedTimeStamp", typeof(string), blockEventName))
                                                {
                                                    // A malformed StartedTimeStamp throws here and drops
                                                    // the whole event through the event catch.
                                                    eventStore.StartTimeStamp = DateTime.ParseExact(Convert.ToString((@event.Value as Dictionary<string, object>)["StartedTimeStamp"]), timeFormat, ci);
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "NonZeroExtraTimers", typeof(long), blockEventName))
                                                {
                                                    long extrasCount = (long)(@event.Value as Dictionary<string, object>)["NonZeroExtraTimers"];
                                                    eventStore.ExtrasCount = extrasCount;
                                                }

                                                // For the score fields below, an empty string leaves
                                                // the property as the constructor set it.
                                                if (BaseParser.HasOptionalAttribute(@event.Value, "MainScore", typeof(string), blockEventName))
                                                {
                                                    string score = Convert.ToString((@event.Value as Dictionary<string, object>)["MainScore"]);

                                                    if (!string.IsNullOrEmpty(score))
                                                    {
                                                        eventStore.Score = score;
                                                    }
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "Score2", typeof(string), blockEventName))
                                                {
                                                    string score2 = Convert.ToString((@event.Value as Dictionary<string, object>)["Score2"]);

                                                    if (!string.IsNullOrEmpty(score2))
                                                    {
                                                        eventStore.AdditionalScore = score2;
                                                    }
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "IS_Extra_Data", typeof(string), blockEventName))
                                                {
                                                    string intermediateScores = Convert.ToString((@event.Value as Dictionary<string, object>)["IS_Extra_Data"]);

                                                    if (!string.IsNullOrEmpty(intermediateScores))
                                                    {
                                                        eventStore.IntermediateScores = intermediateScores;
                                                    }
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "Order", typeof(long), blockEventName))
                                                {
                                                    eventStore.Order = (long)(@event.Value as Dictionary<string, object>)["Order"];
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "ScoreDescription", typeof(string), blockEventName))
                                                {
                                                    string comment = Convert.ToString((@event.Value as Dictionary<string, object>)["ScoreDescription"]);

                                                    if (!string.IsNullOrEmpty(comment))
                                                    {
                                                        eventStore.Comment = comment;
                                                    }
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "Info", typeof(string), blockEventName))
                                                {
                                                    string tvChannel = Convert.ToString((@event.Value as Dictionary<string, object>)["Info"]);

                                                    // Unlike the score fields, whitespace-only text is
                                                    // also ignored here.
                                                    if (!string.IsNullOrWhiteSpace(tvChannel))
                                                    {
                                                        eventStore.TvChannel = tvChannel;
                                                    }
                                                }

                                                // Stored as given, with no check against StartDate.
                                                if (BaseParser.HasOptionalAttribute(@event.Value, "StartTS", typeof(long), blockEventName))
                                                {
                                                    eventStore.BeginTimeUnixtimestamp = (long)(@event.Value as Dictionary<string, object>)["StartTS"];
                                                }

                                                // StartDate and IsLive are required; a missing or
                                                // mistyped one drops the event.
                                                BaseParser.CheckAttribute(@event.Value, "StartDate", typeof(string), blockEventName);

                                                try
                                                {
                                                    eventStore.BeginTime = DateTime.ParseExact(Convert.ToString((@event.Value as Dictionary<string, object>)["StartDate"]), format, ci);
                                                }
                                                catch (Exception ex)
                                                {
                                                    // The parse error is rethrown with the event path in
                                                    // front, so the notification names the event that
                                                    // failed.
                                                    throw new Exception(string.Format("{0}: {1}", blockEventName, ex.Message));
                                                }

                                                BaseParser.CheckAttribute(@event.Value, "IsLive", typeof(long), blockEventName);

                                                try
                                                {
                                                    // The numeric IsLive value is stored as the betting
                                                    // status enum.
                                                    eventStore.BettingStatus = (SportEvent.EventBettingStatus)((long)(@event.Value as Dictionary<string, object>)["IsLive"]);
                                                }
                                                catch (Exception)
                                                {
                                                    // Any failure in this step is reported with a fixed
                                                    // message under the event path.
                                                    throw new Exception(String.Format("{0}: Некорректный статус приема ставок на событие", blockEventName));
                                                }

                                                if (BaseParser.HasOptionalAttribute(@event.Value, "IsExpress", typeof(long), blockEventName))
                                                {
                                                    // Only the value 1 sets the flag; any other number
                                                    // clears it.
                                                    eventStore.IsOdinarsOnly = (long)(@event.Value as Dictionary<string, object>)["IsExpress"] == 1;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // The event is reported and skipped; the remaining
                                                // events of the league are still parsed.
                                                CallError.ProcessNotification(e.Url, ex.Message);
                                            }
                                        }

                                        // Runs once, after every event of the league has been
                                        // processed, including skipped ones.
                                        championshipStore.SortEvents();
                                    }
                                    catch (Exception ex)
                                    {
                                        CallError.ProcessNotification(e.Url, ex.Message);
                                    }
                                }

                                // Runs after all leagues of this sport are processed, but not when
                                // the sport failed earlier, since an exception jumps past it.
                                sportStore.SortChampionships();
                            }
                            catch (Exception ex)
                            {
                                CallError.ProcessNotification(e.Url, ex.Message);
                            }
                        }

                        // The dictionary is replaced by the result of SortSports, so callers
                        // receive that object rather than the one filled above.
                        sports = SportType.SortSports(sports);
                    }
                }
                catch (Exception ex)
                {
                    // Reached only by failures outside the per-item handlers, such as a bad
                    // CurrentDate or a failing sort.
                    Logging.Error(ex.Message);

                    // The reply is marked as a parse error with the message-structure code and the
                    // original exception text.
                    e.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, e.Url, ex.Message, null, null);

                    // Partly built results are discarded so callers never receive an incomplete
                    // list together with an error.
                    sports = null;
                }
            });

            // e.Error may have been set inside the parse task, so it is read only after the await.
            return new GetSportsCompletedEventArgs(sports, e.Error);
        }
    }
}
