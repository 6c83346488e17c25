// Results by date, live scores and the statistics pages of the stand-in server, in the shapes of the
// Core's DAL/ScoresManager.cs and DAL/StatisticsManager.cs, computed from the World's events and the
// results it draws for past days.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace StandIn
{
    sealed partial class Api
    {
        /// <summary>The finished and started matches of a day; with modifyDate only those changed since.</summary>
        JsonNode ScoresByDate(Req r)
        {
            if (!DateTime.TryParseExact(r.Get("date") ?? "", "yyyyMMdd", Inv, DateTimeStyles.None, out var day))
                throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "date must be yyyyMMdd");
            long md = r.Long("modifyDate");
            // The Core cannot ask again for a snapshot here, so an md outside the kept log gets the whole day.
            if (md < w.Floor || md > w.Version)
                md = 0;
            var events = w.ResultsOn(day, DateTime.UtcNow).Where(x => x.Version > md);
            var reply = ScoreTree(events, r.Iso, false);
            reply["ModDate"] = w.Version;
            return reply;
        }

        /// <summary>Running and just finished matches changed since modifyDate, and in Split those that left.</summary>
        JsonNode LiveScores(Req r)
        {
            var reply = ScoreTree(w.Since(r.Long("modifyDate"), World.Scores, out var deleted), r.Iso, true);
            reply["Split"] = new JsonArray(deleted.Select(id => (JsonNode)id).ToArray());
            reply["ModDate"] = w.Version;
            return reply;
        }

        JsonObject ScoreTree(IEnumerable<Ev> events, string iso, bool live)
        {
            var texts = w.Service["statistics"];
            return new JsonObject
            {
                ["SportTypes"] = Obj(events.GroupBy(x => x.Sport).OrderBy(s => s.Key.Order).Select(s => Pair(s.Key.Id, new JsonObject
                {
                    ["Id"] = s.Key.Id,
                    ["O"] = World.Text(s.Key.Name, iso),
                    ["Groups"] = Obj(s.GroupBy(x => x.Champ).OrderBy(c => c.Key.Index).Select(c => Pair(c.Key.Id, new JsonObject
                    {
                        ["Id"] = c.Key.Id,
                        ["O"] = c.Key.Name,
                        ["Events"] = Obj(c.OrderBy(x => x.Start).Select(x => Pair(x.Id, ScoreEvent(x, iso, live, texts))))
                    })))
                })))
            };
        }

        JsonObject ScoreEvent(Ev x, string iso, bool live, JsonNode texts)
        {
            var n = new JsonObject { ["Id"] = x.Id, ["O"] = x.Home };
            if (x.Away != null)
                n["O1E"] = x.Away;
            if (live)
                n["SV"] = (long)x.Status;
            n["SC"] = Score(x);
            n["SI"] = Periods(x);
            n[live ? "SV1" : "V"] = ClockText(x, iso);
            string start = World.Api(x.Start).ToString("yyyy-MM-ddTHH:mm:ss", Inv);
            if (live)
            {
                if (x.HasStats)
                    n["LI"] = "event-" + x.Id;
                n["DT"] = start;
                return n;
            }
            n["D"] = start;
            n["E"] = new JsonArray(x.Sport.Stats.Select((s, i) => (JsonNode)new JsonObject
            {
                ["GR"] = World.Text(texts["group"], iso),
                ["I"] = World.Text(s.Name, iso),
                ["C"] = (long)(i + 1),
                ["V"] = x.Stats[2 * i] + ":" + x.Stats[2 * i + 1]
            }).ToArray());
            return n;
        }

        /// <summary>
        /// The statistics of the running matches (the event's own link is formatted into a hidden
        /// template, so it never arrives): score, clock and each statistic of the sport.
        /// </summary>
        JsonNode StatsEvent(Req r)
        {
            var html = new StringBuilder();
            foreach (var x in w.Events.Values.Where(x => x.In.Contains(World.Scores)).OrderBy(x => x.Sport.Order).ThenBy(x => x.Start))
            {
                html.Append("<h2>").Append(Enc(x.Home + " - " + x.Away)).Append("</h2><p>").Append(Enc(x.Champ.Name + ", " + Score(x) + " " + Periods(x) + ", " + ClockText(x, r.Iso))).Append("</p><table>");
                for (int i = 0; i < x.Sport.Stats.Count; i++)
                    html.Append("<tr><td>").Append(x.Stats[2 * i]).Append("</td><th>").Append(Enc(World.Text(x.Sport.Stats[i].Name, r.Iso))).Append("</th><td>").Append(x.Stats[2 * i + 1]).Append("</td></tr>");
                html.Append("</table>");
            }
            return StatsReply("event", html.ToString(), r.Iso);
        }

        /// <summary>The standings of each championship, counted from the results of the past days.</summary>
        JsonNode StatsGrid(Req r)
        {
            var now = DateTime.UtcNow;
            var results = Enumerable.Range(1, w.ResultDays).SelectMany(d => w.ResultsOn(World.Api(now).Date.AddDays(-d), now))
                .Concat(w.Events.Values.Where(x => x.Status == 3 && x.Outright == null)).Distinct().ToList();
            var columns = World.Localize(w.Service["statistics"]["columns"], r.Iso).AsArray().Select(c => (string)c).ToList();
            var html = new StringBuilder();
            foreach (var c in w.Champs.Values.Where(c => !c.LongTerm))
            {
                var rows = c.Teams.Select(team =>
                {
                    var games = results.Where(x => x.Champ == c && (x.Home == team || x.Away == team)).Select(x => x.Home == team ? (F: x.H, A: x.A) : (F: x.A, A: x.H)).ToList();
                    int won = games.Count(g => g.F > g.A), drawn = games.Count(g => g.F == g.A);
                    return (Team: team, Played: games.Count, Won: won, Drawn: drawn, Lost: games.Count - won - drawn,
                        For: games.Sum(g => g.F), Against: games.Sum(g => g.A), Points: c.Sport.Draw ? 3 * won + drawn : 2 * won);
                }).OrderByDescending(t => t.Points).ThenByDescending(t => t.For - t.Against).ToList();
                html.Append("<h2>").Append(Enc(c.Name)).Append("</h2><table><tr>");
                foreach (var col in columns)
                    html.Append("<th>").Append(Enc(col)).Append("</th>");
                html.Append("</tr>");
                foreach (var t in rows)
                    html.Append("<tr><td>").Append(Enc(t.Team)).Append("</td><td>").Append(t.Played).Append("</td><td>").Append(t.Won).Append("</td><td>").Append(t.Drawn)
                        .Append("</td><td>").Append(t.Lost).Append("</td><td>").Append(t.For).Append(':').Append(t.Against).Append("</td><td>").Append(t.Points).Append("</td></tr>");
                html.Append("</table>");
            }
            return StatsReply("grid", html.ToString(), r.Iso);
        }

        /// <summary>The results of the last three days.</summary>
        JsonNode StatsPage(Req r)
        {
            var now = DateTime.UtcNow;
            var html = new StringBuilder();
            for (int d = 0; d < 3; d++)
            {
                var day = World.Api(now).Date.AddDays(-d);
                html.Append("<h2>").Append(day.ToString("yyyy-MM-dd", Inv)).Append("</h2><table>");
                foreach (var x in w.ResultsOn(day, now).Where(x => x.Status == 3).OrderBy(x => x.Start))
                    html.Append("<tr><td>").Append(Enc(x.Champ.Name)).Append("</td><td>").Append(Enc(x.Home + " - " + x.Away)).Append("</td><td>").Append(Score(x)).Append(' ').Append(Periods(x)).Append("</td></tr>");
                html.Append("</table>");
            }
            return StatsReply("page", html.ToString(), r.Iso);
        }

        /// <summary>
        /// A statistics reply: the page with the calendar marker the Core looks for ('--D/t--M/y',)
        /// and the date range (AC, Y1) it puts before the marker, and TTime, its next modifyDate.
        /// </summary>
        JsonObject StatsReply(string kind, string body, string iso)
        {
            var texts = w.Service["statistics"];
            var today = World.Api(DateTime.UtcNow);
            string title = World.Text(texts[kind], iso);
            string html = "<html><head><meta charset=\"utf-8\"><title>" + Enc(title) + "</title></head><body><h1>" + Enc(title) + "</h1><p id=\"range\"></p>" + body
                + "<script>var calendar = \"{'--D/t--M/y',}\"; var m = calendar.match(/defaultDate:'([^']*)',maxDate:'([^']*)'/);"
                + " if (m) document.getElementById('range').textContent = m[1] + ' .. ' + m[2];</script></body></html>";
            return new JsonObject
            {
                ["AC"] = today.Date.AddDays(-7).ToString("yyyy-MM-dd", Inv),
                ["Y1"] = today.Date.ToString("yyyy-MM-dd", Inv),
                ["Fn"] = title,
                ["Sn"] = string.Format(World.Text(texts["updated"], iso), today.ToString("HH:mm:ss", Inv)),
                ["TTime"] = w.Version,
                ["html"] = html
            };
        }

        static string Enc(string s)
        {
            return WebUtility.HtmlEncode(s);
        }
    }
}
