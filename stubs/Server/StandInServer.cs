// The stand-in for the service's API server: an ASP.NET Core app on the address given (HTTPS with
// cert/server.pfx made by make-cert.sh), answering every request the Core sends. It routes on the raw
// path and query, since the client glues parameters to the path with '&', by the names the Core itself
// builds (BaseSource.BASE_URL, API_METHOD_*, and the hidden-string stand-in e.a). Replies are the
// envelope {"success": bool, "body": {...}} computed by the Api handlers from the World.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StandIn
{
    public static class StandInServer
    {
        /// <summary>
        /// Starts the server on url (for example https://127.0.0.1:5443) with the data of dataFolder
        /// (default: data/ of the project, else beside the executable) and returns the running app;
        /// the caller stops it.
        /// </summary>
        public static WebApplication Start(string url, string dataFolder = null)
        {
            var world = new World(dataFolder ?? Find("data"));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            if (url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                var cert = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(Find("cert"), "server.pfx"), "");
                builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = cert));
            }
            var app = builder.Build();
            var api = new Api(world, app.Lifetime.ApplicationStopping);
            var timer = new Timer(_ => api.Tick(), null, TimeSpan.FromSeconds(world.TickSeconds), TimeSpan.FromSeconds(world.TickSeconds));
            app.Lifetime.ApplicationStopping.Register(() => timer.Dispose());
            app.UseWebSockets();
            app.Run(api.Handle);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>A folder of the project (recorded at build time), else the one beside the executable.</summary>
        static string Find(string name)
        {
            var project = typeof(StandInServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .FirstOrDefault(a => a.Key == "ProjectFolder")?.Value;
            if (project != null && Directory.Exists(Path.Combine(project, name)))
                return Path.Combine(project, name);
            return Path.Combine(AppContext.BaseDirectory, name);
        }
    }

    /// <summary>
    /// One request: its route (the path up to the first '?' or '&'), its parameters (the key=value
    /// pairs of the rest), its form, and the language asked.
    /// </summary>
    sealed class Req
    {
        public HttpContext Http;
        public string Route, Iso;
        public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public IFormCollection Form;

        public Req(HttpContext http, string raw)
        {
            Http = http;
            int cut = raw.IndexOfAny(new[] { '?', '&' });
            Route = (cut < 0 ? raw : raw.Substring(0, cut)).TrimEnd('/');
            if (cut >= 0)
                foreach (var pair in raw.Substring(cut).Split('?', '&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        Query[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            Iso = LangIso(Get("lang") ?? Get("LangId"));
        }

        /// <summary>The Core's ids of the languages (DL.LanguageMapper): none cro, 1 swe, 2 eng, 4 nor.</summary>
        public static string LangIso(string id)
        {
            return id == null || id == "0" ? "cro" : id == "2" ? "eng" : id == "4" ? "nor" : "swe";
        }

        public string Get(string key)
        {
            return Query.TryGetValue(key, out var v) ? v : null;
        }

        public long Long(string key, long otherwise = 0)
        {
            return long.TryParse(Get(key), out var v) ? v : otherwise;
        }

        /// <summary>An id list as the Core joins it ("3_7"), or with commas; null when absent.</summary>
        public long[] Ids(string key)
        {
            var v = Get(key);
            return v == null ? null : v.Split('_', ',').Where(x => x.Length > 0).Select(long.Parse).ToArray();
        }

        public string Field(string key)
        {
            return Form != null && Form.TryGetValue(key, out var v) ? v.ToString() : null;
        }

        public string Client
        {
            get { return Http.Request.Headers.UserAgent + "|" + Http.Connection.RemoteIpAddress; }
        }
    }

    sealed partial class Api
    {
        readonly World w;
        readonly CancellationToken stopping;
        readonly List<(string Route, Func<Req, JsonNode> Handler)> routes = new List<(string, Func<Req, JsonNode>)>();
        readonly string serverCheck, socketPath = "/sport/UWSH.aspx";

        public Api(World world, CancellationToken stopping)
        {
            w = world;
            this.stopping = stopping;
            string b = new Uri(Core.DL.BaseSource.BASE_URL.Replace(Core.DL.BaseSource.SERVER_IP_TAG, "host")).AbsolutePath;
            string a = "/" + H(38851), hd = "/" + H(41404);
            serverCheck = b + "/_server_check";
            Add("/api-check.cfm", r => new JsonObject());
            // The Core asks for the servers list here, but this stub never serves it: the request
            // always ends in ApiInternalError.
            Add(b + Core.DL.BaseSource.API_METHOD_GET_SOURCES, r => throw new ApiError((long)Core.BL.APIErrorCodes.ApiInternalError, "the servers list is not served: it is encrypted with a key this server does not have"));
            Add(b + Core.DL.BaseSource.API_METHOD_OFFLINE_SPORT_TYPES, LineSports);
            Add(b + Core.DL.BaseSource.API_METHOD_OFFLINE_CHAMPIONSHIPS, LineChampionships);
            Add(b + Core.DL.BaseSource.API_METHOD_OFFLINE_EVENTS_DETAILED, LineEvents);
            Add(b + Core.DL.BaseSource.API_METHOD_OFFLINE_EXTRAS, LineExtras);
            Add(b + Core.DL.BaseSource.API_METHOD_LIVE_SPORT_TYPES, LiveSports);
            Add(b + Core.DL.BaseSource.API_METHOD_LIVE_EVENTS, LiveEvents);
            Add(b + Core.DL.BaseSource.API_METHOD_LIVE_EVENTS_DETAILED, LiveDetailed);
            Add(b + Core.DL.BaseSource.API_METHOD_LIVE_EXTRAS, LiveExtras);
            Add(b + Core.DL.BaseSource.API_METHOD_LIVE_FUTURE_EVENTS_LIST, FutureLive);
            Add("/" + H(36096), Templates);
            Add(b + Core.DL.BaseSource.API_METHOD_GET_SCORES.TrimEnd('?'), ScoresByDate);
            Add(b + Core.DL.BaseSource.API_METHOD_GET_LIVESCORES + ".json", LiveScores);
            Add(a + Core.DL.BaseSource.API_METHOD_GET_EVENT_STATS + H(41093), StatsEvent);
            Add(a + Core.DL.BaseSource.API_METHOD_GET_TOURNAMENT_GRID + H(41332), StatsGrid);
            Add(a + Core.DL.BaseSource.API_METHOD_GET_EVENT_STATS_PAGE + H(34665), StatsPage);
            Add(a + Core.DL.BaseSource.API_METHOD_GET_SERVER_TIME, r => new JsonObject { ["Time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            Add(a + Core.DL.BaseSource.API_METHOD_GET_USER_SETTINGS + H(40435), SettingsGet);
            Add(a + Core.DL.BaseSource.API_METHOD_UPDATE_USER_SETTINGS + H(42850), SettingsUpdate);
            Add(a + Core.DL.BaseSource.API_METHOD_GET_SEGMENTS, Segments);
            Add(hd + H(41070), r => r.Http.Request.Method == "POST" ? HelpdeskAdd(r) : HelpdeskList(r));
            Add(hd + H(41028), HelpdeskAuthorize);
            Add(hd + H(41013), HelpdeskOperators);
            Add(hd + H(40991), HelpdeskMail);
            Add(hd + H(41205), HelpdeskHistory);
            Add(hd + H(41132), HelpdeskClose);
            Add(b + "/live/report", Report);
            Add(b + Core.DL.BaseSource.API_METHOD_TOTOS_CURRENT_LIST, r => TotoList(r, false));
            Add(b + Core.DL.BaseSource.API_METHOD_TOTOS_ARCHIVE_LIST, r => TotoList(r, true));
            Add(b + Core.DL.BaseSource.API_METHOD_TOTO_BETS_LIST, TotoCoupon);
            Add(b + Core.DL.BaseSource.API_METHOD_TOTO_CHECKOUT, TotoCheckout);
            Add(b + Core.DL.BaseSource.API_METHOD_TOTO_BETS, TotoBets);
            Add(b + Core.DL.BaseSource.API_METHOD_TOTO_WIN_BETS, TotoWinBets);
            routes.Sort((x, y) => y.Route.Length.CompareTo(x.Route.Length));
        }

        /// <summary>A name hidden in the client's string table: the same placeholder the Core uses.</summary>
        static string H(int id)
        {
            return global::e.a(id);
        }

        void Add(string route, Func<Req, JsonNode> handler)
        {
            routes.Add((route, handler));
        }

        public void Tick()
        {
            try
            {
                lock (w.Lock)
                {
                    w.Tick(DateTime.UtcNow);
                    DeliverOperatorReplies(DateTime.UtcNow);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("tick: " + ex);
            }
        }

        public async Task Handle(HttpContext http)
        {
            var req = new Req(http, http.Request.Path.Value + http.Request.QueryString.Value);
            if (req.Route == socketPath && http.WebSockets.IsWebSocketRequest)
            {
                await Socket(req);
                return;
            }
            if (req.Route == serverCheck)
            {
                await http.Response.WriteAsync("OK");
                return;
            }
            if (http.Request.HasFormContentType)
                req.Form = await ReadForm(http.Request);
            JsonObject reply;
            try
            {
                var route = routes.FirstOrDefault(x => req.Route.StartsWith(x.Route, StringComparison.Ordinal));
                if (route.Handler == null)
                    throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "no such method: " + req.Route);
                JsonNode body;
                lock (w.Lock)
                    body = route.Handler(req);
                reply = new JsonObject { ["success"] = true, ["body"] = body };
            }
            catch (Exception error) when (error is ApiError || error is FormatException)
            {
                long code = error is ApiError api ? api.Code : (long)Core.BL.APIErrorCodes.NotCorrectMessage;
                reply = new JsonObject { ["success"] = false, ["body"] = new JsonObject { ["code"] = code, ["message"] = error.Message } };
            }
            http.Response.ContentType = "application/json; charset=utf-8";
            await http.Response.WriteAsync(reply.ToJsonString());
        }

        /// <summary>
        /// The request's form. ASP.NET refuses a form value holding a NUL character, which the
        /// client's error reports can carry (placeholder keys), so such a form is decoded here.
        /// </summary>
        static async Task<IFormCollection> ReadForm(HttpRequest request)
        {
            request.EnableBuffering();
            try
            {
                return await request.ReadFormAsync();
            }
            catch (InvalidDataException)
            {
                request.Body.Position = 0;
                string body = await new StreamReader(request.Body).ReadToEndAsync();
                var fields = new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>();
                foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                    string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                    fields[key] = fields.TryGetValue(key, out var old) ? Microsoft.Extensions.Primitives.StringValues.Concat(old, value) : value;
                }
                return new FormCollection(fields);
            }
        }

        static JsonObject Obj(IEnumerable<KeyValuePair<string, JsonNode>> items)
        {
            return new JsonObject(items);
        }
    }
}
