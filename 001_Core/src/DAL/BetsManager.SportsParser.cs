using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Core.BL;
using Core.DL;


namespace Core.DAL
{
    public partial class BetsManager
    {
        private sealed partial class SportsParser
        {
            /// <summary>
            /// The call whose reply is parsed, the parsed sports, and the manager that parses the
            /// odds groups.
            /// </summary>
            private readonly BaseApiCallCompletedEventArgs args;
            internal Dictionary<long, SportType> sports;
            private readonly BetsManager manager;

            public SportsParser(BaseApiCallCompletedEventArgs args, BetsManager manager)
            {
                this.args = args;
                this.manager = manager;
            }

            /// <summary>
            /// Fills sports with the sport types keyed by id from args.Reply. A bad sport,
            /// championship or event is reported through CallError.ProcessNotification and skipped,
            /// so one broken entry never drops its siblings. Only an exception escaping the inner
            /// handlers sets args.Error and leaves sports null.
            /// </summary>
            public async Task Parse()
            {
                // A call that already failed is left as it is, and sports is not touched.
                if (args.Error != null) return;
                string dBasePath = null;
                string chPath = null;
                string dPath = null;
                SportType spType = null;
                Championship ch = null;
                SportEvent ev = null;
                CultureInfo dFormatProvider = null;
                string dateTimeFormat = null;
                try
                {
                    // sports is replaced before any parsing, so a reply without "sports" leaves an
                    // empty dictionary rather than the previous result.
                    sports = new Dictionary<long, SportType>();
                    dFormatProvider = CultureInfo.InvariantCulture;
                    // Start times must match this exact pattern in invariant culture, for example
                    // "2020/03/07 18:30"; seconds or a different separator make ParseExact throw.
                    dateTimeFormat = "yyyy/MM/dd HH:mm";
                    // A missing "sports" node is not an error and gives an empty result.
                    if (BaseParser.HasOptionalAttribute(args.Reply, "sports", typeof(Dictionary<string, object>), "/"))
                    {
                        foreach (var sportRow in (args.Reply["sports"] as Dictionary<string, object>))
                        {
                            try
                            {
                                BaseParser.CheckAttribute(sportRow.Value, "id", typeof(long), "/sports");
                                var sportId = (long)(sportRow.Value as Dictionary<string, object>)["id"];
                                // Error paths name the sport by its id, while championships and
                                // events below use their dictionary keys with a "champ_" or "e_"
                                // prefix.
                                dBasePath = string.Format("/sports/{0}", sportId);
                                BaseParser.CheckAttribute(sportRow.Value, "name", typeof(string), dBasePath);
                                spType = new SportType(sportId, Convert.ToString((sportRow.Value as Dictionary<string, object>)["name"]));
                                if (BaseParser.HasOptionalAttribute(sportRow.Value, "order", typeof(long), dBasePath)) spType.Order = (long)(sportRow.Value as Dictionary<string, object>)["order"];
                                // The sport is added before its championships are read, so a sport
                                // whose "championships" node is bad stays in sports without sorting
                                // or EventsCount. A repeated sport id makes Add throw, and that
                                // entry is reported and skipped.
                                sports.Add(spType.Id, spType);

                                BaseParser.CheckAttribute(sportRow.Value, "championships", typeof(Dictionary<string, object>), dBasePath);
                                foreach (var chRow in (sportRow.Value as Dictionary<string, object>)["championships"] as Dictionary<string, object>)
                                {
                                    try
                                    {
                                        chPath = dBasePath + string.Format("/championships/champ_{0}", chRow.Key);
                                        BaseParser.CheckAttribute(chRow.Value, "id", typeof(long), chPath);
                                        BaseParser.CheckAttribute(chRow.Value, "name", typeof(string), chPath);
                                        // Passing spType here links the championship to its sport;
                                        // the shown code never adds it to spType.Championships
                                        // directly.
                                        ch = new Championship((long)(chRow.Value as Dictionary<string, object>)["id"], Convert.ToString((chRow.Value as Dictionary<string, object>)["name"]), spType);
                                        if (BaseParser.HasOptionalAttribute(chRow.Value, "ordering_rules", typeof(List<object>), chPath)) ch.SetOrderingRules((chRow.Value as Dictionary<string, object>)["ordering_rules"] as List<object>);
                                        // Any positive value counts as long term, not only 1.
                                        if (BaseParser.HasOptionalAttribute(chRow.Value, "is_long_term", typeof(long), chPath)) ch.IsLongTerm = (long)(chRow.Value as Dictionary<string, object>)["is_long_term"] > 0;
                                        BaseParser.CheckAttribute(chRow.Value, "events", typeof(Dictionary<string, object>), chPath);
                                        foreach (var evRow in (chRow.Value as Dictionary<string, object>)["events"] as Dictionary<string, object>)
                                        {
                                            try
                                            {
                                                dPath = chPath + string.Format("/events/e_{0}", evRow.Key);
                                                BaseParser.CheckAttribute(evRow.Value, "id", typeof(long), dPath);
                                                var eventId = (long)(evRow.Value as Dictionary<string, object>)["id"];
                                                // An event without "ts" gets an empty string, never
                                                // null.
                                                var ts = "";
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "ts", typeof(string), dPath)) ts = Convert.ToString((evRow.Value as Dictionary<string, object>)["ts"]);
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "name", typeof(string), dPath))
                                                {
                                                    ev = new SportEvent(eventId, ts, Convert.ToString((evRow.Value as Dictionary<string, object>)["name"]), ch);
                                                }
                                                else ev = new SportEvent(eventId, ts, null, ch);
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "id_i", typeof(long), dPath)) ev.Number = (long)(evRow.Value as Dictionary<string, object>)["id_i"];
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "stats", typeof(string), dPath)) ev.StatLink = Convert.ToString((evRow.Value as Dictionary<string, object>)["stats"]);
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "extras_count", typeof(long), dPath)) 
                                                {
                                                    var extrasCount = (long)(evRow.Value as Dictionary<string, object>)["extras_count"];
                                                    ev.ExtrasCount = extrasCount;
                                                } 
                                                // start_unix and start are read independently, so an
                                                // event may carry either, both or neither.
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "start_unix", typeof(long), dPath)) ev.BeginTimeUnixtimestamp = (long)(evRow.Value as Dictionary<string, object>)["start_unix"]; 
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "start", typeof(string), dPath))
                                                {
                                                    try
                                                    {
                                                        ev.BeginTime = DateTime.ParseExact(Convert.ToString((evRow.Value as Dictionary<string, object>)["start"]), dateTimeFormat, dFormatProvider);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // The wrapped message carries dPath so the
                                                        // notification shows which event had the bad date;
                                                        // the event is then skipped.
                                                        throw new Exception(string.Format("{0}. Can`t convert to  DateTime. {1}",dPath,  ex.Message));  
                                                    }
                                                }
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "order", typeof(long), dPath)) ev.Order = (long)(evRow.Value as Dictionary<string, object>)["order"];
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "comment", typeof(string), dPath))
                                                {
                                                    var comment =  Convert.ToString((evRow.Value as Dictionary<string, object>)["comment"]);
                                                    // Blank or whitespace-only comments leave ev.Comment
                                                    // unchanged instead of overwriting it.
                                                    if (!string.IsNullOrWhiteSpace(comment)) ev.Comment = comment;
                                                }
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "tv_channel", typeof(string), dPath))
                                                {
                                                    var tvChannel =  Convert.ToString((evRow.Value as Dictionary<string, object>)["tv_channel"]);
                                                    if (!string.IsNullOrWhiteSpace(tvChannel)) ev.TvChannel = tvChannel;
                                                }
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "status", typeof(long), dPath))
                                                {
                                                    try
                                                    {
                                                        // The number is narrowed from long to int and then
                                                        // cast to the enum; this cast does not check that
                                                        // the value is a defined member.
                                                        ev.Status = (SportEvent.EventStatus) (int) (long) (evRow.Value as Dictionary<string, object>)["status"];
                                                    }
                                                    catch (Exception)
                                                    {
                                                        throw new Exception(string.Format("{0}. Can`t convert Status to MainEvent.EventStatus. ",dPath));
                                                    }
                                                }
                                                // Only exactly 1 sets IsOdinarsOnly; other values
                                                // such as 2 give false, unlike is_long_term above.
                                                if (BaseParser.HasOptionalAttribute(evRow.Value, "OB", typeof(long), dPath)) ev.IsOdinarsOnly = (long)(evRow.Value as Dictionary<string, object>)["OB"] == 1;
                                                ev.Parent = ch;
                                                if ((evRow.Value as Dictionary<string, object>).ContainsKey("groups"))
                                                {
                                                    // A JSON array here, seen for example as an empty
                                                    // "groups": [], is skipped without any report; only
                                                    // an object is parsed.
                                                    if (!((evRow.Value as Dictionary<string, object>)["groups"] is List<object>))
                                                    {
                                                        if (BaseParser.HasOptionalAttribute(evRow.Value, "groups", typeof(Dictionary<string, object>), dPath))
                                                        {
                                                            // Groups are parsed into the event's existing
                                                            // MainCoefficients dictionary, which is then rebuilt
                                                            // in priority order just after.
                                                            await manager.ParseCommonExtrasLine(ev.MainCoefficients, (evRow.Value as Dictionary<string, object>)["groups"] as Dictionary<string, object>, dPath, ev, args);
                                                        }
                                                    }
                                                }
                                                // Runs even when no groups were parsed, so
                                                // MainCoefficients must never be null. ToDictionary
                                                // throws on a repeated Id, which drops the whole
                                                // event.
                                                ev.MainCoefficients = ev.MainCoefficients.Values.OrderBy(x => x.PriorityOrder).ToDictionary(x => x.Id);
                                                if ((evRow.Value as Dictionary<string, object>).ContainsKey("extra_groups"))
                                                {
                                                    if (!((evRow.Value as Dictionary<string, object>)["extra_groups"] is List<object>))
                                                    {
                                                        if (BaseParser.HasOptionalAttribute(evRow.Value, "extra_groups", typeof(Dictionary<string, object>), dPath))
                                                        {
                                                            await manager.ParseCommonExtrasLine(ev.ExtraCoefficients, (evRow.Value as Dictionary<string, object>)["extra_groups"] as Dictionary<string, object>, dPath, ev, args);
                                                        }
                                                    }
                                                }
                                                ev.ExtraCoefficients = ev.ExtraCoefficients.Values.OrderBy(x => x.PriorityOrder).ToDictionary(x => x.Id);
                                                // Cleared after a fully parsed event; after a
                                                // failure they keep the last values until the next
                                                // assignment.
                                                dPath = null;
                                                ev = null;
                                            }
                                            catch (Exception ex)
                                            {
                                                CallError.ProcessNotification(args.Url, ex.Message);
                                            }
                                        }
                                        // Runs even when every event failed, so a championship
                                        // with no valid events still ends up with EventsCount 0.
                                        ch.SortEvents();
                                        ch.EventsCount = ch.Events.Count;
                                        chPath = null;
                                        ch = null; 
                                    } 
                                    catch (Exception ex)
                                    {
                                        // A championship that fails is reported and the rest of
                                        // its sport continues; events already attached to it
                                        // remain.
                                        CallError.ProcessNotification(args.Url, ex.Message);
                                    }                                            
                                }
                                spType.SortChampionships();
                                // The sport total is the sum of the championship counts set above.
                                // A championship that failed before its count was set adds
                                // whatever EventsCount it already held.
                                spType.EventsCount = spType.Championships.Sum(x => x.Value.EventsCount);
                                dBasePath = null;
                                spType = null;
                            }
                            catch (Exception ex)
                            {
                                CallError.ProcessNotification(args.Url, ex.Message);
                            }
                        } 
                        // Sorting happens once, after all sports are read, and replaces sports with
                        // the dictionary SortSports returns.
                        sports = SportType.SortSports(sports);
                    }
                    dFormatProvider = null;
                    dateTimeFormat = null;
                }
                catch(Exception ex)
                {
                    Logging.Error(ex.Message);
                    // Only failures outside the per-entry handlers reach here, for example a
                    // non-dictionary "sports" node or an error in SortSports.
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message);
                    sports = null; 
                }
            }
        }
    }
}
