using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ModernHttpClient;

namespace Core.DL
{
    public partial class BaseSource
    {
        #region Singleton Members

        private static readonly object _rotationLock = new object();

        /// <summary>
        /// Advances the shared rotation index and returns the server at the new position, or the
        /// first server when value is zero or less. Locks the list and then _rotationLock, so every
        /// caller must take them in that order. An empty source makes the modulo divide by zero and
        /// throws.
        /// </summary>
        private static CommonCoreServer GetNextValue(int value, IEnumerable<CommonCoreServer> source, ref int mySavedIndex) {
            lock (source)
            {
                lock (_rotationLock)
                {
                    // Wraps around the list. With three servers the index moves 0, 1, 2, 0, and
                    // the index still advances when value is zero or less.
                    mySavedIndex = (mySavedIndex + 1) % Enumerable.Count(source);
                    var nextSafeIndex = value > 0 ? mySavedIndex : 0;
                    // Guards against the list shrinking between the modulo above and this read.
                    // When it fails, the rotation restarts from zero and the caller gets null.
                    if (nextSafeIndex < Enumerable.Count(source))
                    {
                        return Enumerable.ElementAt(source, nextSafeIndex);
                    }
                    else
                    {
                        mySavedIndex = 0;
                        return null;
                    }
                }
            }
        }

        #endregion

        #region Members

        public GetSourcesCompletedEventArgs ParseGetSourcesCompleted(ApiCallCompletedEventArgs args)
        {
            if (args == null)
                return null;

            String source = null;
            // When the call already failed, its error is passed on unchanged and the source stays
            // null.
            if (args.Error == null)
            {
                const String myMandatoryRootNode = "results";
                try
                {
                    const String attributeSource = "Source";
                    // Checks that Source exists as a string before reading it. A failure is logged
                    // and turned into a parse error with code 2, and the returned args then carry
                    // a null source.
                    BaseParser.CheckAttribute(args.Reply, attributeSource, typeof(string), myMandatoryRootNode);
                    source = Convert.ToString(args.Reply[attributeSource]);
                }
                catch (Exception e)
                {
                    Logging.Error(e.Message);

                    args.Error = new CallError(CallError.ErrorTypes.Parse,
                                               2L, args.Url, e.Message, null, null);
                    source = null;
                }
            }
            return new GetSourcesCompletedEventArgs(source, args.Error);
        }

        /// <summary>
        /// Updates the sources using the specified sources.
        /// </summary>
        /// <param name="Sources">The sources.</param>
        public Boolean UpdateSources(Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<String>> Sources)
        {
            Boolean hasChanges = false, hasChanges2 = false, hasChanges3 = false;
            if (Sources == null) return false;

            // An empty incoming list leaves the current servers in place, so one reply can never
            // clear a list.
            if (Sources.Item1.Count > 0)
            {
                // A change is counted when any URL is missing from either side or the lengths
                // differ. The length check catches duplicate URLs, such as [a, a] against [a].
                // Order alone never counts as a change.
                hasChanges = Enumerable.Count(CoreIPs, p => ! Sources.Item1.Any(c => c.Url == p.Url)) +
                             Sources.Item1.Count(c => ! CoreIPs.Any(p => p.Url == c.Url)) > 0
                    || Sources.Item1.Count != Enumerable.Count(CoreIPs);
                // The stored list is replaced with a copy of the new one, only when a change was
                // found.
                if (hasChanges) CoreIPs = Sources.Item1.ToArray();
            }

            if (Sources.Item2.Count > 0)
            {
                hasChanges2 = Enumerable.Count(CoreWebsocketIPs, p => ! Sources.Item2.Any(c => c.Url == p.Url)) +
                              Sources.Item2.Count(c => ! CoreWebsocketIPs.Any(p => p.Url == c.Url)) > 0
                    || Sources.Item2.Count != Enumerable.Count(CoreWebsocketIPs);
                if (hasChanges2) CoreWebsocketIPs = Sources.Item2.ToArray();
            }

            if (Sources.Item3.Count > 0)
            {
                // Repositories are compared as plain strings, so a difference in case or a
                // trailing slash counts as a change.
                hasChanges3 = Enumerable.Count(CoreSources, p => ! Sources.Item3.Any(c => c == p)) +
                              Sources.Item3.Count(c => ! CoreSources.Any(p => p == c)) > 0
                    || Sources.Item3.Count != Enumerable.Count(CoreSources);
                if (hasChanges3) CoreSources = Sources.Item3.ToArray();
            }

            // True when any of the three lists was replaced. A null Sources returns false before
            // any list is read.
            return hasChanges || hasChanges2 || hasChanges3;
        }

