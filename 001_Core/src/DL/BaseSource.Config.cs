using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Core.BL;
using System.Threading;
using System.Reflection;
using System.Linq;
using System.Globalization;

namespace Core.DL
{
    public partial class BaseSource
    {

        #region  Private Methods

        private static void InitializeConfig()
        {
            // Only public static fields whose names start with "c" (case-sensitive, invariant
            // culture) hold ciphered config values; any other public static field is left as it
            // is.
            FieldInfo[] fields = typeof(BaseSource).GetFields(BindingFlags.Public | BindingFlags.Static).
                Where(a => a.Name.StartsWith("c", false, CultureInfo.InvariantCulture)).ToArray();

            foreach (var field in fields)
            {
                // A null field value throws here, so every matched field must be given a ciphered
                // string before this runs.
                var cipheredValue = field.GetValue(null).ToString();
                var value = configCihper.Decrypt(cipheredValue);
                // Each matching field is overwritten with its plaintext, so running this twice
                // would decrypt an already decrypted value.
                field.SetValue(null, value);
            }

            #region CoreSources

            _possibleWebsites = new List<string>
            {
                configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMUyFdR4ULI1J0Of1yrNzVQd2jm9Bx7Vn3YShiH5/a6Q6h")
            };

            #endregion

            #region CoreIps

            _ips = new List<CoreServer>
            {
                new CoreServer(configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMU7OdxGfYZ6WhHlfkBub3tvA="), null, null, 1, 0),
                new CoreServer(configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMU5PesMmNU5LwGEQqttDKXKY="), null, null, 1, 0),
                new CoreServer(configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMU7dwc3NLwTOfqyRKoVIncdA="), null, null, 1, 0),
            };

            #endregion

            #region CoreWebsocketIps

            _webSocketIps = new List<CoreWebsocketServer>
             {
                new CoreWebsocketServer(configCihper.Decrypt("xx/t99wEAQUJy9hDwjQUsA=="), null, null, 1, 0),
                 new CoreWebsocketServer(configCihper.Decrypt("gblS2qZXAJcvg380GzOlzQ=="), null, null, 1, 0),
                new CoreWebsocketServer(configCihper.Decrypt("3O0zk3N6/dVEVO3Kj3SJ6A=="), null, null, 1, 0),
             };

            #endregion

        }

        public class CudEventArgs : EventArgs
        {
            private string cud;

            public CudEventArgs(string messageData)
            {
                cud = messageData;
            }

            /// <summary>
            /// Only the setter takes the lock on _stateLock; the constructor and getter read and
            /// write cud without it.
            /// </summary>
            public string CUD { get { return cud; } set { lock (_stateLock) cud = value; } }
        }

        public class GetSourcesCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private string encSources;
            private Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> sources;

            public string EncSources { get { return encSources; } protected set { encSources = value; } }
            public Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> Sources { get { return sources; } protected set { sources = value; } }

            public GetSourcesCompletedEventArgs(string EncSources, CallError Error)
                : base(Error)
            {
                this.EncSources = EncSources;
                // Sources is parsed from the decrypted string at construction, so a bad EncSources
                // fails when the event args are built, not when they are read.
                this.Sources = Load(configCihper.Decrypt(EncSources));
            }

        }

        private static async void LiveBetsWebSocket_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // WebSocketConnectionLostEvent is raised before the switch, while
            // LiveBetsWebSocketInstance still refers to the old connection.
            _webSocketClosed(LiveBetsWebSocketInstance, WebSocketType.LiveBets);

            (sender as System.Timers.Timer).Stop();

            // The server _websocketServer is shared by the live bets and live scores sockets, so
            // each timeout moves both sockets one step along the server list.
            _websocketServerStep++;

            // The next server is picked from the advanced index; _websocketServerIndex is passed by
            // ref and is moved by the pick.
            _websocketServer = (CoreWebsocketServer)GetNextValue(_websocketServerStep, CoreWebsocketIPs, ref _websocketServerIndex);

            InitializeWebSocket(WebSocketType.LiveBets, null, null);
        }

        private static async void LiveScoresWebSocket_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _webSocketClosed(LiveScoresWebSocketInstance, WebSocketType.LiveScores);

            (sender as System.Timers.Timer).Stop();

            _websocketServerStep++;

            _websocketServer = (CoreWebsocketServer)GetNextValue(_websocketServerStep, CoreWebsocketIPs, ref _websocketServerIndex);

            InitializeWebSocket(WebSocketType.LiveScores, null, null);
        }

        #endregion

        #region Source

        /// <summary>
        /// Cookies kept by hand between the sources checks, since the handlers are built with
        /// UseCookies off.
        /// </summary>
        private static System.Net.CookieContainer Cookies = new System.Net.CookieContainer();

        /// <summary>
        /// Sends the cookies kept for the request's address, and the key and token as one header
        /// when a key is given.
        /// </summary>
        private static void SetRequestHeaders(HttpRequestMessage request, System.Net.CookieContainer cookies, string authKey, string authToken)
        {
            string cookieHeader = cookies.GetCookieHeader(request.RequestUri);
            if (!string.IsNullOrEmpty(cookieHeader))
                request.Headers.Add("Cookie", cookieHeader);

            if (!string.IsNullOrEmpty(authKey))
                request.Headers.Add(authKey, authToken);
        }

        /// <summary>
        /// Keeps the cookies that a reply sets, for the address that was asked.
        /// </summary>
        private static void SetResponseCookies(HttpResponseMessage response)
        {
            IEnumerable<string> values;
            if (response.Headers.TryGetValues("Set-Cookie", out values))
            {
                foreach (string value in values)
                    Cookies.SetCookies(response.RequestMessage.RequestUri, value);
            }
        }

        internal async Task<bool?> GetSources(CoreServer server, string authKey, string authToken, CancellationToken cancellationToken)
        {
            var hreClient = ServerRequestsHttpClient;

            // ServerRequestsHttpClient is read again below, so this relies on ResetHttpClient
            // setting the client behind it.
            if (hreClient == null) ResetHttpClient();

            if (string.IsNullOrWhiteSpace(UserAgent))
                throw new InvalidOperationException("Check Core.dll.config and Add UserAgent Key");

            var url = "https://{ExtensionType}/SG/".Replace("{ExtensionType}", server.ToString());

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);

                SetRequestHeaders(request, Cookies, authKey, authToken);

                var response = await ServerRequestsHttpClient.SendAsync(request, cancellationToken);

                using (response)
                {
                    response.EnsureSuccessStatusCode();

                    SetResponseCookies(response);

                    string strData = await response.Content.ReadAsStringAsync();

                    // Only a body of exactly "f" counts as success; any other body, including an
                    // empty one, gives false.
                    if (strData != "f")
                        return false;

                    return true;
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation gives null, so callers can tell it apart from a failed or refused
                // check, which gives false.
                return null;
            }
            catch (Exception)
            {
                // Non-success status codes and network errors also end up here and give false.
                return false;
            }
        }

        #endregion


    }
}
