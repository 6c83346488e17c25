using System;
using System.Collections.Generic;
using System.Linq;

using Core.BL;
using Core.BL.Managers;

using System.Net.Http;


namespace Core.DL
{
	public partial class BaseSource
	{
		private const string ApiUser = null;
		private const string ApiToken = null;

		private static string _isTerm;

		/// <summary>
		/// The websocket server in use. It is picked under the lock _websocketServerLock from
		/// CoreWebsocketIPs by GetNextValue, with _websocketServerStep the step asked for and
		/// _websocketServerIndex the saved rotation position.
		/// </summary>
		private static CoreWebsocketServer _websocketServer;
		private static readonly object _websocketServerLock = new object();
		private static int _websocketServerStep;
		private static int _websocketServerIndex;

		/// <summary>
		/// Watchdogs of the live bets (_liveBetsWatchdog) and live scores (_liveScoresWatchdog)
		/// sockets, restarted when the socket opens and on every message. One elapses after a
		/// minute without messages and moves its socket to the next server.
		/// </summary>
		private static System.Timers.Timer _liveBetsWatchdog = new System.Timers.Timer(60000);
		private static System.Timers.Timer _liveScoresWatchdog = new System.Timers.Timer(60000);

		/// <summary>
		/// Seconds to wait before reconnecting a socket after an error, per socket type. The wait
		/// doubles after each retry up to maxCoreWebsocketRetryInterval and is set back to 5 when
		/// the socket opens.
		/// </summary>
		private static Dictionary<WebSocketType, long> _websocketRetryIntervals = new Dictionary<WebSocketType, long>() { { WebSocketType.LiveBets, 5 }, { WebSocketType.LiveScores, 5 } };

		/// <summary>
		/// The MessageType each socket type asks for in its URL.
		/// </summary>
		private static readonly Dictionary<WebSocketType, string> _websocketMessageTypes = new Dictionary<WebSocketType, string>() { { WebSocketType.LiveBets, "LiveBets" }, { WebSocketType.LineBets, "LineBets" }, { WebSocketType.LiveScores, "LiveScores" } };

