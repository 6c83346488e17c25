// The service replies of the stand-in server: user settings (their keys asked of the Core at run time,
// see SettingsShape), segments, toto draws, coupons, checkout and bets, and the error reports it keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StandIn
{
    sealed partial class Api
    {
        /// <summary>A dictionary comparer that records every key a parser looks up.</summary>
        sealed class Recorder : IEqualityComparer<string>
        {
            const string Filler = "\u0001";
            public readonly List<string> Asked = new List<string>();
            public bool Equals(string a, string b) { return string.Equals(a, b); }
            public int GetHashCode(string s)
            {
                if (s != Filler && !Asked.Contains(s))
                    Asked.Add(s);
                return s.GetHashCode();
            }

            /// <summary>A dictionary recording the lookups; it holds one filler entry, as an empty one looks nothing up.</summary>
            public Dictionary<string, object> Dictionary()
            {
                return new Dictionary<string, object>(this) { [Filler] = null };
            }
        }

        /// <summary>
        /// The keys of the user settings reply. They come from the hidden-string stand-in
        /// CObjSInTeEd.G inside Core.DAL.SettingsManager, so they are learnt by handing its parsers
        /// dictionaries that record the keys looked up, and by trying a value of each type.
        /// </summary>
        sealed class SettingsShape
        {
            public string ModifyDate, Favourites, Settings, HostMain, HostHelpdesk, UpdateStatus;
            public List<string> FavouriteKeys = new List<string>(), LongKeys = new List<string>();

            public SettingsShape()
            {
                // The parser writes into the process's CurrentUserSettings (the client's own when the
                // server runs in a test's process): what it touches is put back afterwards.
                var current = Core.BL.Managers.SettingsManager.CurrentUserSettings;
                var saved = (current.ModifyDate, current.HostMain, current.HostHelpdesk, current.favoritesSum1, current.favoritesSum2, current.favoritesSum3, current.IsSaved);
                var savedApp = new Dictionary<string, object>(current.CurrentAppSettings);
                var top = new Recorder();
                Accepts(top.Dictionary());
                foreach (var key in top.Asked)
                {
                    if (Accepts(new Dictionary<string, object> { [key] = 1L }))
                    {
                        ModifyDate = key;
                        continue;
                    }
                    var inner = new Recorder();
                    if (!Accepts(new Dictionary<string, object> { [key] = inner.Dictionary() }))
                        continue;
                    foreach (var k in inner.Asked.ToList())
                    {
                        if (Accepts(new Dictionary<string, object> { [key] = new Dictionary<string, object> { [k] = 0.5 } }))
                        {
                            Favourites = key;
                            FavouriteKeys.Add(k);
                        }
                        else if (Accepts(new Dictionary<string, object> { [key] = new Dictionary<string, object> { [k] = 1L } }))
                        {
                            Settings = key;
                            LongKeys.Add(k);
                        }
                        else if (Accepts(new Dictionary<string, object> { [key] = new Dictionary<string, object> { [k] = "probe " + k } }))
                        {
                            Settings = key;
                            if (current.HostMain == "probe " + k)
                                HostMain = k;
                            else if (current.HostHelpdesk == "probe " + k)
                                HostHelpdesk = k;
                        }
                    }
                }
                (current.ModifyDate, current.HostMain, current.HostHelpdesk, current.favoritesSum1, current.favoritesSum2, current.favoritesSum3, current.IsSaved) = saved;
                current.CurrentAppSettings = savedApp;
                var update = typeof(Core.DAL.SettingsManager).GetMethod("ParseUpdateReply", BindingFlags.NonPublic | BindingFlags.Instance);
                var manager = typeof(Core.DAL.SettingsManager).GetField("_me", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var asked = new Recorder();
                var log = Console.Error;
                Console.SetError(System.IO.TextWriter.Null);   // the parser logs the missing key it asks for
                try
                {
                    update.Invoke(manager, new object[] { new Core.DL.ApiCallCompletedEventArgs(asked.Dictionary(), "probe") });
                }
                finally
                {
                    Console.SetError(log);
                }
                UpdateStatus = asked.Asked.FirstOrDefault();
            }

            static bool Accepts(Dictionary<string, object> json)
            {
                try
                {
                    Core.DAL.SettingsManager.ParseUserSettings(json);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        readonly SettingsShape shape = new SettingsShape();
        readonly Dictionary<string, (long Version, string Iso)> clientSettings = new Dictionary<string, (long, string)>();

        /// <summary>
        /// The client's settings: their version as ModifyDate, the favourite sums of the data, this
        /// host as the main host, no helpdesk host (the helpdesk is here), and the flags and numbers
        /// the Core both reads and keeps in CurrentAppSettings, with the Core's own defaults.
        /// </summary>
        JsonNode SettingsGet(Req r)
        {
            var reply = new JsonObject();
            if (shape.ModifyDate != null)
                reply[shape.ModifyDate] = clientSettings.TryGetValue(r.Client, out var mine) ? mine.Version : w.TemplatesVersion;
            if (shape.Favourites != null)
            {
                var sums = w.Service["settings"]["favouriteSums"].AsArray();
                reply[shape.Favourites] = Obj(shape.FavouriteKeys.Select((k, i) => new KeyValuePair<string, JsonNode>(k, (double)sums[i])));
            }
            if (shape.Settings != null)
            {
                var settings = new JsonObject();
                if (shape.HostMain != null)
                    settings[shape.HostMain] = r.Http.Request.Host.Host;
                if (shape.HostHelpdesk != null)
                    settings[shape.HostHelpdesk] = "";
                var defaults = new Core.BL.Managers.SettingsManager.GeneralSettings().CurrentAppSettings;
                foreach (var k in shape.LongKeys.Where(defaults.ContainsKey))
                    settings[k] = defaults[k] is bool flag ? (flag ? 1L : 0L) : Convert.ToInt64(defaults[k]);
                reply[shape.Settings] = settings;
            }
            return reply;
        }

        /// <summary>Keeps the client's language (form e.a(37214)) and moves its settings' version.</summary>
        JsonNode SettingsUpdate(Req r)
        {
            var iso = r.Field(H(37214));
            if (string.IsNullOrEmpty(iso))
                throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "no language given");
            long last = clientSettings.TryGetValue(r.Client, out var mine) ? mine.Version : 0;
            clientSettings[r.Client] = (Math.Max(last + 1, World.Ms(DateTime.UtcNow)), iso);
            var reply = new JsonObject();
            if (shape.UpdateStatus != null)
                reply[shape.UpdateStatus] = (long)Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs.UpdateStatus.Ok;
            return reply;
        }

        JsonNode Segments(Req r)
        {
            return new JsonObject
            {
                ["Data"] = new JsonArray(w.Service["segments"].AsArray().Select(s => (JsonNode)new JsonObject
                {
                    ["Id"] = (long)s["id"],
                    ["Name"] = World.Text(s["name"], r.Iso),
                    ["Sections"] = s["sections"].DeepClone()
                }).ToArray())
            };
        }

        readonly List<JsonObject> reports = new List<JsonObject>();

        /// <summary>POST: keeps an error report (report[i] fields or file parts); GET: lists those kept and the helpdesk mails.</summary>
        JsonNode Report(Req r)
        {
            if (r.Http.Request.Method != "POST")
                return new JsonObject { ["reports"] = new JsonArray(reports.Select(x => x.DeepClone()).ToArray()), ["mails"] = new JsonArray(mails.Select(x => x.DeepClone()).ToArray()) };
            var fields = r.Form == null ? new List<string>() : r.Form.Keys.Where(k => k.StartsWith("report[")).OrderBy(k => k.Length).ThenBy(k => k).Select(k => r.Form[k].ToString()).ToList();
            var files = r.Form == null ? new JsonArray() : new JsonArray(r.Form.Files.Select(f => (JsonNode)new JsonObject { ["name"] = f.FileName, ["size"] = f.Length }).ToArray());
            if (fields.Count == 0 && files.Count == 0)
                throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "an empty report");
            reports.Add(new JsonObject { ["at"] = DateTime.UtcNow.ToString("o"), ["client"] = r.Client, ["report"] = new JsonArray(fields.Select(f => (JsonNode)f).ToArray()), ["files"] = files });
            return new JsonObject { ["kept"] = (long)reports.Count };
        }

        // Toto: the current draws take the next pre-match matches with a draw outcome, the archive
        // ones the results of a past day and their tickets; bets are kept as the number of outcomes
        // picked per match, and a ticket also names them.

        sealed class Draw
        {
            public long Id, JackpotType;
            public double Jackpot;
            public List<Ev> Events;
        }

        sealed class TotoBet
        {
            public long Id, Draw;
            public string Device;
            public double Stake;
            public DateTime At;
            public Dictionary<long, int> Picks;    // coupon item id: outcomes picked
            public Dictionary<long, string> Outcomes;    // coupon item id: the outcomes named ("1", "X2"); none for a checkout
        }

        List<Draw> draws;
        readonly List<TotoBet> totoBets = new List<TotoBet>();
        JsonNode Toto { get { return w.Service["toto"]; } }

        List<Draw> Draws()
        {
            if (draws != null)
                return draws;
            int size = (int)Toto["size"];
            var now = DateTime.UtcNow;
            var used = new HashSet<long>();
            draws = new List<Draw>();
            foreach (var c in Toto["current"].AsArray())
            {
                var events = w.Events.Values.Where(x => x.Status == 0 && x.Outright == null && x.Sport.Draw && !used.Contains(x.Id)).OrderBy(x => x.Start).Take(size).ToList();
                used.UnionWith(events.Select(x => x.Id));
                draws.Add(new Draw { Id = (long)c["id"], Jackpot = (double)c["jackpot"], JackpotType = (long)c["jackpotType"], Events = events });
            }
            foreach (var c in Toto["archive"].AsArray())
            {
                var d = new Draw
                {
                    Id = (long)c["id"], Jackpot = (double)c["jackpot"], JackpotType = (long)c["jackpotType"],
                    Events = w.ResultsOn(World.Api(now).Date.AddDays(-(int)c["daysAgo"]), now).Where(x => x.Sport.Draw && x.Status == 3).OrderBy(x => x.Start).Take(size).ToList()
                };
                draws.Add(d);
                // Its tickets name the outcomes picked per match position and stake what checkout asks of them.
                foreach (var t in c["tickets"].AsArray())
                {
                    var outcomes = t.AsArray().Take(d.Events.Count).Select((o, i) => (Id: ItemId(d, i), Named: (string)o)).ToDictionary(p => p.Id, p => p.Named);
                    var picks = outcomes.ToDictionary(p => p.Key, p => p.Value.Length);
                    totoBets.Add(new TotoBet { Id = totoBets.Count + 1, Draw = d.Id, Stake = picks.Values.Aggregate(1L, (p, n) => p * n) * (double)Toto["price"],
                        At = DrawAt(d).AddHours(-1), Picks = picks, Outcomes = outcomes });
                }
            }
            return draws;
        }

        /// <summary>0 open, 1 closed (a match has started), 2 calculated (all finished).</summary>
        static long State(Draw d)
        {
            return d.Events.All(x => x.Status == 3) ? 2 : d.Events.Any(x => x.Status > 0) ? 1 : 0;
        }

        static DateTime DrawAt(Draw d)
        {
            return d.Events.Count == 0 ? DateTime.UtcNow : d.Events.Min(x => x.Start);
        }

        static long ItemId(Draw d, int i)
        {
            return d.Id * 100 + i + 1;
        }

        static string Mark(Ev x)
        {
            return x.H > x.A ? "1" : x.H == x.A ? "X" : "2";
        }

        void CheckTotoSegment(Req r)
        {
            string segment = r.Http.Request.Headers["tu-uid"];
            if (!w.Service["segments"].AsArray().Any(s => ((long)s["id"]).ToString() == segment && s["sections"].AsArray().Any(x => (string)x == "Toto")))
                throw new ApiError((long)Core.BL.APIErrorCodes.ApiInternalError, "the segment " + segment + " does not allow toto");
        }

        Draw FindDraw(long id)
        {
            var d = Draws().FirstOrDefault(x => x.Id == id);
            if (d == null)
                throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "no toto draw " + id);
            return d;
        }

        JsonNode TotoList(Req r, bool archive)
        {
            CheckTotoSegment(r);
            var list = Draws().Where(d => (State(d) == 2) == archive).OrderBy(DrawAt).ToList();
            long perPage = Math.Max(1, r.Long("perPage", 10)), page = Math.Max(1, r.Long("page", 1));
            return new JsonObject
            {
                ["tirages"] = new JsonArray(list.Skip((int)((page - 1) * perPage)).Take((int)perPage).Select(d => (JsonNode)new JsonObject
                {
                    ["id"] = d.Id,
                    ["datedraw"] = World.Api(DrawAt(d)).ToString("yyyy-MM-dd HH:mm:ss", Inv),
                    ["title"] = string.Format(World.Text(Toto["title"], r.Iso), d.Events.Count),
                    ["jackpot"] = Pool(d),
                    ["price"] = (double)Toto["price"],
                    ["tiragecount"] = (long)totoBets.Count(b => b.Draw == d.Id),
                    ["watches"] = totoBets.Where(b => b.Draw == d.Id).Sum(b => b.Picks.Values.Aggregate(1L, (p, n) => p * n)),
                    ["state"] = State(d),
                    ["purchase_amount"] = State(d) == 2 ? 1L : 0L,
                    ["template_id"] = d.JackpotType
                }).ToArray()),
                ["items"] = (long)list.Count
            };
        }

        double Pool(Draw d)
        {
            return d.Jackpot + Math.Round(0.8 * totoBets.Where(b => b.Draw == d.Id).Sum(b => b.Stake), 2);
        }

        static string Hash(Draw d, List<double[]> odds)
        {
            var text = d.Id + "|" + string.Join("|", d.Events.Select((x, i) => x.Id + ":" + string.Join(":", odds[i])));
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        List<double[]> DrawOdds(Draw d)
        {
            return d.Events.Select(x => { var p = w.Price(x, true); return new[] { Odds(p.P1), Odds(p.PX), Odds(p.P2) }; }).ToList();
        }

        /// <summary>The coupon of a draw: its matches with their pre-match odds, results once played, and the payout tiers.</summary>
        JsonNode TotoCoupon(Req r)
        {
            CheckTotoSegment(r);
            var d = FindDraw(r.Long("toto_id"));
            var odds = DrawOdds(d);
            var events = new JsonArray();
            for (int i = 0; i < d.Events.Count; i++)
            {
                var x = d.Events[i];
                var o = new JsonObject
                {
                    ["id"] = ItemId(d, i),
                    ["date"] = World.Api(x.Start).ToString("dd.MM.yyyy HH:mm", Inv),
                    ["title"] = x.Home + " - " + x.Away,
                    ["champ"] = x.Champ.Name,
                    ["coef_first"] = odds[i][0],
                    ["coef_draw"] = odds[i][1],
                    ["coef_second"] = odds[i][2],
                    ["win"] = x.Status == 3 ? (long)"1X2".IndexOf(Mark(x)) + 1 : 0L,
                    ["p1"] = Math.Round(100 / odds[i][0] / odds[i].Sum(v => 1 / v), 1),
                    ["p0"] = Math.Round(100 / odds[i][1] / odds[i].Sum(v => 1 / v), 1),
                    ["p2"] = Math.Round(100 / odds[i][2] / odds[i].Sum(v => 1 / v), 1),
                    ["sport_id"] = x.Sport.Id,
                    ["champ_id"] = x.Champ.Id,
                    ["event_id"] = x.Id,
                    ["home_team_id"] = x.Champ.Id * 100 + x.Champ.Teams.IndexOf(x.Home) + 1,
                    ["away_team_id"] = x.Champ.Id * 100 + x.Champ.Teams.IndexOf(x.Away) + 1
                };
                if (x.Status > 0)
                    o["score"] = Score(x);
                events.Add(o);
            }
            var tiers = Toto["tiers"].AsArray();
            var bets = totoBets.Where(b => b.Draw == d.Id).ToList();
            return new JsonObject
            {
                ["data"] = new JsonObject
                {
                    ["id"] = d.Id,
                    ["vj_status"] = State(d),
                    ["datetime"] = World.Api(DrawAt(d)).ToString("dd.MM.yyyy HH:mm", Inv),
                    ["name"] = string.Format(World.Text(Toto["title"], r.Iso), d.Events.Count),
                    ["payout"] = Pool(d),
                    ["jackpot"] = d.Jackpot,
                    ["cnt_wins"] = (long)bets.Count,
                    ["cnt_events"] = (long)d.Events.Count,
                    ["jport_type"] = d.JackpotType,
                    ["events"] = events,
                    ["payout_stat"] = new JsonArray(tiers.Select((_, i) =>
                    {
                        long winners = bets.Count(b => Reaches(d, b, i));
                        return (JsonNode)new JsonObject
                        {
                            ["wager"] = (long)(d.Events.Count - i), ["end"] = TierSum(d, i), ["cnt"] = winners,
                            ["start"] = (double)Toto["price"], ["price"] = TierPrice(d, i, winners)
                        };
                    }).ToArray())
                },
                ["hash"] = Hash(d, odds),
                ["version"] = (double)Toto["price"]
            };
        }

        /// <summary>
        /// The matches a bet surely guessed: those whose result is among the outcomes a ticket names, or
        /// where a checkout picked all three (its form names the picked ids only, not which outcome each is).
        /// </summary>
        static int Hits(Draw d, TotoBet b)
        {
            return d.Events.Where((x, i) => x.Status == 3 && (b.Outcomes != null ? b.Outcomes.GetValueOrDefault(ItemId(d, i), "").Contains(Mark(x))
                : b.Picks.GetValueOrDefault(ItemId(d, i)) >= 3)).Count();
        }

        /// <summary>Tier i of a calculated draw pays those bets that surely guessed all its matches but i.</summary>
        static bool Reaches(Draw d, TotoBet b, int i)
        {
            return State(d) == 2 && Hits(d, b) >= d.Events.Count - i;
        }

        /// <summary>Tier i's share of the pool.</summary>
        double TierSum(Draw d, int i)
        {
            return Math.Round(Pool(d) * (double)Toto["tiers"][i], 2);
        }

        /// <summary>What tier i pays each of its winners: its sum split between them.</summary>
        double TierPrice(Draw d, int i, long winners)
        {
            return winners > 0 ? Math.Round(TierSum(d, i) / winners, 2) : 0.0;
        }

        /// <summary>
        /// A bet: the coupon hash must match, every match needs a pick (checkout[id]=1, once per
        /// outcome picked), and the stake must cover the combinations at the draw's price.
        /// </summary>
        JsonNode TotoCheckout(Req r)
        {
            CheckTotoSegment(r);
            var d = FindDraw(r.Long("toto_id"));
            var status = Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.OK;
            string error = "";
            var picks = new Dictionary<long, int>();
            if (r.Form != null)
                foreach (var key in r.Form.Keys.Where(k => k.StartsWith("checkout[") && k.EndsWith("]")))
                    picks[long.Parse(key.Substring(9, key.Length - 10))] = r.Form[key].Count;
            double.TryParse(r.Field("stake"), System.Globalization.NumberStyles.Float, Inv, out var stake);
            long combinations = picks.Values.Aggregate(1L, (p, n) => p * Math.Min(n, 3));
            double price = (double)Toto["price"];
            var items = Enumerable.Range(0, d.Events.Count).Select(i => ItemId(d, i)).ToList();
            if (State(d) != 0)
                (status, error) = (Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.BettingStoped, "betting on this draw has stopped");
            else if (r.Field("bethash") != Hash(d, DrawOdds(d)))
                (status, error) = (Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.TechnicalError, "the coupon has changed: load it again");
            else if (picks.Keys.Any(id => !items.Contains(id)))
                (status, error) = (Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.GeneralError, "a pick names no match of this draw");
            else if (items.Any(id => !picks.ContainsKey(id)))
                (status, error) = (Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.BetsCountLessThan14, "every match needs a pick");
            else if (stake < combinations * price)
                (status, error) = (Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.SumUnderflow, "the stake must be at least " + (combinations * price).ToString(Inv));
            else
                totoBets.Add(new TotoBet { Id = totoBets.Count + 1, Draw = d.Id, Device = r.Field("device_uuid") ?? r.Get("device_uuid"), Stake = stake, At = DateTime.UtcNow, Picks = picks });
            return new JsonObject { ["success"] = (long)status, ["error"] = error };
        }

        /// <summary>
        /// The bets on a draw (with at least win_count sure hits), their count ("item") and pages
        /// ("items", as BL GetTotoBetsCompletedEventArgs reads them), and the results to colour them by.
        /// </summary>
        JsonNode TotoBets(Req r)
        {
            CheckTotoSegment(r);
            var d = FindDraw(r.Long("id"));
            long perPage = Math.Max(1, r.Long("perPage", 10)), page = Math.Max(1, r.Long("page", 1)), wins = r.Long("win_count");
            var bets = totoBets.Where(b => b.Draw == d.Id && Hits(d, b) >= wins).OrderByDescending(b => b.At).ToList();
            var reply = new JsonObject { ["item"] = (long)bets.Count, ["items"] = (bets.Count + perPage - 1) / perPage };
            // Always there: the Core reads its points even when it is absent (DAL/BetsManager.TotoParsing.cs).
            reply["coloring"] = new JsonObject { ["point"] = new JsonArray(d.Events.Select((x, i) => (x, i)).Where(p => p.x.Status == 3)
                .Select(p => (JsonNode)new JsonObject { ["index"] = (long)p.i, ["value"] = Mark(p.x) }).ToArray()) };
            reply["values"] = new JsonArray(bets.Skip((int)((page - 1) * perPage)).Take((int)perPage).Select(b => (JsonNode)new JsonObject
            {
                ["mark"] = "#" + b.Id,
                ["date"] = World.Api(b.At).ToString("yyyy-MM-dd HH:mm:ss", Inv),
                ["sum"] = b.Stake,
                ["id"] = b.Id,
                ["bet"] = new JsonArray(Enumerable.Range(0, d.Events.Count).Select(i => (JsonNode)new JsonArray(
                    Enumerable.Repeat("*", Math.Min(b.Picks.GetValueOrDefault(ItemId(d, i)), 3)).Select(s => (JsonNode)s).ToArray())).ToArray())
            }).ToArray());
            return reply;
        }

        /// <summary>
        /// The winning table of a calculated draw, a row per bet that reaches a tier, paged. The coupon's
        /// tiers, all matches guessed then one fewer each, are Win14, Win13 and on down to Win9: 1 when the
        /// bet reaches the tier (each winner counts once there, as in the coupon's cnt), and Percent its share
        /// of the tier's sum; the top tier is also WinJ/PercentJ when the draw has a jackpot. ToPay adds the
        /// tier prices won, and BetsCount is the bet's combinations.
        /// </summary>
        JsonNode TotoWinBets(Req r)
        {
            CheckTotoSegment(r);
            var d = FindDraw(r.Long("id"));
            long perPage = Math.Max(1, r.Long("perPage", 10)), page = Math.Max(1, r.Long("page", 1));
            int tiers = Toto["tiers"].AsArray().Count;
            var bets = totoBets.Where(b => b.Draw == d.Id).ToList();
            var winners = Enumerable.Range(0, tiers).Select(i => (long)bets.Count(b => Reaches(d, b, i))).ToList();
            var rows = bets.Where(b => Reaches(d, b, tiers - 1)).ToList();
            return new JsonObject
            {
                ["items"] = (long)rows.Count,
                ["values"] = new JsonArray(rows.Skip((int)((page - 1) * perPage)).Take((int)perPage).Select(b =>
                {
                    var row = new JsonObject { ["mark"] = "#" + b.Id, ["sum"] = b.Stake, ["bets_count"] = b.Picks.Values.Aggregate(1L, (p, n) => p * n) };
                    var won = Enumerable.Range(0, tiers).Where(i => Reaches(d, b, i)).ToList();
                    for (int i = 0; i < 6; i++)
                    {
                        row["win" + (14 - i)] = won.Contains(i) ? 1L : 0L;
                        row["percent" + (14 - i)] = won.Contains(i) ? Math.Round(100.0 / winners[i], 2) : 0.0;
                    }
                    bool jackpot = d.JackpotType != 0 && won.Contains(0);
                    row["winj"] = jackpot ? 1L : 0L;
                    row["percentj"] = jackpot ? Math.Round(100.0 / winners[0], 2) : 0.0;
                    row["to_pay"] = Math.Round(won.Sum(i => TierPrice(d, i, winners[i])), 2);
                    return (JsonNode)row;
                }).ToArray())
            };
        }
    }
}
