/*
 * Turns a call's reply, a tree of string-keyed dictionaries, into a map from sport id to
 * SportType, with championships under each sport and events with their odds groups under each
 * championship. A LineParser is built with the manager, the call arguments and a names flag,
 * ParseLineAsync is awaited, and the result is read from sports. A problem inside one event,
 * championship or sport goes to CallError.ProcessNotification and only that item is skipped. A
 * failure outside those loops sets sports to null and stores a parse error in args.Error. The
 * reply's server timestamp also updates the static BetsManager.TimeShift, and each event's odds
 * groups are parsed by the manager's ParseCommonExtrasLine.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.BL;
using Core.DL;

namespace Core.DAL
{
    public partial class BetsManager
    {
        private sealed partial class LineParser
        {
            /// <summary>
            /// Whether sport and championship names are required, the call whose reply is parsed,
            /// the parsed sports, and the manager that parses the odds groups.
            /// </summary>
            private readonly bool namesRequired;
            private readonly ApiCallCompletedEventArgs args;
            /// <summary>
            /// On a fresh parser this stays null when ParseLineAsync returns early because
            /// args.Error was already set. A reply with no sports dictionary leaves it as an empty
            /// map instead, so a caller can tell the two cases apart.
            /// </summary>
            internal Dictionary<long, SportType> sports;
            private readonly BetsManager manager;

            /// <summary>
            /// Only stores its arguments. Nothing is read from the reply until ParseLineAsync runs.
            /// </summary>
            internal LineParser(BetsManager manager, ApiCallCompletedEventArgs args, bool namesRequired)
            {
                this.manager = manager;
                this.args = args;
                this.namesRequired = namesRequired;
            }

            /// <summary>
            /// Walks sports, then championships, then events, with a try/catch at each level, so
            /// one bad item is reported and skipped while its siblings are still parsed.
            /// </summary>
            internal async Task ParseLineAsync()
            {
                // Same value as namesRequired, which is readonly. The sorting step at the end of
                // each sport reads the field directly and gets the same answer.
                bool strict = namesRequired;
                // An earlier stage has already failed, so the reply is not parsed. The previous
                // result in sports is left as it was.
                if (args.Error != null)
                {
                    return;
                }

                try
                {
                    // The invariant culture makes the exact-format parses below behave the same
                    // whatever the machine's locale.
                    CultureInfo culture = CultureInfo.InvariantCulture;
                    // beginTimeFormat is used only for each event's required begin time.
                    string beginTimeFormat = global::e.a(36786);
                    // timestampFormat is shared by the reply's server timestamp and each event's
                    // optional start stamp.
                    string timestampFormat = global::e.a(34810);
                    // Start from an empty map so that sports from an earlier parse never mix with
                    // this one. On a failure anywhere outside the per-item catches, sports is set
                    // back to null.
                    sports = new Dictionary<long, SportType>();

                    // A reply without the sports dictionary is not an error. Parsing ends with
                    // sports empty and no error set.
                    if (!BaseParser.HasOptionalAttribute(args.Reply, global::e.a(36651), typeof(Dictionary<string, object>), global::e.a(36693)))
                    {
                        return;
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, global::e.a(36283), typeof(string), global::e.a(36693)))
                    {
                        // TimeShift is local time minus server time, in seconds. For example,
                        // local 12:00:30 and server 12:00:00 give 30. It is set before any sport
                        // is parsed, so a later failure in this parse leaves the new shift in
                        // place.
                        TimeSpan shift = DateTime.Now - DateTime.ParseExact(Convert.ToString(args.Reply[global::e.a(36283)]), timestampFormat, culture);
                        BetsManager.TimeShift = shift.TotalSeconds;
                    }

                    // The check above tested this value against Dictionary<string, object>, and
                    // the cast relies on that.
                    foreach (KeyValuePair<string, object> sportPair in args.Reply[global::e.a(36651)] as Dictionary<string, object>)
                    {
                        try
                        {
                            // This failing, or any later exception while this sport or its
                            // championships are handled outside their own catches, ends in the
                            // per-sport catch, and the loop goes on to the next sport.
                            BaseParser.CheckAttribute(sportPair.Value, global::e.a(36615), typeof(long), global::e.a(36644));
                            Dictionary<string, object> sportData = sportPair.Value as Dictionary<string, object>;
                            long sportId = (long)sportData[global::e.a(36615)];
                            // Location text built from the sport id. It is passed to every check
                            // for this sport and extended below for championships and events, so
                            // error messages say where in the reply the problem was.
                            string sportPath = string.Format(global::e.a(36834), sportId);
                            SportType sport = null;

                            // In strict mode a missing or non-string name fails the check and
                            // drops the whole sport. Otherwise a missing name gives a sport with
                            // an empty name.
                            if (strict)
                            {
                                BaseParser.CheckAttribute(sportPair.Value, global::e.a(36637), typeof(string), sportPath);
                                sport = new SportType(sportId, Convert.ToString(sportData[global::e.a(36637)]));
                            }
                            else if (BaseParser.HasOptionalAttribute(sportPair.Value, global::e.a(36637), typeof(string), sportPath))
                            {
                                sport = new SportType(sportId, Convert.ToString(sportData[global::e.a(36637)]));
                            }
                            else
                            {
                                sport = new SportType(sportId, "");
                            }

                            // Order is optional. Without it the sport keeps whatever Order
                            // SportType starts with.
                            if (BaseParser.HasOptionalAttribute(sportPair.Value, global::e.a(33978), typeof(long), sportPath))
                            {
                                sport.Order = (long)sportData[global::e.a(33978)];
                            }

                            // Dictionary.Add throws on a duplicate id, so only the first sport with
                            // that id is kept and the later one is logged. The sport is added
                            // before its championships are checked. If the championship dictionary
                            // is missing, the sport therefore stays in sports with no
                            // championships.
                            sports.Add(sport.Id, sport);
                            BaseParser.CheckAttribute(sportPair.Value, global::e.a(36851), typeof(Dictionary<string, object>), sportPath);

                            foreach (KeyValuePair<string, object> championshipPair in sportData[global::e.a(36851)] as Dictionary<string, object>)
                            {
                                try
                                {
                                    // The location uses the championship's dictionary key, not its
                                    // id attribute, so a message points at the key as it appears
                                    // in the reply.
                                    string championshipPath = string.Concat(sportPath, string.Format(global::e.a(36741), championshipPair.Key));
                                    // A non-dictionary value is rejected with a message that gives
                                    // the key and the actual type. The outer catch reports it and
                                    // the next championship is tried.
                                    if (!(championshipPair.Value is Dictionary<string, object>))
                                    {
                                        throw new Exception(string.Format(global::e.a(36759), championshipPair.Key, championshipPair.Value.GetType()));
                                    }

                                    Dictionary<string, object> championshipData = championshipPair.Value as Dictionary<string, object>;
                                    // The championship id is required. Failing this drops only
                                    // this championship.
                                    BaseParser.CheckAttribute(championshipPair.Value, global::e.a(36828), typeof(long), championshipPath);
                                    long championshipId = (long)championshipData[global::e.a(36828)];
                                    Championship championship = null;

                                    // Same rule as for sport names: required in strict mode,
                                    // otherwise an empty name when absent.
                                    if (strict)
                                    {
                                        BaseParser.CheckAttribute(championshipPair.Value, global::e.a(36818), typeof(string), championshipPath);
                                        championship = new Championship(championshipId, Convert.ToString(championshipData[global::e.a(36818)]), sport);
                                    }
                                    else if (BaseParser.HasOptionalAttribute(championshipPair.Value, global::e.a(36818), typeof(string), championshipPath))
                                    {
                                        championship = new Championship(championshipId, Convert.ToString(championshipData[global::e.a(36818)]), sport);
                                    }
                                    else
                                    {
                                        championship = new Championship(championshipId, "", sport);
                                    }

                                    // The ordering rules are optional and are handed to the
                                    // championship as the raw list from the reply.
                                    if (BaseParser.HasOptionalAttribute(championshipPair.Value, global::e.a(36346), typeof(List<object>), championshipPath))
                                    {
                                        championship.SetOrderingRules(championshipData[global::e.a(36346)] as List<object>);
                                    }

                                    if (BaseParser.HasOptionalAttribute(championshipPair.Value, global::e.a(33978), typeof(long), championshipPath))
                                    {
                                        championship.Order = (long)championshipData[global::e.a(33978)];
                                    }

                                    // The events dictionary is required. Without it the
                                    // championship is reported and skipped.
                                    BaseParser.CheckAttribute(championshipPair.Value, global::e.a(36436), typeof(Dictionary<string, object>), championshipPath);

                                    foreach (KeyValuePair<string, object> eventPair in championshipData[global::e.a(36436)] as Dictionary<string, object>)
                                    {
                                        try
                                        {
                                            // As with championships, the location is built from
                                            // the dictionary key of the event.
                                            string eventPath = string.Concat(championshipPath, string.Format(global::e.a(36395), eventPair.Key));
                                            Dictionary<string, object> eventData = eventPair.Value as Dictionary<string, object>;

                                            // The event id is the only attribute required before
                                            // the test check. A test event with a bad id is
                                            // therefore still reported rather than silently
                                            // skipped.
                                            BaseParser.CheckAttribute(eventPair.Value, global::e.a(36388), typeof(long), eventPath);
                                            long eventId = (long)eventData[global::e.a(36388)];
                                            // An absent name gives an empty string, never null.
                                            string eventName = "";
                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(33962), typeof(string), eventPath))
                                            {
                                                eventName = Convert.ToString(eventData[global::e.a(33962)]);
                                            }

                                            SportEvent sportEvent;
                                            // The third constructor argument is filled only when
                                            // that optional string is present, otherwise null. The
                                            // fourth is null in both branches.
                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36410), typeof(string), eventPath))
                                            {
                                                sportEvent = new SportEvent(eventId, eventName, Convert.ToString(eventData[global::e.a(36410)]), null);
                                            }
                                            else
                                            {
                                                sportEvent = new SportEvent(eventId, eventName, null, null);
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(35963), typeof(long), eventPath))
                                            {
                                                // Any nonzero number counts as true, so 1 and -1
                                                // both mark a test event and only 0 clears it.
                                                sportEvent.IsTest = (long)eventData[global::e.a(35963)] != 0L;
                                            }

                                            // Test events are skipped before any other field is
                                            // read. They never reach championship.Events and their
                                            // remaining required fields are never checked.
                                            if (sportEvent.IsTest)
                                            {
                                                continue;
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36343), typeof(long), eventPath))
                                            {
                                                sportEvent.Number = (long)eventData[global::e.a(36343)];
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(35955), typeof(string), eventPath))
                                            {
                                                string timeName = Convert.ToString(eventData[global::e.a(35955)]);
                                                if (!string.IsNullOrWhiteSpace(timeName))
                                                {
                                                    // Only the first character is upper-cased, with the
                                                    // current culture's rules. For example, "second
                                                    // half" becomes "Second half". A whitespace-only
                                                    // value leaves TimeName unset.
                                                    sportEvent.TimeName = string.Concat(timeName.First().ToString().ToUpper(), timeName.Substring(1));
                                                }
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36402), typeof(string), eventPath))
                                            {
                                                sportEvent.StatLink = Convert.ToString(eventData[global::e.a(36402)]);
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(35805), typeof(long), eventPath))
                                            {
                                                // Nonzero means deleted, as with the test flag. The
                                                // event is still parsed and added.
                                                sportEvent.IsDeleted = (long)eventData[global::e.a(35805)] != 0L;
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(35917), typeof(long), eventPath))
                                            {
                                                // ShowVideo stays at its initial value when the
                                                // attribute is absent. When present it holds the raw
                                                // number, including 0.
                                                sportEvent.ShowVideo = new long?((long)eventData[global::e.a(35917)]);
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(33954), typeof(long), eventPath))
                                            {
                                                sportEvent.BeginTimeUnixtimestamp = (long)eventData[global::e.a(33954)];
                                            }

                                            // The begin time is required. A parse failure is
                                            // rethrown with the event's location and the original
                                            // message, so the event is dropped and the
                                            // notification names it.
                                            BaseParser.CheckAttribute(eventPair.Value, global::e.a(36377), typeof(string), eventPath);
                                            try
                                            {
                                                sportEvent.BeginTime = DateTime.ParseExact(Convert.ToString(eventData[global::e.a(36377)]), beginTimeFormat, culture);
                                            }
                                            catch (Exception ex)
                                            {
                                                throw new Exception(string.Format(global::e.a(36373), eventPath, ex.Message));
                                            }

                                            // Nonzero means online. When absent, IsOnline keeps
                                            // its initial value.
                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36582), typeof(long), eventPath))
                                            {
                                                sportEvent.IsOnline = (long)eventData[global::e.a(36582)] != 0L;
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36592), typeof(string), eventPath))
                                            {
                                                string score = Convert.ToString(eventData[global::e.a(36592)]);
                                                // Score is set only if the text has a non-whitespace
                                                // character.
                                                if (!string.IsNullOrWhiteSpace(score))
                                                {
                                                    sportEvent.Score = score;
                                                }
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36598), typeof(string), eventPath))
                                            {
                                                string additionalScore = Convert.ToString(eventData[global::e.a(36598)]);
                                                // Unlike Score, this uses IsNullOrEmpty, so a
                                                // whitespace-only additional score is stored. The
                                                // same applies to intermediate scores below.
                                                if (!string.IsNullOrEmpty(additionalScore))
                                                {
                                                    sportEvent.AdditionalScore = additionalScore;
                                                }
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36544), typeof(string), eventPath))
                                            {
                                                string intermediateScores = Convert.ToString(eventData[global::e.a(36544)]);
                                                if (!string.IsNullOrEmpty(intermediateScores))
                                                {
                                                    sportEvent.IntermediateScores = intermediateScores;
                                                }
                                            }

                                            // Events, championships and sports all read their
                                            // Order from the same key.
                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(33978), typeof(long), eventPath))
                                            {
                                                sportEvent.Order = (long)eventData[global::e.a(33978)];
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36571), typeof(string), eventPath))
                                            {
                                                string comment = Convert.ToString(eventData[global::e.a(36571)]);
                                                // Comment and TvChannel follow the Score rule: blank
                                                // or whitespace-only text leaves them unset.
                                                if (!string.IsNullOrWhiteSpace(comment))
                                                {
                                                    sportEvent.Comment = comment;
                                                }
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36564), typeof(string), eventPath))
                                            {
                                                string tvChannel = Convert.ToString(eventData[global::e.a(36564)]);
                                                if (!string.IsNullOrWhiteSpace(tvChannel))
                                                {
                                                    sportEvent.TvChannel = tvChannel;
                                                }
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36227), typeof(long), eventPath))
                                            {
                                                // The number is cast straight to the enum. A cast
                                                // like this accepts any value, named member or not.
                                                sportEvent.CurrentGivesStatus = (SportEvent.CurrentGivesStatusEnum)(long)eventData[global::e.a(36227)];
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36252), typeof(long), eventPath))
                                            {
                                                sportEvent.CurrentMinute = (long)eventData[global::e.a(36252)];
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36240), typeof(long), eventPath))
                                            {
                                                sportEvent.AdditionalTime = (long)eventData[global::e.a(36240)];
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(35944), typeof(long), eventPath))
                                            {
                                                // As with the gives status, the time type is cast
                                                // without checking that it names a member of
                                                // TimeTypesEnum.
                                                sportEvent.TimeType = (SportEvent.TimeTypesEnum)(long)eventData[global::e.a(35944)];
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(35938), typeof(string), eventPath))
                                            {
                                                // This parse has no wrapper, unlike the begin time.
                                                // A malformed value drops the event with the bare
                                                // FormatException message and no location.
                                                sportEvent.StartTimeStamp = DateTime.ParseExact(Convert.ToString(eventData[global::e.a(35938)]), timestampFormat, culture);
                                            }

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36522), typeof(long), eventPath))
                                            {
                                                // ExtrasCount comes from the reply as given and is
                                                // not compared with the number of extra groups
                                                // parsed below.
                                                long extrasCount = (long)eventData[global::e.a(36522)];
                                                sportEvent.ExtrasCount = extrasCount;
                                            }

                                            // The betting status is required. A missing one drops
                                            // the event like any other failed check.
                                            BaseParser.CheckAttribute(eventPair.Value, global::e.a(36518), typeof(long), eventPath);
                                            try
                                            {
                                                // Unboxing to long throws if the stored object is
                                                // not a boxed long, and the catch turns that into a
                                                // message with the event's location. The enum cast
                                                // itself accepts any number.
                                                sportEvent.BettingStatus = (SportEvent.EventBettingStatus)(long)eventData[global::e.a(36518)];
                                            }
                                            catch (Exception)
                                            {
                                                throw new Exception(string.Format(global::e.a(36528), eventPath));
                                            }

                                            // The event gets its parent here, but it enters
                                            // championship.Events only at the very end, after both
                                            // groups of odds have parsed.
                                            sportEvent.Parent = championship;

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36608), typeof(Dictionary<string, object>), eventPath))
                                            {
                                                // The manager's group parser gets the event's
                                                // MainCoefficients map, the raw dictionary, the
                                                // location and the call arguments. The map is read
                                                // back right after. An exception from this call
                                                // drops the event.
                                                await manager.ParseCommonExtrasLine(sportEvent.MainCoefficients, eventData[global::e.a(36608)] as Dictionary<string, object>, eventPath, sportEvent, args);
                                            }

                                            // The groups are rebuilt in priority order so that
                                            // enumeration follows the sort order. ToDictionary
                                            // throws on a duplicate key, which drops the event.
                                            sportEvent.MainCoefficients = sportEvent.MainCoefficients.Values
                                                .OrderBy<SportEvent.GroupsContainer, long>(x => x.PriorityOrder)
                                                .ToDictionary<SportEvent.GroupsContainer, long>(x => x.Id);

                                            if (BaseParser.HasOptionalAttribute(eventPair.Value, global::e.a(36640), typeof(Dictionary<string, object>), eventPath))
                                            {
                                                await manager.ParseCommonExtrasLine(sportEvent.ExtraCoefficients, eventData[global::e.a(36640)] as Dictionary<string, object>, eventPath, sportEvent, args);
                                            }

                                            // Same reordering for the extra groups. It also runs
                                            // when the reply has no extras dictionary, so the map
                                            // is rebuilt even if it is empty.
                                            sportEvent.ExtraCoefficients = sportEvent.ExtraCoefficients.Values
                                                .OrderBy<SportEvent.GroupsContainer, long>(x => x.PriorityOrder)
                                                .ToDictionary<SportEvent.GroupsContainer, long>(x => x.Id);

                                            // A duplicate event id makes Add throw, so the first
                                            // event with that id is kept and the later one is
                                            // reported. For example, two events with id 7 leave
                                            // only the first in Events.
                                            championship.Events.Add(sportEvent.Id, sportEvent);
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed event is reported with the call's URL and
                                            // skipped. Events already added to this championship
                                            // stay.
                                            CallError.ProcessNotification(args.Url, ex.Message);
                                        }
                                    }

                                    // Sorting runs once after every event has been tried, so it
                                    // covers exactly the events that parsed.
                                    championship.SortEvents();
                                }
                                catch (Exception ex)
                                {
                                    // Reporting here covers failures outside the event loop.
                                    // Events added before a failure in SortEvents stay in the
                                    // championship.
                                    CallError.ProcessNotification(args.Url, ex.Message);
                                }
                            }

                            // Championships are sorted only when names are required. Otherwise
                            // they keep the order the championship code leaves them in.
                            if (namesRequired)
                            {
                                sport.SortChampionships();
                            }
                        }
                        catch (Exception ex)
                        {
                            // The sport was added to sports before its championships were checked,
                            // so a sport whose championships fail here still appears in the
                            // result.
                            CallError.ProcessNotification(args.Url, ex.Message);
                        }
                    }

                    // The sorted result replaces sports, so callers only ever see the ordered map.
                    sports = SportType.SortSports(sports);
                }
                catch (Exception ex)
                {
                    // Any partial map built so far is discarded, so a caller never sees half of a
                    // parse that failed at this level.
                    sports = null;
                    // This is reached only for failures outside the per-item catches, such as a
                    // bad server timestamp. The error stops later stages that check args.Error.
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message, null, null);
                }
            }
        }
    }
}