		/// <summary>
		/// Both constants are null, so the condition below is false and no Authorization header is
		/// ever set by this method.
		/// </summary>
		private static void AddBearTokenToHttpClient(HttpClient httpClient)
		{
			lock (_stateLock)
			{
				if (!string.IsNullOrEmpty(ApiUser) && !string.IsNullOrEmpty(ApiToken))
				{
					string credentials = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("API_CREDENTIALS_PLACEHOLDER"));
					httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", credentials);
				}
			}
		}
		public static string IsTerm 
		{ 
			get{return _isTerm;}
			set{ _isTerm = value;}
		}
		/// <summary>
		/// Headers are removed before being added because DefaultRequestHeaders.Add appends, and
		/// calling this twice on one client would otherwise send duplicate values.
		/// </summary>
		private static void AddCommonHttpHeaders(HttpClient httpClient)
		{
			lock (_stateLock)
			{
				httpClient.Timeout = TimeSpan.FromSeconds(25);
				httpClient.DefaultRequestHeaders.UserAgent.Clear();
				// Added without validation: SetUserAgent accepts any family and version, which need
				// not form a single product token.
				httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", UserAgent);
				httpClient.DefaultRequestHeaders.Remove("tu-ew");
				httpClient.DefaultRequestHeaders.Add("tu-ew", ClientFamily);
				httpClient.DefaultRequestHeaders.Remove("tu-at");
				httpClient.DefaultRequestHeaders.Add("tu-at", ClientVersion);
				// This sets the user header on the shared client _httpClient, not on the
				// httpClient argument.
				AddUserTokenToHttpHeaders(_httpClient);
			}
		}
		private static void AddUserTokenToHttpHeaders(HttpClient httpClient)
		{
			lock (_stateLock)
			{
				httpClient.DefaultRequestHeaders.Remove("tu-uid");

				// SegmentsManager.ActiveSegment must be non-null when this runs, or the header
				// step throws.
				httpClient.DefaultRequestHeaders.Add("tu-uid", SegmentsManager.ActiveSegment.Id.ToString());
			}
		}
		/// <summary>
		/// The active segment's id travels in the tu-uid header of the shared client, so a change
		/// rebuilds that client.
		/// </summary>
		private void ActiveSegmentChanged(Segment activeSegment)
		{
			ResetHttpClient();
		}
		private static void AddCommonHttpRequestMessageHeaders(HttpRequestMessage httpRequestMessage, string version, string lang = null, string userid = null)
		{
			httpRequestMessage.Headers.Add("tu-ew", version);
			if (lang != null)
				httpRequestMessage.Headers.Add("X-Core-Lang", lang);
			if (userid != null)
				httpRequestMessage.Headers.Add("X-Core-User", userid);
		}
		/// <summary>
		/// Once _cud holds a value the header is ignored, so the change notice is taken from the
		/// first response that carries it. CudValueReceived is raised only when something has
		/// subscribed to it.
		/// </summary>
		private void UpdateCudValue(HttpResponseMessage response)
		{
			if (!string.IsNullOrWhiteSpace(_cud))
			{
				return;
			}
			IEnumerable<string> vals;
			if (!response.Headers.TryGetValues("X-Core-Cud", out vals))
			{
				return;
			}
            using (var ie = vals.GetEnumerator())
            {
				while (ie.MoveNext())
				{
					var current = ie.Current;

					// Only values starting with "CHANGES" count; for "CHANGES;x" the stored value
					// is "CHANGES".
					if (!current.StartsWith("CHANGES"))
						continue;

					_cud = current.Split(';').First();
					// Every matching value raises CudValueReceived, so two matching values in one
					// header raise it twice.
					_cudRequest?.Invoke(this, new CudEventArgs(_cud));
				}
			}
		}

		public string GetLangUrlParam(string sLangIso3, bool IsFirst = false)
        {
            var id = LanguageMapper.GetLanguageId(sLangIso3);

            // Unknown languages map to a non-positive id and add no parameter; IsFirst picks "?"
            // for the first query parameter and "&" otherwise.
            if (id <= 0)
                return "";

            return string.Format(IsFirst ? "?lang={0}" : "&lang={0}", id);
        }

        public string GetModifyDateParam(long ModifyDate, bool IsFirst = false)
        {
            // Zero means no date, so no parameter is added.
            if (ModifyDate == 0)
                return "";

            return string.Format(IsFirst ? "?modifyDate={0}" : "&modifyDate={0}", ModifyDate);
        }

		public static WebSocketType GetSocketType(object sender)
		{
			var type = WebSocketType.Unknown;
			if (sender == LiveBetsWebSocketInstance)
				type = WebSocketType.LiveBets;
			else if (sender == LineBetsWebSocketInstance)
				type = WebSocketType.LineBets;
            else if (sender == LiveScoresWebSocketInstance)
                type = WebSocketType.LiveScores;

			return type;
		}

