using System;
using System.Net.Http;
using WebSocket4Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using Core.BL;
using Core.CoreUtils;
using Core.DAL;
using System.Threading;
using ModernHttpClient;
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

            aw = new List<string>
            {
                configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMUyFdR4ULI1J0Of1yrNzVQd2jm9Bx7Vn3YShiH5/a6Q6h")
            };

            #endregion

            #region CoreIps

            ax = new List<CoreServer>
            {
                new CoreServer(configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMU7OdxGfYZ6WhHlfkBub3tvA="), null, null, 1, 0),
                new CoreServer(configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMU5PesMmNU5LwGEQqttDKXKY="), null, null, 1, 0),
                new CoreServer(configCihper.Decrypt("d7/kAIvQjpE82bA+YAwMU7dwc3NLwTOfqyRKoVIncdA="), null, null, 1, 0),
            };

            #endregion

            #region CoreWebsocketIps

            ay = new List<CoreWebsocketServer>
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
            /// Only the setter takes the lock on pregmatch; the constructor and getter read and
            /// write cud without it.
            /// </summary>
            public string CUD { get { return cud; } set { lock (pregmatch) cud = value; } }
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
                this.Sources = ParseSources(configCihper.Decrypt(EncSources));
            }

        }

        private static async void LiveBetsWebSocket_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The current socket's callback runs before the switch, while
            // LiveBetsWebSocketInstance still refers to the old connection.
            BaseWebsocketCallCallback(LiveBetsWebSocketInstance, WebSocketType.LiveBets);

            (sender as System.Timers.Timer).Stop();

            // webSocketIndex is shared by the live bets and live scores timers, so each timeout
            // moves both sockets one step along the server list.
            webSocketIndex++;

            // The next server is picked by priority starting from the advanced index;
            // indexAsPriority is passed by ref and may be changed by the pick.
            WebSocketCurrentIp = (CoreWebsocketServer)GetHasMaxPriority(webSocketIndex, CoreWebsocketIPs, ref indexAsPriority);

            InitializeWebSocket(WebSocketType.LiveBets, null, null);
        }

        private static async void LiveScoresWebSocket_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            BaseWebsocketCallCallback(LiveScoresWebSocketInstance, WebSocketType.LiveScores);

            (sender as System.Timers.Timer).Stop();

            webSocketIndex++;

            WebSocketCurrentIp = (CoreWebsocketServer)GetHasMaxPriority(webSocketIndex, CoreWebsocketIPs, ref indexAsPriority);

            InitializeWebSocket(WebSocketType.LiveScores, null, null);
        }

        #endregion

        #region Source

        internal async Task<bool?> GetSources(CoreServer server, string authKey, string authToken, CancellationToken cancellationToken)
        {
            var hreClient = HttpClient;

            // HttpClient is read again below, so this relies on CheckHttpClient setting that
            // property.
            if (hreClient == null) CheckHttpClient();

            if (string.IsNullOrWhiteSpace(UserAgent))
                throw new InvalidOperationException("Check Core.dll.config and Add UserAgent Key");

            var url = "SG/".Replace("{ExtensionType}", server.ToString());

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);

                SetRequestHeaders(request, Cookies, authKey, authToken);

                var response = await HttpClient.SendAsync(request, cancellationToken);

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
