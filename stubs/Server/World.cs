// The stand-in server's world: the data read from data/ (sports, championships, events, markets, service
// texts) and the state it keeps in memory: the match clock, live scores, statistics and odds that move
// on a timer, the modifyDate counter with its change log, and the results of past days.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandIn
{
    sealed class Sport
    {
        public long Id, Order;
        public JsonNode Name, PeriodName;
        public bool Draw;
        public int Periods, PeriodMinutes, BreakMinutes;
        public double[] Rate, TotalOffsets, HandicapOffsets;
        public int[] PlayValues;
        public List<(JsonNode Name, double Rate)> Stats = new List<(JsonNode, double)>();
        public int TotalMinutes { get { return Periods * PeriodMinutes; } }
        public int Duration { get { return TotalMinutes + (Periods - 1) * BreakMinutes; } }   // start to end, breaks included
    }

    sealed class Champ
    {
        public long Id;
        public int Index, PerDay;
        public Sport Sport;
        public string Name;
        public JsonNode Rules;
        public bool LongTerm;
        public List<string> Teams, Kickoffs;
    }

    /// <summary>Outcome probabilities of an event: 1, X, 2, totals (line, over) and handicaps (home line, home).</summary>
    sealed class Prices
    {
        public double P1, PX, P2;
        public List<(double Line, double Over)> Totals = new List<(double, double)>();
        public List<(double Line, double Home)> Handicaps = new List<(double, double)>();
    }

    sealed class Ev
    {
        public long Id, Version;
        public Champ Champ;
        public string Home, Away, Tv, Comment;
        public DateTime Start;                      // UTC
        public DateTime? End;
        public bool Live, HasStats, Singles;
        public double[] Rate, Form = { 1, 1 };
        public List<int[]> Periods = new List<int[]>();
        public int[] Stats;                         // home and away count of each statistic of the sport
        public int Status, Period;                  // 0 not started, 1 running, 2 break, 3 finished
        public double Minute;
        public HashSet<string> In = new HashSet<string>();   // the lists it is in: line, live, scores
        public List<(string Team, double Odds)> Outright;
        public Prices Prices;
        public Sport Sport { get { return Champ.Sport; } }
        public int H { get { return Periods.Sum(p => p[0]); } }
        public int A { get { return Periods.Sum(p => p[1]); } }
    }

    sealed class ApiError : Exception
    {
        public readonly long Code;
        public ApiError(long code, string message) : base(message) { Code = code; }
    }

    sealed class World
    {
        public const string Line = "line", Live = "live", Scores = "scores";
        public static readonly string[] Languages = { "cro", "swe", "eng", "nor" };
        public static readonly TimeSpan ApiOffset = TimeSpan.FromHours(Core.BL.Managers.TimeZoneManager.ApiTimezone);

        public readonly object Lock = new object();
        public readonly JsonObject Markets, Service;
        public readonly Dictionary<long, Sport> Sports = new Dictionary<long, Sport>();
        public readonly Dictionary<long, Champ> Champs = new Dictionary<long, Champ>();
        public readonly Dictionary<long, Ev> Events = new Dictionary<long, Ev>();
        public readonly double TickSeconds, Margin;
        public readonly long TemplatesVersion;
        public long Version, Floor;
        public readonly int ResultDays;
        readonly int keepMinutes, recentMinutes, seed;
        readonly List<(DateTime At, long V, long Id, string Left)> log = new List<(DateTime, long, long, string)>();
        readonly Dictionary<DateTime, List<Ev>> pastResults = new Dictionary<DateTime, List<Ev>>();
        readonly Random rnd;
        DateTime lastTick;

        public World(string folder)
        {
            var world = Read(folder, "world.json");
            Markets = Read(folder, "markets.json");
            Service = Read(folder, "service.json");
            seed = (int)(long)world["seed"];
            rnd = new Random(seed);
            TickSeconds = (double)world["tickSeconds"];
            Margin = (double)world["margin"];
            keepMinutes = (int)world["changeLogMinutes"];
            recentMinutes = (int)world["recentMinutes"];
            ResultDays = (int)world["resultDays"];
            foreach (var s in world["sports"].AsArray())
            {
                var sport = new Sport
                {
                    Id = (long)s["id"], Order = (long)s["order"], Name = s["name"], PeriodName = s["period"], Draw = (bool)s["draw"],
                    Periods = (int)s["periods"], PeriodMinutes = (int)s["periodMinutes"], BreakMinutes = (int)s["breakMinutes"],
                    Rate = Doubles(s["rate"]), TotalOffsets = Doubles(s["totalOffsets"]), HandicapOffsets = Doubles(s["handicapOffsets"]),
                    PlayValues = Doubles(s["playValues"]).Select(x => (int)x).ToArray()
                };
                foreach (var st in s["stats"].AsArray())
                    sport.Stats.Add((st["name"], (double)st["rate"]));
                Sports.Add(sport.Id, sport);
            }
            foreach (var c in world["championships"].AsArray())
            {
                var champ = new Champ
                {
                    Id = (long)c["id"], Index = Champs.Count, Sport = Sports[(long)c["sport"]], Name = (string)c["name"], Rules = c["rules"],
                    LongTerm = c["longTerm"] != null && (bool)c["longTerm"], PerDay = c["perDay"] == null ? 0 : (int)c["perDay"],
                    Teams = Strings(c["teams"]), Kickoffs = Strings(c["kickoffs"])
                };
                Champs.Add(champ.Id, champ);
            }
            var now = DateTime.UtcNow;
            Version = Floor = TemplatesVersion = Ms(now);
            lastTick = now;
            foreach (var d in world["events"].AsArray())
            {
                var e = new Ev
                {
                    Id = (long)d["id"], Champ = Champs[(long)d["champ"]], Home = (string)d["home"], Away = (string)d["away"],
                    Start = now.AddMinutes((double)d["start"]), Live = d["live"] != null && (bool)d["live"],
                    HasStats = d["stats"] != null && (bool)d["stats"], Singles = d["singles"] != null && (bool)d["singles"],
                    Tv = (string)d["tv"], Comment = (string)d["comment"], Version = Version
                };
                e.Rate = d["rate"] != null ? Doubles(d["rate"]) : e.Sport.Rate;
                e.Stats = new int[2 * e.Sport.Stats.Count];
                if (d["score"] != null)
                    foreach (var p in d["score"].AsArray())
                        e.Periods.Add(new[] { (int)p[0], (int)p[1] });
                if (d["outright"] != null)
                    e.Outright = d["outright"].AsObject().Select(kv => (kv.Key, (double)kv.Value)).ToList();
                Clock(e, now);
                if (e.Status == 3)
                    e.End = e.Start.AddMinutes(e.Sport.Duration);
                for (int i = 0; i < e.Stats.Length; i++)
                    e.Stats[i] = Poisson(rnd, e.Sport.Stats[i / 2].Rate * e.Minute / e.Sport.TotalMinutes);
                e.Prices = Price(e, false);
                e.In = Lists(e, now);
                Events.Add(e.Id, e);
            }
        }

        static JsonObject Read(string folder, string name)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(folder, name))).AsObject();
        }

        static double[] Doubles(JsonNode n)
        {
            return n.AsArray().Select(x => (double)x).ToArray();
        }

        static List<string> Strings(JsonNode n)
        {
            return n == null ? new List<string>() : n.AsArray().Select(x => (string)x).ToList();
        }

        public static long Ms(DateTime utc)
        {
            return new DateTimeOffset(utc).ToUnixTimeMilliseconds();
        }

        /// <summary>The wall clock of the API's time zone (the Core's TimeZoneManager.ApiTimezone).</summary>
        public static DateTime Api(DateTime utc)
        {
            return DateTime.SpecifyKind(utc + ApiOffset, DateTimeKind.Unspecified);
        }

        public static DateTime FromApi(DateTime api)
        {
            return DateTime.SpecifyKind(api - ApiOffset, DateTimeKind.Utc);
        }

        /// <summary>The text of a data value for the language: a plain string, or an object keyed by language.</summary>
        public static string Text(JsonNode n, string iso)
        {
            if (n is JsonObject o)
                return (string)(o[iso] ?? o["eng"]);
            return (string)n;
        }

        /// <summary>A copy of a data tree with every object keyed by languages replaced by its text.</summary>
        public static JsonNode Localize(JsonNode n, string iso)
        {
            if (n is JsonObject o)
            {
                if (o.Count > 0 && o.All(kv => Languages.Contains(kv.Key)))
                    return Localize(o[iso] ?? o["eng"], iso);
                var copy = new JsonObject();
                foreach (var kv in o)
                    copy[kv.Key] = Localize(kv.Value, iso);
                return copy;
            }
            if (n is JsonArray a)
                return new JsonArray(a.Select(x => Localize(x, iso)).ToArray());
            return n == null ? null : n.DeepClone();
        }

        /// <summary>Sets the status, period and minute of an event from its start and the sport's timing.</summary>
        static void Clock(Ev e, DateTime now)
        {
            var s = e.Sport;
            double t = (now - e.Start).TotalMinutes;
            if (e.Status == 3)
                return;
            if (e.Outright != null || t < 0)
            {
                e.Status = 0;
                return;
            }
            int slot = s.PeriodMinutes + s.BreakMinutes, p = (int)(t / slot);
            double inSlot = t - p * slot;
            if (p >= s.Periods || (p == s.Periods - 1 && inSlot >= s.PeriodMinutes))
            {
                e.Status = 3;
                e.Period = s.Periods - 1;
                e.Minute = s.TotalMinutes;
            }
            else
            {
                e.Period = p;
                e.Status = inSlot >= s.PeriodMinutes ? 2 : 1;
                e.Minute = p * s.PeriodMinutes + Math.Min(inSlot, s.PeriodMinutes);
            }
            while (e.Periods.Count <= e.Period)
                e.Periods.Add(new int[2]);
        }

        HashSet<string> Lists(Ev e, DateTime now)
        {
            var lists = new HashSet<string>();
            if (e.Status == 0)
                lists.Add(Line);
            if ((e.Status == 1 || e.Status == 2) && e.Live)
                lists.Add(Live);
            if (e.Status == 1 || e.Status == 2 || (e.Status == 3 && e.End > now.AddMinutes(-recentMinutes)))
                lists.Add(Scores);
            return lists;
        }

        /// <summary>
        /// One step of the world: clocks, scoring and statistics of the running events, the drift of
        /// their odds, their moves between the lists. Every change gets the new modifyDate and goes
        /// into the log, which keeps changeLogMinutes.
        /// </summary>
        public void Tick(DateTime now)
        {
            double dt = (now - lastTick).TotalMinutes;
            lastTick = now;
            long v = Version = Math.Max(Version + 1, Ms(now));
            foreach (var e in Events.Values)
            {
                int status = e.Status, h = e.H, a = e.A;
                Clock(e, now);
                if (e.Status == 1 && status == 1)
                    Play(e, dt);
                if (e.Status == 3 && status != 3)
                {
                    e.End = now;
                    if (!e.Sport.Draw && e.H == e.A)
                        e.Periods[e.Periods.Count - 1][rnd.Next(2)]++;
                }
                bool running = e.Status == 1 || e.Status == 2;
                if (running)
                    for (int t = 0; t < 2; t++)
                        e.Form[t] = Math.Clamp(e.Form[t] * Math.Exp(Gauss(rnd) * 0.03), 0.7, 1.4);
                if (running || e.Status != status || e.H != h || e.A != a)
                {
                    e.Prices = Price(e, false);
                    e.Version = v;
                    log.Add((now, v, e.Id, null));
                }
                var lists = Lists(e, now);
                foreach (var left in e.In.Where(l => !lists.Contains(l)))
                    log.Add((now, v, e.Id, left));
                e.In = lists;
            }
            int old = log.FindIndex(x => x.At >= now.AddMinutes(-keepMinutes));
            old = old < 0 ? log.Count : old;
            if (old > 0)
            {
                Floor = Math.Max(Floor, log[old - 1].V);
                log.RemoveRange(0, old);
            }
        }

        void Play(Ev e, double minutes)
        {
            var s = e.Sport;
            for (int t = 0; t < 2; t++)
            {
                int plays = Poisson(rnd, e.Rate[t] * e.Form[t] * minutes / s.TotalMinutes);
                for (int i = 0; i < plays; i++)
                    e.Periods[e.Period][t] += s.PlayValues[rnd.Next(s.PlayValues.Length)];
            }
            for (int i = 0; i < e.Stats.Length; i++)
                e.Stats[i] += Poisson(rnd, s.Stats[i / 2].Rate * minutes / s.TotalMinutes);
        }

        /// <summary>
        /// What changed in a list since md: the events of the list changed after md, and the ids that
        /// left it. An md older than the kept log, or newer than the counter, is API error 17.
        /// </summary>
        public List<Ev> Since(long md, string list, out List<long> deleted)
        {
            deleted = new List<long>();
            if (md == 0)
                return Events.Values.Where(e => e.In.Contains(list)).ToList();
            Check(md);
            deleted = Left(list, md).Where(id => !Events[id].In.Contains(list)).ToList();
            return Events.Values.Where(e => e.Version > md && e.In.Contains(list)).ToList();
        }

        /// <summary>The ids of the events that left a list after md, as far as the log goes.</summary>
        public IEnumerable<long> Left(string list, long md)
        {
            return log.Where(x => x.V > md && x.Left == list).Select(x => x.Id).Distinct();
        }

        /// <summary>Throws API error 17 for an md older than the kept log or newer than the counter.</summary>
        public void Check(long md)
        {
            if (md != 0 && (md < Floor || md > Version))
                throw new ApiError((long)Core.BL.APIErrorCodes.UpdateModifyDateExpired, "modifyDate " + md + " is outside the kept changes (" + Floor + ".." + Version + "): ask for a snapshot");
        }

        /// <summary>
        /// The probabilities of an event from the score and the expected scoring of the time left
        /// (Poisson per team, from the event's rates and form); prematch takes the whole match.
        /// </summary>
        public Prices Price(Ev e, bool prematch)
        {
            var s = e.Sport;
            var prices = new Prices();
            if (e.Outright != null)
                return prices;
            double left = prematch || e.Status == 0 ? 1 : e.Status == 3 ? 0 : Math.Max(0, 1 - e.Minute / s.TotalMinutes);
            double play = s.PlayValues.Average();
            double mh = e.Rate[0] * (prematch ? 1 : e.Form[0]) * left * play, ma = e.Rate[1] * (prematch ? 1 : e.Form[1]) * left * play;
            int h = prematch ? 0 : e.H, a = prematch ? 0 : e.A;
            double[] ph = Pmf(mh), pa = Pmf(ma);
            var diff = new Dictionary<int, double>();
            var total = new Dictionary<int, double>();
            for (int i = 0; i < ph.Length; i++)
                for (int j = 0; j < pa.Length; j++)
                {
                    double w = ph[i] * pa[j];
                    int d = h + i - a - j, t = h + a + i + j;
                    diff[d] = diff.GetValueOrDefault(d) + w;
                    total[t] = total.GetValueOrDefault(t) + w;
                }
            prices.P1 = diff.Where(x => x.Key > 0).Sum(x => x.Value);
            prices.PX = diff.GetValueOrDefault(0);
            prices.P2 = diff.Where(x => x.Key < 0).Sum(x => x.Value);
            double centre = Math.Floor(h + a + mh + ma) + 0.5;
            foreach (var off in s.TotalOffsets)
                if (centre + off > h + a)
                    prices.Totals.Add((centre + off, total.Where(x => x.Key > centre + off).Sum(x => x.Value)));
            double expected = h - a + mh - ma;
            foreach (var off in s.HandicapOffsets)
            {
                double line = (Math.Floor(Math.Abs(expected)) + 0.5 + off) * (expected >= 0 ? -1 : 1);
                prices.Handicaps.Add((line, diff.Where(x => x.Key + line > 0).Sum(x => x.Value)));
            }
            return prices;
        }

        static double[] Pmf(double mu)
        {
            var p = new double[(int)(mu + 8 * Math.Sqrt(mu) + 10)];
            p[0] = Math.Exp(-mu);
            for (int k = 1; k < p.Length; k++)
                p[k] = p[k - 1] * mu / k;
            return p;
        }

        static int Poisson(Random r, double mu)
        {
            if (mu > 30)
                return Math.Max(0, (int)Math.Round(mu + Math.Sqrt(mu) * Gauss(r)));
            double limit = Math.Exp(-mu), p = 1;
            int k = -1;
            do { k++; p *= r.NextDouble(); } while (p > limit);
            return k;
        }

        static double Gauss(Random r)
        {
            return Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());
        }

        /// <summary>
        /// The finished matches of a day (API time zone): the server's own events of that day, and for
        /// the past resultDays the matches of every championship, drawn from the teams and the sport's
        /// scoring with a seed made of the day and the championship, so a day always gives the same.
        /// </summary>
        public List<Ev> ResultsOn(DateTime day, DateTime now)
        {
            var list = Events.Values.Where(e => e.Status >= 1 && e.Outright == null && Api(e.Start).Date == day).ToList();
            var today = Api(now).Date;
            if (day >= today || day < today.AddDays(-ResultDays))
                return list;
            if (!pastResults.TryGetValue(day, out var past))
            {
                past = new List<Ev>();
                int dayNo = (int)(day - new DateTime(2000, 1, 1)).TotalDays;
                foreach (var c in Champs.Values.Where(c => !c.LongTerm && c.Teams.Count > 1))
                {
                    var r = new Random(seed ^ (int)(c.Id * 7919) ^ (dayNo * 104729));
                    var teams = c.Teams.OrderBy(_ => r.Next()).ToList();
                    for (int k = 0; k < Math.Min(c.PerDay, teams.Count / 2); k++)
                    {
                        var s = c.Sport;
                        var e = new Ev
                        {
                            Id = 10000000L + dayNo * 1000L + c.Index * 20 + k, Champ = c, Home = teams[2 * k], Away = teams[2 * k + 1],
                            Start = FromApi(day + TimeSpan.Parse(c.Kickoffs[k % c.Kickoffs.Count])), Rate = s.Rate, Status = 3,
                            Period = s.Periods - 1, Minute = s.TotalMinutes, HasStats = true, Version = Floor, Stats = new int[2 * s.Stats.Count]
                        };
                        e.End = e.Start.AddMinutes(s.Duration);
                        for (int p = 0; p < s.Periods; p++)
                        {
                            var score = new int[2];
                            for (int t = 0; t < 2; t++)
                                for (int n = Poisson(r, e.Rate[t] / s.Periods); n > 0; n--)
                                    score[t] += s.PlayValues[r.Next(s.PlayValues.Length)];
                            e.Periods.Add(score);
                        }
                        if (!s.Draw && e.H == e.A)
                            e.Periods[s.Periods - 1][r.Next(2)]++;
                        for (int i = 0; i < e.Stats.Length; i++)
                            e.Stats[i] = Poisson(r, s.Stats[i / 2].Rate);
                        e.Prices = Price(e, true);
                        past.Add(e);
                    }
                }
                pastResults[day] = past;
            }
            list.AddRange(past);
            return list;
        }
    }
}
