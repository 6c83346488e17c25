/*
 * Parses two kinds of server replies for the toto pool into the result objects the business-layer
 * BetsManager expects. The first handler turns one toto draw reply into a TotoItem. That TotoItem
 * holds its events grouped by championship and its payout statistics. The second handler reads a
 * coupon sale reply into a status and an error text. Both handlers do their parsing inside a task
 * started with Task.Factory.StartNew, writing into captured locals that are read once the await
 * finishes. A structural parse failure replaces the call's Error with a Parse-type CallError,
 * which is passed back in the returned event args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DL;
using System.Globalization;
using Core.BL;
using Core.DAL;
using Core.BL.Managers;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Builds a dictionary with at most one entry, the parsed TotoItem keyed by its id. If the
        /// call already failed, or parsing throws, the list is returned as null together with the
        /// error.
        /// </summary>
        private async Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> CorrectTotoListHandlerAsync (ApiCallCompletedEventArgs a)
        {
            Dictionary<long, TotoItem> list = null;
            // Stays 0 when the reply is an error. If parsing fails after "version" was read, the
            // value already read is still returned.
            double version = 0d;
            int countUnchecked = 0;

            // The lambda is not async, so awaiting the task returned by StartNew waits for the
            // whole parse. The locals are only read after that point.
            await Task.Factory.StartNew(() =>
            {
            // When the API call itself failed, nothing is parsed, and list stays null.
            CallError apiError = a.Error;
            if (apiError == null){
                CultureInfo culture = CultureInfo.InvariantCulture;
                const string dateFormat = "dd.MM.yyyy HH:mm";
                list = new Dictionary<long, TotoItem>();
                try {
                    // Each CheckAttribute call validates presence and type before the cast that
                    // follows it. A failed check throws into the outer catch, and the whole draw
                    // is rejected.
                    BaseParser.CheckAttribute(a.Reply, "data", typeof(Dictionary<string, object>), "Toto");
                    object data = a.Reply["data"];
                    BaseParser.CheckAttribute(data, "id", typeof(long), "Toto");
                    TotoItem ti = new TotoItem((Int64)((Dictionary<string, object>)data)["id"]);
                    BaseParser.CheckAttribute(a.Reply, "hash", typeof(string), "Toto");
                    ti.Hash = Convert.ToString(a.Reply["hash"]);
                    BaseParser.CheckAttribute(a.Reply, "version", typeof(double), "Toto");
                    // The reply's "version" is the minimum bet: it is stored as BaseMinBet and passed
                    // back as the result's MinBet.
                    ti.BaseMinBet = version = Convert.ToDouble(a.Reply["version"]);
                    if (BaseParser.HasOptionalAttribute(data, "vj_status", typeof(long), "Toto")) {
                        ti.VjStatus = (long)((Dictionary<string, object>)data)["vj_status"];
                    }
                    // Later error contexts carry the draw id, so a failure message names which
                    // draw was bad.
                    string msg = string.Format("Toto id = {0}", ti.Id);
                    BaseParser.CheckAttribute(data, "datetime", typeof(string), msg);
                    ti.Date = DateTime.ParseExact(Convert.ToString(((Dictionary<string, object>)data)["datetime"]), dateFormat, culture);
                    BaseParser.CheckAttribute(data, "name", typeof(string), msg);
                    string name = Convert.ToString(((Dictionary<string, object>)data)["name"]);
                    // Drops the first word of the name. For "Toto 15 events", index is 4 and the
                    // name becomes "15 events". A name with no space, or one whose only space is
                    // the last character, such as "Toto ", is kept whole.
                    int index = name.IndexOf(' ');
                    ti.Name = (index > 0 && name.Count() > index+1) ? name.Substring(index+1) : name;
                    // Counts accepted events in reply order, starting at 1, and is assigned to
                    // each event's Order.
                    int order = 1;

                    BaseParser.CheckAttribute(data, "payout", typeof(double), msg);
                    ti.Pool = Convert.ToDouble(((Dictionary<string, object>)data)["payout"]);

                    BaseParser.CheckAttribute(data, "jackpot", typeof(double), msg);
                    ti.Jackpot = Convert.ToDouble(((Dictionary<string, object>)data)["jackpot"]);

                    BaseParser.CheckAttribute(data, "cnt_wins", typeof(long), msg);
                    ti.BetsCount = (Int64)((Dictionary<string, object>)data)["cnt_wins"];

                    BaseParser.CheckAttribute(data, "cnt_events", typeof(long), msg);
                    ti.VariantsCount = (Int64)((Dictionary<string, object>)data)["cnt_events"];

                    BaseParser.CheckAttribute(data, "jport_type", typeof(long), msg);
                    // The long from the reply is narrowed to int before the enum cast.
                    ti.JackpotType = (TotoItem.JackpotTypeEnum)(int)(Int64)((Dictionary<string, object>)data)["jport_type"];

                    // Without an "events" list, BetChampsList is left as the TotoItem sets it, and
                    // no grouping happens.
                    if (BaseParser.HasOptionalAttribute(data, "events", typeof(List<object>), "Toto")) 
                    {
                        Dictionary<long, TotoBetItem> orderedList = new Dictionary<long, TotoBetItem>();
                        foreach (object o in ((Dictionary<string, object>)data)["events"] as List<object>) 
                        {
                            // Each event has its own try. A bad event is reported through
                            // ProcessNotification and skipped, while the other events and the draw
                            // are kept.
                            try
                            {
                                    BaseParser.CheckAttribute(o, "id", typeof(long), "events");
                                    TotoBetItem tbi = new TotoBetItem((Int64)((Dictionary<string, object>)o)["id"], ti);

                                    string r = string.Format("Toto event id = {0}", tbi.Id);
                                    BaseParser.CheckAttribute(o, "date", typeof(string), msg);
                                    tbi.Date = DateTime.ParseExact(Convert.ToString(((Dictionary<string, object>)o)["date"]), dateFormat, culture);

                                    BaseParser.CheckAttribute(o, "title", typeof(string), msg);
                                    tbi.EventTitle = Convert.ToString(((Dictionary<string, object>)o)["title"]);

                                    BaseParser.CheckAttribute(o, "champ", typeof(string), msg);
                                    tbi.ChampName = Convert.ToString(((Dictionary<string, object>)o)["champ"]);

                                    BaseParser.CheckAttribute(o, "coef_first", typeof(double), msg);
                                    tbi.PWinFirst = Convert.ToDouble(((Dictionary<string, object>)o)["coef_first"]);

                                    if (BaseParser.HasOptionalAttribute(o, "score", typeof(string), msg)) {
                                        tbi.Score = Convert.ToString(((Dictionary<string, object>)o)["score"]);
                                    }

                                    if (BaseParser.HasOptionalAttribute(o, "win", typeof(long), msg)) {
                                        long win = (Int64)((Dictionary<string, object>)o)["win"];
                                        tbi.Win = win;
                                        // The reply encodes the outcome as 1, 2 or 3. For example,
                                        // win = 2 gives case 1, which marks the draw as checked.
                                        // Any other value is stored in Win but checks no outcome.
                                        switch (win - 1) {
                                            case 0: tbi.IsFirstChecked = true; break;
                                            case 1: tbi.IsDrawChecked = true; break;
                                            case 2: tbi.IsSecondChecked = true; break;
                                            default: break;
                                        }
                                    }

                                    BaseParser.CheckAttribute(o, "coef_draw", typeof(double), msg);
                                    tbi.PWinDraw = Convert.ToDouble(((Dictionary<string, object>)o)["coef_draw"]);

                                    BaseParser.CheckAttribute(o, "coef_second", typeof(double), msg);
                                    tbi.PWinSecond = Convert.ToDouble(((Dictionary<string, object>)o)["coef_second"]);

                                    if(BaseParser.HasOptionalAttribute(o, "p1", typeof(double), msg)){
                                        tbi.PFirst = Convert.ToDouble(((Dictionary<string, object>)o)["p1"]);
                                    }
                                    if (BaseParser.HasOptionalAttribute(o, "p0", typeof(double), msg)) {
                                        tbi.PDraw = Convert.ToDouble(((Dictionary<string, object>)o)["p0"]);
                                    }
                                    if (BaseParser.HasOptionalAttribute(o, "p2", typeof(double), msg)) {
                                        tbi.PSecond = Convert.ToDouble(((Dictionary<string, object>)o)["p2"]);
                                    }

                                    BaseParser.CheckAttribute(o, "sport_id", typeof(Int64), msg);
                                    tbi.IdSport = (Int64)((Dictionary<string, object>)o)["sport_id"];

                                    BaseParser.CheckAttribute(o, "champ_id", typeof(Int64), msg);
                                    tbi.IdChamp = (Int64)((Dictionary<string, object>)o)["champ_id"];

                                    BaseParser.CheckAttribute(o, "event_id", typeof(Int64), msg);
                                    tbi.IdBetLine = (Int64)((Dictionary<string, object>)o)["event_id"];

                                    BaseParser.CheckAttribute(o, "home_team_id", typeof(Int64), msg);
                                    tbi.IdFirstTeam = (Int64)((Dictionary<string, object>)o)["home_team_id"];

                                    BaseParser.CheckAttribute(o, "away_team_id", typeof(Int64), msg);
                                    tbi.IdSecondTeam = (Int64)((Dictionary<string, object>)o)["away_team_id"];

                                    // Order is set before the Add below. A duplicate id throws
                                    // there after order has already advanced, and that exception
                                    // is caught like any other event failure.
                                    tbi.Order = order;
                                    ++order;

                                orderedList.Add(tbi.Id, tbi);
                                }
                                catch(Exception ex){
                                    CallError.ProcessNotification(a.Url, ex.Message);
                                }
                            }
                        
                        //упорядочить события по id лиги.
                        Dictionary<long, TotoBetItem> newList = orderedList.OrderBy(i => i.Value.IdChamp)
                            .ToDictionary(i => i.Key, i => i.Value);

                        //Засунуть события в список лиг по id лиги.
                        ti.BetChampsList = new Dictionary<long, TotoChampItem>();
                        // Tracks the championship of the previous event, so that a new
                        // TotoChampItem is created only when the id changes in the sorted
                        // sequence.
                        long idChamp = 0;
                        // OrderBy is stable, so events of one championship keep their reply order.
                        // The grouping relies on events of the same championship arriving next to
                        // each other.
                        foreach (var tbi in newList.Values)
                        {
                            if (tbi.IdChamp != idChamp)
                            {
                                idChamp = tbi.IdChamp;
                                // The championship takes its sport and name from its first event
                                // in sorted order.
                                TotoChampItem tci = new TotoChampItem(tbi.IdChamp);
                                tci.IdSport = tbi.IdSport;
                                tci.Name = tbi.ChampName;
                                ti.BetChampsList.Add(tci.Id, tci);
                            }
                            // This loop is outside the per-event try. An exception here goes to
                            // the outer catch and discards the whole draw.
                            ti.BetChampsList[tbi.IdChamp].BetsList.Add(tbi.Id, tbi);
                        }
                    }

                    //Получить список коэфицентов в зависимости от суммы ставки
                    if (BaseParser.HasOptionalAttribute(data, "payout_stat", typeof(List<object>), "Toto")){
                        // Each payout_stat entry is required to carry all five fields. There is no
                        // per-entry try, so one malformed entry fails the entire parse.
                        List<TotoItem.WinList> listStructWin = new List<TotoItem.WinList>();
                        foreach (var wl in (((Dictionary<string, object>)data)["payout_stat"] as List<object>))
                        {
                            var winStruct = new TotoItem.WinList();
                            // Field names are mapped exactly as read: "wager" to EventsCount,
                            // "end" to Sum, "cnt" to BetsCount, "start" to BetSum and "price" to
                            // PayPerRub.
                            BaseParser.CheckAttribute(wl, "wager", typeof(Int64), msg);
                            winStruct.EventsCount = (Int64)((Dictionary<string, object>)wl)["wager"];

                            BaseParser.CheckAttribute(wl, "end", typeof(Double), msg);
                            winStruct.Sum = Convert.ToDouble(((Dictionary<string, object>)wl)["end"]);

                            BaseParser.CheckAttribute(wl, "cnt", typeof(Int64), msg);
                            winStruct.BetsCount = (Int64)((Dictionary<string, object>)wl)["cnt"];

                            BaseParser.CheckAttribute(wl, "start", typeof(Double), msg);
                            winStruct.BetSum = Convert.ToDouble(((Dictionary<string, object>)wl)["start"]);

                            BaseParser.CheckAttribute(wl, "price", typeof(Double), msg);
                            winStruct.PayPerRub = Convert.ToDouble(((Dictionary<string, object>)wl)["price"]);

                            listStructWin.Add(winStruct);
                        }
                        ti.TotoWinList = listStructWin;
                    }
                        
                    // The draw is added only after every required field and the optional sections
                    // have parsed.
                    list.Add(ti.Id, ti);
                }
                catch (Exception ex){
                    Logging.Error(ex.Message);
                    // Discards any partly built list, so callers see either a complete draw or
                    // null.
                    list = null;
                    // Overwrites a.Error, which is known to be null here. The exception message
                    // goes into the CallError for the caller.
                    a.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, a.Url, ex.Message, null, null);
                }
            }
            });

            // countUnchecked is returned as it was initialised.
            return new Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs(list, version, countUnchecked, a.Error);
        }

        /// <summary>
        /// Reads a sale checkout reply into a status and an error message. It returns them with the
        /// call error, which is either the original failure or a parse error.
        /// </summary>
        private async Task<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> TotoSaleCheckoutHandlerAsync (ApiCallCompletedEventArgs a)
        {
            // Stays at the enum default when the call failed or "success" could not be read.
            Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status saleStatus = default(Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status);
            string error = null;

            await Task.Factory.StartNew(() => 
                {
                // An already failed call skips parsing, leaving the default status and a null
                // error text.
                if (a.Error == null){
                    try {
                        BaseParser.CheckAttribute(a.Reply, "success", typeof(long), "Toto sale parse");
                        // The long is narrowed to int before conversion to the Status enum.
                        saleStatus = (Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status)(int)(Int64)a.Reply["success"];
                        // The "error" field is required even on success. If it is missing,
                        // saleStatus has already been set from "success", and the parse error is
                        // still reported.
                        BaseParser.CheckAttribute(a.Reply, "error", typeof(string), "Toto sale parse");
                        error = Convert.ToString(a.Reply["error"]);
                    }
                    catch (Exception ex){
                        Logging.Error(ex.Message);
                        // On a parse failure the status stays at its default and the error text
                        // may be null; the parse error goes into the returned args.
                        a.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, a.Url, ex.Message, null, null);
                    }
                }
                });

            // Both outputs are read after the awaited task, so they reflect whatever the parse
            // managed to assign.
            return new Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs(saleStatus, error, a.Error);
        }
    }
}