        /// <summary>
        /// Gets the sources asynchronous.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>
        /// Task.
        /// </returns>
        public async Task GetSources(CancellationToken token)
        {
            await RefreshSources(token);
        }

        /// <summary>
        /// Loads the specified sources async.
        /// </summary>
        /// <param name="json">The sources reply, as JSON.</param>
        /// <param name="client">The client.</param>
        /// <param name="token">The token.</param>
        /// <returns>Task&lt;Tuple&lt;List&lt;CoreServer&gt;, List&lt;CoreWebsocketServer&gt;, List&lt;String&gt;&gt;&gt;.</returns>
        private static async Task<Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>>> LoadAsync(String json, HttpClient client, CancellationToken token)
        {
            return await Task.Run(() => Load(json));
        }
        /// <summary>
        /// Loads the specified sources.
        /// </summary>
        /// <param name="json">The sources reply, as JSON.</param>
        /// <returns>Tuple&lt;List&lt;CoreServer&gt;, List&lt;CoreWebsocketServer&gt;, List&lt;String&gt;&gt;.</returns>
        private static Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> Load(String json)
        {
            var sourcesServers = new List<CoreServer>();
            var sourcesWSServers = new List<CoreWebsocketServer>();
            var repositories = new List<String>();

            try
            {
                const String myMandatoryRootNode = "root", attributeWebsocketServers = "WebsocketServers", attributeRepositories = "Repositories";
                const String myParentNode = "results";

                // The root, WebsocketServers and Repositories arrays are all read from the top
                // level of the parsed reply. The last argument passed to the check is results.
                Dictionary<string, object> dictionary = (fastJSON.JSON.Parse(json) as Dictionary<string, object>);
                // root and Repositories are mandatory. A missing or mistyped one, or any other
                // exception outside the per-item catch, makes the whole load return null instead
                // of partial lists.
                BaseParser.CheckAttribute(dictionary, myMandatoryRootNode, typeof(List<object>), myParentNode);

                foreach (var o in (dictionary[myMandatoryRootNode] as List<object>))
                {
                    // Entries that FromJSON turns into null are skipped.
                    CoreServer coreServer = CoreServer.FromJSON(o);
                    if (coreServer != null) sourcesServers.Add(coreServer);
                }

                if (BaseParser.HasOptionalAttribute (dictionary, attributeWebsocketServers, typeof (List<object>),
                                                     myParentNode)) {

                    // Each websocket entry has its own catch, so one bad entry is logged and
                    // skipped without failing the load.
                    foreach (var o in (dictionary[attributeWebsocketServers] as List<object>))
                    {
                        try
                        {
                            CoreWebsocketServer coreWebsocketServer = CoreWebsocketServer.FromJSON(o);
                            if (coreWebsocketServer != null) sourcesWSServers.Add(coreWebsocketServer);
                        }
                        catch (Exception ness)
                        {
                            Console.WriteLine(ness.Message);
                        }
                    }

                }

                BaseParser.CheckAttribute(dictionary, attributeRepositories, typeof(List<object>), myParentNode);
                foreach (var o in (dictionary[attributeRepositories] as List<object>))
                {
                    // A repository entry without a string Url throws and discards the whole reply.
                    BaseParser.CheckAttribute(o, "Url", typeof(string), "Url");
                    var value = Convert.ToString((o as Dictionary<string, object>)["Url"]);
                    Uri uriResult;

                    // Only absolute http or https URLs are kept. Any other value is dropped
                    // without an error.
                    if (Uri.TryCreate(value, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp ||
                                                                                  uriResult.Scheme == Uri.UriSchemeHttps))
                    {
                        repositories.Add(value);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return new Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<String>>(sourcesServers, sourcesWSServers, repositories);
        }

        #endregion

        /// <summary>
        /// Resets the HTTP client.
        /// </summary>
        private static void ResetHttpClient()
        {
            // Handler and client are rebuilt under one lock, so no caller sees a new handler
            // paired with an old client.
            lock (_stateLock)
            {
                // UseNativeHttpHandler selects the native handler over the managed
                // HttpClientHandler. Both get the same proxy and cookie settings.
                if (UseNativeHttpHandler)
                    _httpClientHandler = new NativeMessageHandler(false, true, null) {
                            Proxy          = WebProxy,
                            UseProxy       = WebProxy != null,
                            UseCookies     = false
                    };
                else
                    _httpClientHandler = new HttpClientHandler {
                            Proxy          = WebProxy,
                            UseProxy       = WebProxy != null,
                            UseCookies     = false
                    };

                // Compression is set only when the handler reports support for it.
                if (_httpClientHandler.SupportsAutomaticDecompression)
                    _httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                _httpClient = new HttpClient(_httpClientHandler);

                // The headers are set on the new client inside the lock, before any other caller
                // can get the lock.
                AddCommonHttpHeaders(_httpClient);
                AddBearTokenToHttpClient(_httpClient);
            }
        }

        /// <summary>
        /// The shared client of the API calls, built on first use.
        /// </summary>
        private static HttpClient ServerRequestsHttpClient
        {
            get
            {
                lock (_stateLock)
                {
                    if (_httpClient == null)
                        ResetHttpClient();
                    return _httpClient;
                }
            }
        }

        /// <summary>
        /// Sends the post asynchronous.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="jsonContentRequest">The json content request.</param>
        /// <param name="mediaType">The media type.</param>
        /// <param name="token">The token.</param>
        /// <returns>Task&lt;ApiCallCompletedEventArgs&gt;.</returns>
        private async Task<ApiCallCompletedEventArgs> SendPostAsync(string url, string jsonContentRequest,
                                                                    string mediaType = null, string token = null)
        {
            // Runs the send on a thread-pool thread, so the caller's context never runs the
            // request.
            return await Task.Run(async () => await SendPostWithinTask(url, jsonContentRequest, mediaType, token));
        }

        /// <summary>
        /// Posts the JSON text, as JSON when no media type is given, to the current core server and
        /// parses the reply envelope. A given token is sent as a Bearer authorization.
        /// </summary>
        private async Task<ApiCallCompletedEventArgs> SendPostWithinTask(string url, string jsonContentRequest, string mediaType, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url.Replace(SERVER_IP_TAG, GetNextValidCoreIp(0, CoreIPs, ref NextValidCoreIpIndex).ToString()));
            request.Content = new StringContent(jsonContentRequest, System.Text.Encoding.UTF8, mediaType ?? "application/json");
            if (token != null)
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

            using (HttpResponseMessage response = await ServerRequestsHttpClient.SendAsync(request))
            {
                return await ParseApiResponse(await response.Content.ReadAsStringAsync(), jsonContentRequest, url, null);
            }
        }

        /// <summary>
        ///     Starts the API check.
        /// </summary>
        /// <returns>The async.</returns>
        public async Task StartApiCheck()
        {
            await Task.Run(async ()  => await RunApiCheckTask());
        }

        private static async Task<WebSocketMessageRawDataReceivedEventArgs> SendWebSocketWithinTask(String jsonContentRequest, WebSocketType type)
        {
            return null;
        }
    }
}
