// The line and live replies of the stand-in server: sports, championships, events with their
// markets (odds from the World's prices), extras, live events with modifyDate changes, future live
// events and the market templates, in the shapes the Core's plain SportsParser, AfterConfirmBet and
// Template.FillByData read (DAL/BetsManager.SportsParser.cs, .MarketRows.cs, .MarketGroups.cs,
// .Templates.cs, .SportsExtrasParsing.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandIn
{
    sealed partial class Api
    {
        /// <summary>How much of an event a reply carries: no markets, the main ones, or all.</summary>
        enum Detail { Light, Main, All }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        IEnumerable<Ev> InList(string list)
        {
            return w.Events.Values.Where(x => x.In.Contains(list));
        }

        static IEnumerable<Ev> Only(IEnumerable<Ev> events, long[] ids, Func<Ev, long> key)
        {
            return ids == null || ids.Length == 0 || ids.SequenceEqual(new[] { 0L }) ? events : events.Where(x => ids.Contains(key(x)));
        }

        JsonNode LineSports(Req r)
        {
            return Tree(InList(World.Line), r.Iso, Detail.Light, null);
        }

        JsonNode LineChampionships(Req r)
        {
            return Tree(Only(InList(World.Line), r.Ids("sportRlcIds"), x => x.Sport.Id), r.Iso, Detail.Light, null);
        }

        /// <summary>
        /// By championships, sports or all: the pre-match events (withresults 1 or -1 adds the extra
        /// markets). By event ids: those of them still in the pre-match line with every market,
        /// changed since modifyDate, and the ids that are gone from it in "collections".
        /// </summary>
        JsonNode LineEvents(Req r)
        {
            var ids = r.Ids("eventIds") ?? r.Ids("eventids");
            if (ids == null)
            {
                var events = Only(Only(InList(World.Line), r.Ids("rlchampids"), x => x.Champ.Id), r.Ids("sportRlcIds"), x => x.Sport.Id);
                return Tree(events, r.Iso, r.Get("withresults") == "0" ? Detail.Main : Detail.All, null);
            }
            long md = r.Long("modifyDate");
            w.Check(md);
            var found = w.Events.Values.Where(x => ids.Contains(x.Id) && x.In.Contains(World.Line)).ToList();
            return Tree(found.Where(x => x.Version > md), r.Iso, Detail.All, ids.Except(found.Select(x => x.Id)).ToList());
        }

        JsonNode LineExtras(Req r)
        {
            var ids = r.Ids("eventIds") ?? new long[0];
            var events = w.Events.Values.Where(x => ids.Contains(x.Id) && x.Status < 3);
            var sports = Obj(events.GroupBy(x => x.Sport).Select(s => Pair(s.Key.Id, new JsonObject
            {
                [H(36851)] = Obj(s.GroupBy(x => x.Champ).Select(c => Pair(c.Key.Id, new JsonObject
                {
                    [H(36436)] = Obj(c.Select(x => Pair(x.Id, new JsonObject { [H(36388)] = x.Id, [H(36640)] = Markets(x, r.Iso, false) })))
                })))
            })));
            return new JsonObject { [H(36651)] = sports, [H(36677)] = w.TemplatesVersion };
        }

        JsonNode LiveSports(Req r)
        {
            return Tree(InList(World.Live), r.Iso, Detail.Light, null);
        }

        /// <summary>All live events, those of ids (0: all), or those of sports changed since modifyDate.</summary>
        JsonNode LiveEvents(Req r)
        {
            var sports = r.Ids("sportRlcIds");
            if (sports == null)
                return Tree(Only(InList(World.Live), r.Ids("id"), x => x.Id), r.Iso, Detail.Main, null);
            var changed = w.Since(r.Long("modifyDate"), World.Live, out var deleted);
            return Tree(Only(changed, sports, x => x.Sport.Id), r.Iso, Detail.Main, deleted);
        }

        JsonNode LiveDetailed(Req r)
        {
            var ids = r.Ids("eventids");
            var changed = w.Since(r.Long("modifyDate"), World.Live, out var deleted);
            return Tree(Only(changed, ids, x => x.Id), r.Iso, Detail.All, ids == null ? deleted : deleted.Intersect(ids).ToList());
        }

        JsonNode LiveExtras(Req r)
        {
            long.TryParse(r.Route.Substring(r.Route.LastIndexOf('/') + 1), out var id);
            return Tree(InList(World.Live).Where(x => x.Id == id), r.Iso, Detail.All, null);
        }

        /// <summary>
        /// The live events, and the pre-match events offered in live that start after (afterDate=1)
        /// or before (0) afterDateTimestamp, a time of the API's zone.
        /// </summary>
        JsonNode FutureLive(Req r)
        {
            DateTime at;
            if (!DateTime.TryParseExact((r.Get("afterDateTimestamp") ?? "").Replace('+', ' '), "yyyy-MM-dd HH:mm:ss", Inv, DateTimeStyles.None, out at))
                throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "afterDateTimestamp must be yyyy-MM-dd+HH:mm:ss");
            var utc = World.FromApi(at);
            bool after = r.Get("afterDate") != "0";
            var coming = InList(World.Line).Where(x => x.Live && (after ? x.Start >= utc : x.Start < utc));
            return Tree(InList(World.Live).Concat(coming), r.Iso, Detail.Main, null);
        }

        /// <summary>The market templates, with their block names, visual groups and the visual groups' names.</summary>
        JsonNode Templates(Req r)
        {
            var templates = new JsonObject();
            foreach (var m in w.Markets["markets"].AsObject())
            {
                var t = m.Value["template"];
                templates[m.Key] = new JsonObject
                {
                    [H(36170)] = World.Localize(t["items"], r.Iso),
                    [H(36160)] = World.Localize(t["groups"], r.Iso),
                    [H(36185)] = t["visual"].DeepClone()
                };
            }
            var visual = Obj(w.Markets["visualGroups"].AsObject().Select(g => new KeyValuePair<string, JsonNode>(g.Key, new JsonObject
            {
                [H(35752)] = World.Text(g.Value["name"], r.Iso),
                [H(33978)] = (long)g.Value["order"]
            })));
            return new JsonObject { [H(36677)] = w.TemplatesVersion, [H(36197)] = templates, [H(36131)] = visual };
        }

        static KeyValuePair<string, JsonNode> Pair(long id, JsonNode value)
        {
            return new KeyValuePair<string, JsonNode>(id.ToString(Inv), value);
        }

        /// <summary>The sports tree: sports, their championships, their events.</summary>
        JsonObject Tree(IEnumerable<Ev> events, string iso, Detail detail, List<long> deleted)
        {
            var sports = Obj(events.GroupBy(x => x.Sport).OrderBy(s => s.Key.Order).Select(s => Pair(s.Key.Id, new JsonObject
            {
                ["id"] = s.Key.Id,
                ["name"] = World.Text(s.Key.Name, iso),
                ["order"] = s.Key.Order,
                ["championships"] = Obj(s.GroupBy(x => x.Champ).OrderBy(c => c.Key.Index).Select(c => Pair(c.Key.Id, Championship(c.Key, c, iso, detail))))
            })));
            var reply = new JsonObject { ["sports"] = sports, [H(36677)] = w.TemplatesVersion, ["epoch_version"] = w.Version };
            if (deleted != null)
                reply["collections"] = new JsonArray(deleted.Select(id => (JsonNode)id).ToArray());
            return reply;
        }

        JsonObject Championship(Champ c, IEnumerable<Ev> events, string iso, Detail detail)
        {
            var champ = new JsonObject { ["id"] = c.Id, ["name"] = c.Name };
            if (c.Rules != null)
                champ["ordering_rules"] = c.Rules.DeepClone();
            if (c.LongTerm)
                champ["is_long_term"] = 1L;
            champ["events"] = Obj(events.OrderBy(x => x.Start).Select(x => Pair(x.Id, Event(x, iso, detail))));
            return champ;
        }

        /// <summary>An event: home team in ts, away team in name, times, state, and its markets.</summary>
        JsonObject Event(Ev x, string iso, Detail detail)
        {
            var n = new JsonObject { ["id"] = x.Id, ["ts"] = x.Home };
            if (x.Away != null)
                n["name"] = x.Away;
            n["id_i"] = x.Id % 10000;
            if (x.HasStats)
                n["stats"] = "event-" + x.Id;
            n["extras_count"] = (long)MarketIds(x, false).Count();
            n["start_unix"] = new DateTimeOffset(x.Start).ToUnixTimeSeconds();
            n["start"] = World.Api(x.Start).ToString("yyyy/MM/dd HH:mm", Inv);
            var comment = x.Status == 0 ? x.Comment : Score(x) + " " + Periods(x) + ", " + ClockText(x, iso);
            if (!string.IsNullOrEmpty(comment))
                n["comment"] = comment;
            if (x.Tv != null)
                n["tv_channel"] = x.Tv;
            n["status"] = (long)x.Status;
            if (x.Singles)
                n["OB"] = 1L;
            if (detail != Detail.Light)
                n["groups"] = Markets(x, iso, true);
            if (detail == Detail.All)
                n["extra_groups"] = Markets(x, iso, false);
            return n;
        }

        static string Score(Ev x)
        {
            return x.H + ":" + x.A;
        }

        static string Periods(Ev x)
        {
            return "(" + string.Join(", ", x.Periods.Select(p => p[0] + ":" + p[1])) + ")";
        }

        /// <summary>The match clock as text: "2. half, 57'", or the break, or the end.</summary>
        string ClockText(Ev x, string iso)
        {
            var texts = w.Service["statistics"];
            if (x.Status == 2)
                return World.Text(texts["break"], iso);
            if (x.Status == 3)
                return World.Text(texts["finished"], iso);
            return x.Status == 1 ? (x.Period + 1) + ". " + World.Text(x.Sport.PeriodName, iso) + ", " + ((int)x.Minute + 1) + "'" : "";
        }

        /// <summary>The markets that apply to an event, main or extra, by the kind the data gives them.</summary>
        IEnumerable<KeyValuePair<string, JsonNode>> MarketIds(Ev x, bool main)
        {
            foreach (var m in w.Markets["markets"].AsObject())
            {
                string kind = (string)m.Value["kind"];
                bool applies = kind == "outright" ? x.Outright != null
                    : x.Outright == null && (kind == "result" || kind == "double" ? x.Sport.Draw : kind != "winner" || !x.Sport.Draw);
                if (applies && (m.Value["main"] != null) == main)
                    yield return m;
            }
        }

        /// <summary>
        /// The markets of an event keyed by template id: plain ones carry one row in "si", tabular ones
        /// a row per line in "grId" with gpId, the template id, so the Core finds the template.
        /// </summary>
        JsonObject Markets(Ev x, string iso, bool main)
        {
            var markets = new JsonObject();
            var p = x.Prices;
            foreach (var m in MarketIds(x, main))
            {
                long id = long.Parse(m.Key);
                long coef = x.Id * 10000 + id * 100;
                string kind = (string)m.Value["kind"], row = World.Text(m.Value["row"], iso);
                var market = new JsonObject { ["name"] = World.Text(m.Value["name"], iso) };
                if (kind == "total" || kind == "handicap")
                {
                    var rows = new JsonObject();
                    int i = 0;
                    foreach (var (line, prob) in kind == "total" ? p.Totals : p.Handicaps)
                    {
                        i++;
                        var block = kind == "total"
                            ? new JsonObject { ["IdBet"] = id * 10, ["L"] = line, ["O"] = Coef(prob, coef + i * 10 + 1), ["U"] = Coef(1 - prob, coef + i * 10 + 2) }
                            : new JsonObject { ["IdBet"] = id * 10, ["L1"] = line, ["L2"] = -line, ["1"] = Coef(prob, coef + i * 10 + 1), ["2"] = Coef(1 - prob, coef + i * 10 + 2) };
                        rows[i.ToString(Inv)] = new JsonObject
                        {
                            ["name"] = string.Format(Inv, row, line.ToString(kind == "total" ? "0.0" : "+0.0;-0.0", Inv)),
                            ["si"] = new JsonObject { ["1"] = new JsonObject { ["GameData"] = new JsonObject { [kind == "total" ? "T" : "H"] = block } } }
                        };
                    }
                    if (i == 0)
                        continue;
                    market["gpId"] = id;
                    market["grId"] = rows;
                }
                else
                {
                    var block = new JsonObject { ["IdBet"] = id * 10 };
                    string key = kind == "result" ? "R" : kind == "winner" ? "W" : kind == "double" ? "D" : "O";
                    if (kind == "result")
                    {
                        block["1"] = Coef(p.P1, coef + 1);
                        block["X"] = Coef(p.PX, coef + 2);
                        block["2"] = Coef(p.P2, coef + 3);
                    }
                    else if (kind == "winner")
                    {
                        block["1"] = Coef(p.P1 + p.PX / 2, coef + 1);
                        block["2"] = Coef(p.P2 + p.PX / 2, coef + 2);
                    }
                    else if (kind == "double")
                    {
                        block["1X"] = Coef(p.P1 + p.PX, coef + 1);
                        block["12"] = Coef(p.P1 + p.P2, coef + 2);
                        block["X2"] = Coef(p.PX + p.P2, coef + 3);
                    }
                    else
                        for (int i = 0; i < x.Outright.Count; i++)
                        {
                            block["n" + (i + 1)] = x.Outright[i].Team;
                            block["c" + (i + 1)] = new JsonObject { ["Openness"] = x.Outright[i].Odds, ["ID"] = coef + i + 1 };
                        }
                    market["si"] = new JsonObject { ["1"] = new JsonObject { ["Name"] = row, ["GameData"] = new JsonObject { [key] = block } } };
                }
                markets[m.Key] = market;
            }
            return markets;
        }

        /// <summary>A coefficient from a probability with the data's margin; an all but impossible one is suspended.</summary>
        JsonObject Coef(double p, long id)
        {
            var c = new JsonObject { ["Openness"] = Odds(p), ["ID"] = id };
            if (p < 0.005)
                c["ISSP"] = 1L;
            return c;
        }

        double Odds(double p)
        {
            return Math.Clamp(Math.Round(1 / (Math.Max(p, 1e-6) * (1 + w.Margin)), 2), 1.01, 100);
        }
    }
}
