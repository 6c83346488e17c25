/*
 * Turns a completed API reply into a dictionary of sports keyed by id, each carrying its
 * championships. GetSports awaits Parse and then wraps the result together with the reply's error.
 * Parse works on a background task: it reads each entry of the reply's "data" object as a sport
 * and each entry of that sport's "top" object as a championship, checking required attributes
 * before it reads them. A sport or championship that fails is reported and skipped, while a
 * failure outside those loops nulls the result and stores a parse error in e.Error, which
 * GetSports then passes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using fastJSON;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        #region GetSports

        public async Task<GetSportsCompletedEventArgs> GetSports(ApiCallCompletedEventArgs e)
        {
            // Parse can set e.Error on a structural failure, so e.Error has to be read after this
            // await and not before it.
            var sportsDict = await Parse(e);

            return new GetSportsCompletedEventArgs(sportsDict, e.Error);
        }


        #endregion

        #region Parse

        private static async Task<Dictionary<long, SportType>> Parse(ApiCallCompletedEventArgs e)
        {
            // Stays null when the reply already carried an error, so callers get null rather than
            // an empty dictionary in that case.
            Dictionary<long, SportType> sportsDict = null;

            if (e.Error == null)
            {
                // The lambda writes the captured sportsDict; awaiting the task makes sure that
                // write has finished before the value is returned.
                await Task.Factory.StartNew(() =>
                {
                    #region Sports
                    try
                    {
                        // Created before the optional "data" check, so a reply without "data"
                        // gives an empty dictionary rather than null.
                        sportsDict = new Dictionary<long, SportType>();

                        if (BaseParser.HasOptionalAttribute(e.Reply, "data", typeof(Dictionary<string, object>), "/Sports[then data]"))
                        {
                            foreach (var sport in e.Reply["data"] as Dictionary<string, object>)
                            {
                                try
                                {
                                    // Path text used in error reports; a sport under key "5" gives
                                    // "/Sports[then data[5]]".
                                    var jsSportPath = string.Format("/Sports[then data[{0}]]", sport.Key);

                                    // Any exception from these checks or the reads below lands in
                                    // the per-sport catch, which drops only this sport.
                                    BaseParser.CheckAttribute(sport.Value, "sn", typeof(string), jsSportPath);
                                    BaseParser.CheckAttribute(sport.Value, "id", typeof(long), jsSportPath);
                                    BaseParser.CheckAttribute(sport.Value, "top", typeof(Dictionary<string, object>), jsSportPath);
                                    BaseParser.CheckAttribute(sport.Value, "es", typeof(long), jsSportPath);

                                    var sptype = new SportType((long)(sport.Value as Dictionary<string, object>)["id"], System.Convert.ToString((sport.Value as Dictionary<string, object>)["sn"]));
                                    if (BaseParser.HasOptionalAttribute(sport.Value, "or", typeof(long), jsSportPath))
                                    {
                                        sptype.Order = (long)(sport.Value as Dictionary<string, object>)["or"];
                                    }

                                    sptype.EventsCount = (long)(sport.Value as Dictionary<string, object>)["es"];

                                    // A second sport with an id that is already present makes Add
                                    // throw, so that sport is reported and skipped before any of
                                    // its championships are read.
                                    sportsDict.Add(sptype.Id, sptype);

                                    #region Championships

                                    foreach (var tourn in (sport.Value as Dictionary<string, object>)["top"] as Dictionary<string, object>)
                                    {
                                        try
                                        {
                                            var jsTournPath = string.Format("{0}[then top[{1}]]", jsSportPath, tourn.Key);

                                            BaseParser.CheckAttribute(tourn.Value, "tn", typeof(string), jsTournPath);
                                            BaseParser.CheckAttribute(tourn.Value, "id", typeof(long), jsTournPath);
                                            BaseParser.CheckAttribute(tourn.Value, "es", typeof(long), jsTournPath);

                                            var tours = new Championship((long)(tourn.Value as Dictionary<string, object>)["id"],
                                                                          System.Convert.ToString((tourn.Value as Dictionary<string, object>)["tn"]),
                                                                          sptype);

                                            // Both "isc" and "t" set IsLongTerm and "t" is applied
                                            // second, so when both are present "t" wins; for
                                            // example isc=1 with t=0 gives false.
                                            if (BaseParser.HasOptionalAttribute(tourn.Value, "isc", typeof(long), jsTournPath))
                                            {
                                                tours.IsLongTerm = (long)(tourn.Value as Dictionary<string, object>)["isc"] > 0;
                                            }

                                            if (BaseParser.HasOptionalAttribute(tourn.Value, "t", typeof(long), jsTournPath))
                                            {
                                                tours.IsLongTerm = (long)(tourn.Value as Dictionary<string, object>)["t"] > 0;
                                            }

                                            tours.EventsCount = (long)(tourn.Value as Dictionary<string, object>)["es"];

                                            if (BaseParser.HasOptionalAttribute(tourn.Value, "ces", typeof(string), jsTournPath))
                                            {
                                                // Needs the exact form "2020-01-31T18:00:00" with no
                                                // fraction or offset; any other form throws, and the
                                                // championship catch reports it.
                                                tours.ClosestEvent = DateTime.ParseExact(System.Convert.ToString((tourn.Value as Dictionary<string, object>)["ces"]), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                                            }

                                            if (BaseParser.HasOptionalAttribute(tourn.Value, "ecp", typeof(Dictionary<string, object>), jsTournPath))
                                            {
                                                foreach (var evts in (tourn.Value as Dictionary<string, object>)["ecp"] as Dictionary<string, object>)
                                                {
                                                    // The value is unboxed straight to long, so a period
                                                    // count stored as any other type throws and ends
                                                    // this championship's parsing.
                                                    tours.EventsCountByPeriod.Add(evts.Key, (long) evts.Value);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Reports the problem against the call's URL and
                                            // carries on with the next championship.
                                            Core.DL.CallError.ProcessNotification(e.Url, ex.Message);
                                        }
                                    }

                                    #endregion

                                    // Called once all of this sport's championships have been
                                    // processed, including any that failed part-way through.
                                    sptype.SortChampionships();
                                }
                                catch (Exception ex)
                                {
                                    Core.DL.CallError.ProcessNotification(e.Url, ex.Message);
                                }
                            }

                            // Sorting replaces the dictionary as a whole, and it happens only when
                            // "data" was present.
                            sportsDict = BL.SportType.SortSports(sportsDict);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.Error(ex.Message);

                        // Discards any partial results so callers see either a complete parse or
                        // null with an error.
                        sportsDict = null;
                        e.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, e.Url, ex.Message, null, null);
                    }
                    #endregion
                });
            }

            return sportsDict;
        }

        #endregion
    }
}