		private static void websocket_Opened(object sender, EventArgs e)
		{
			WebSocketType socketType = WebSocketType.Unknown;

			// Resets the server index so the next address lookup starts from the first element
			// again.
			_websocketServerStep = 0;

			if (sender == LiveBetsWebSocketInstance)
			{
				socketType = WebSocketType.LiveBets;
				// Stop then Start restarts the watch timer interval from zero once the socket is
				// open.
				_liveBetsWatchdog.Stop();
				_liveBetsWatchdog.Start();
			}
			else if (sender == LiveScoresWebSocketInstance)
            {
                socketType = WebSocketType.LiveScores;
                _liveScoresWatchdog.Stop();
                _liveScoresWatchdog.Start();
            }
            else if (sender == LineBetsWebSocketInstance)
				socketType = WebSocketType.LineBets;

			if (socketType != WebSocketType.Unknown && _websocketRetryIntervals.ContainsKey(socketType))
			{
				// Sets the retry interval of this feed back to 5, and only for feeds already
				// present in _websocketRetryIntervals.
				_websocketRetryIntervals[socketType] = 5;
            }
            // WebSocketConnectionSetEvent is raised for every opened socket, including senders of
            // unknown type.
            _webSocketOpened(sender, socketType);
		}
		public static bool IsLineBetsWsActive
		{
			get
			{
				// The line feed is reported by the _liveBetsWatchdog timer, which the open handler
				// restarts only for live bets.
				if (BaseSource.LineBetsWebSocketInstance != null &&
					BaseSource.LineBetsWebSocketInstance.State == WebSocket4Net.WebSocketState.Open &&
					_liveBetsWatchdog.Enabled)
					return true;
				return false;
			}
		}
		public static bool IsLiveBetsWsActive
		{
			get
			{
				if (BaseSource.LiveBetsWebSocketInstance != null &&
					BaseSource.LiveBetsWebSocketInstance.State == WebSocket4Net.WebSocketState.Open &&
					_liveBetsWatchdog.Enabled)
					return true;
				return false;
			}
		}
		public static bool IsLiveScoresWsActive
        {
            get
            {
                if (BaseSource.LiveScoresWebSocketInstance != null &&
                    BaseSource.LiveScoresWebSocketInstance.State == WebSocket4Net.WebSocketState.Open &&
                    _liveScoresWatchdog.Enabled)
                    return true;
                return false;
            }
        }
		public static WebSocket4Net.WebSocket GetWebSocketByType(WebSocketType SocketType)
		{
            if (!CanUseWebSocket)
                return null;

            switch (SocketType)
            {
                case WebSocketType.Unknown:
                default:
                    return null;
                case WebSocketType.LiveBets:
                    return LiveBetsWebSocketInstance;
                case WebSocketType.LineBets:
                    return LineBetsWebSocketInstance;
                case WebSocketType.LiveScores:
                    return LiveScoresWebSocketInstance;
            }
        }
        
		private static string GetWebSocketUrl(WebSocketType socketType, long[] ids1, long[] ids2)
		{
			// Types missing from _websocketMessageTypes give an empty MessageType.
			string messageType = _websocketMessageTypes.ContainsKey(socketType) ? _websocketMessageTypes[socketType] : "";

			lock (_websocketServerLock)
			{
				// The server is picked once under _websocketServerLock and reused until
				// _websocketServer is cleared.
				if (_websocketServer == null)
				{
					_websocketServerStep = 0;
					_websocketServer = (CoreWebsocketServer)GetNextValue(_websocketServerStep, CoreWebsocketIPs, ref _websocketServerIndex);
				}
			}
			// Falls back to the server's default scheme when none is set.
			string url = string.Format("{0}://{1}/sport/UWSH.aspx?RequestType=BulletinStarted&MessageType={2}&Version=6", string.IsNullOrEmpty(_websocketServer.Scheme) ? _websocketServer.DefaultScheme : _websocketServer.Scheme, _websocketServer.ToString(), messageType);

			int LanguageID = LanguageMapper.GetLanguageId(LanguageMapper.CurrentLanguage);
			if (LanguageID != 0)
				url = url + "&LangId=" + LanguageID.ToString();
			// Event ids win over sport ids; when both are given only gid is sent.
			if (ids1 != null)
			{
				url = url + "&gid=" + string.Join(",", ids1);
			}
			else if (ids2 != null)
			{
				url = url + "&sid=" + string.Join(",", ids2);
            }

			return url;
		}


		public static bool InitializeWebSocket(WebSocketType SocketType, long[] EventIds = null, long[] SportIds = null) 
		{
			if (!CanUseWebSocket) 
			{
                return false;
			}

            return _initializeWebSocket(SocketType, EventIds, SportIds);
		}
	}
}
