/*
 * Opens, tracks and closes three static WebSocket connections (live bets, line bets and live
 * scores), and sends GET and POST API requests through one shared path. _initializeWebSocket asks
 * CloseWebSocket to drop any socket of the requested type, picks a core server once under a lock,
 * and builds the new socket. It stores the socket in that type's static instance, wires the open,
 * close, message and error handlers, opens it and restarts the type's watchdog. closeWebSocket
 * reverses this: it stops the watchdog, detaches the same handlers, then closes and disposes the
 * socket. Both request helpers pass through _MakeAPIRequestCall to ExecuteApiCallAsync.
 */
using System.Net.Http;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using WebSocket4Net;

namespace Core.DL
{
	public partial class BaseSource
	{
		/// <summary>
		/// Backing delegate for ProcessLogEvent; it is null while nobody is subscribed.
		/// </summary>
		private static EventHandler _processLog;

		public static event EventHandler ProcessLogEvent
		{
			// Lock-free add: build a new combined delegate and swap it in only if the field still
			// holds the value that was read. If another thread changed it first, CompareExchange
			// returns that newer value and the loop retries from it.
			add
			{
				EventHandler current = _processLog;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref _processLog, combined, previous);
				}
				while (current != previous);
			}
			// Mirrors add. Removing a handler that was never added yields the same delegate, so
			// the swap succeeds and the loop ends.
			remove
			{
				EventHandler current = _processLog;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref _processLog, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Returns false only when an exception is caught and logged. It returns true otherwise,
		/// including for types that create no socket.
		/// </summary>
		public static bool _initializeWebSocket(WebSocketType SocketType, long[] EventIds = null, long[] SportIds = null)
		{
			try
			{
				// Does nothing when CanUseWebSocket is false, so the previous socket of this type
				// is then neither closed nor unhooked.
				CloseWebSocket(SocketType);

				// A server is picked only while _websocketServer is null, and at most one thread
				// picks it. Later calls reuse the same server.
				lock (_websocketServerLock)
				{
					if (_websocketServer == null)
					{
						_websocketServerStep = 0;
						_websocketServer = (CoreWebsocketServer)GetNextValue(_websocketServerStep, CoreWebsocketIPs, ref _websocketServerIndex);
					}
				}

				WebSocket ws;
				// Each socket is stored in its static instance before any handler is attached or
				// Open is called, so getWebSocketTypeByInstance can identify the sender as soon as
				// events fire.
				switch (SocketType)
				{
					case WebSocketType.LiveBets:
						ws = new WebSocket(GetWebSocketUrl(SocketType, EventIds, SportIds), "", null, null, UserAgent, "", WebSocketVersion.None);
						LiveBetsWebSocketInstance = ws;
						break;
					case WebSocketType.LineBets:
						ws = new WebSocket(GetWebSocketUrl(SocketType, EventIds, SportIds), "", null, null, UserAgent, "", WebSocketVersion.None);
						LineBetsWebSocketInstance = ws;
						break;
					case WebSocketType.LiveScores:
						ws = new WebSocket(GetWebSocketUrl(SocketType, EventIds, SportIds), "", null, null, UserAgent, "", WebSocketVersion.None);
						LiveScoresWebSocketInstance = ws;
						break;
					default:
						ws = null;
						break;
				}
				// Types such as Unknown get no socket, and the call still counts as success.
				if (ws == null)
					return true;

				ws.Opened += new EventHandler(websocket_Opened);

				ws.EnableAutoSendPing = true;
				ws.AutoSendPingInterval = 10;

				ws.Closed += new EventHandler(CoreWebSocketClosed);

				// If your server only sends text messages, we recommend to use this event.
				ws.MessageReceived += new EventHandler<MessageReceivedEventArgs>(BaseSource_WebSocketRawDataReceived);

				ws.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(websocket_OnError);

				ws.Open();
				// Stop then Start restarts the watchdog timing. Line bets have no watchdog.
				if (SocketType == WebSocketType.LiveBets)
				{
					_liveBetsWatchdog.Stop();
					_liveBetsWatchdog.Start();
				}
				else if (SocketType == WebSocketType.LiveScores)
				{
					_liveScoresWatchdog.Stop();
					_liveScoresWatchdog.Start();
				}
			}
			catch (Exception exc)
			{
				Logging.Error(exc.Message);
				return false;
			}
			return true;
		}

		public static void CloseWebSocket(WebSocketType SocketType)
		{
			if (!CanUseWebSocket)
				return;

			closeWebSocket(SocketType);
		}

		private static void closeWebSocket(WebSocketType stype)
		{
			try
			{
				var sck = GetWebSocketByType(stype);

				// Other types, such as LineBets, have no watchdog to stop.
				switch (stype)
				{
					case WebSocketType.LiveBets:
						_liveBetsWatchdog.Stop();
						break;
					case WebSocketType.LiveScores:
						_liveScoresWatchdog.Stop();
						break;
				}

				if (sck != null)
				{
					// Unsubscribing with fresh delegate objects works because delegates to the
					// same static method compare equal.
					sck.Opened -= new EventHandler(websocket_Opened);

					sck.Closed -= new EventHandler(CoreWebSocketClosed);

					sck.Error -= new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(websocket_OnError);

					sck.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(BaseSource_WebSocketRawDataReceived);

					// The socket is closed before it is disposed. Any exception is logged and
					// swallowed, so _initializeWebSocket still goes on to build the new socket.
					sck.Close();

					sck.Dispose();
				}
			}
			catch (Exception exc)
			{
				Logging.Error(exc.Message);
			}
		}

		/// <summary>
		/// A socket error stops the socket's watchdog and reconnects the socket after its retry
		/// interval (MonitorWebsocket).
		/// </summary>
		private static async void websocket_OnError(object websocket, SuperSocket.ClientEngine.ErrorEventArgs e)
		{
			// A sender that is not a WebSocket arrives here as null.
			await MonitorWebsocket(websocket as WebSocket);
		}

		private static WebSocketType getWebSocketTypeByInstance(object websocket)
		{
			if (!CanUseWebSocket)
				return WebSocketType.Unknown;

			WebSocketType wsType = WebSocketType.Unknown;

			// Comparison is by reference, so a socket that has already been replaced by a newer
			// one maps to Unknown.
			if (websocket == LiveBetsWebSocketInstance)
			{
				wsType = WebSocketType.LiveBets;
			}
			else if (websocket == LineBetsWebSocketInstance)
			{
				wsType = WebSocketType.LineBets;
			}
			else if (websocket == LiveScoresWebSocketInstance)
			{
				wsType = WebSocketType.LiveScores;
			}

			return wsType;
		}

		private static async void websocket_MessageReceived(object websocket, EventArgs e)
		{
			return;
		}

		public Task<ApiCallCompletedEventArgs> ApiCheckTask(CancellationToken token)
		{
			string url = "/api-check.cfm/?a=1&t=";
			// Sent as a GET through the same relative-URL path as every other request.
			return GetApiRequestTask(url, token, null, null, 0, false);
		}
		public async Task<ApiCallCompletedEventArgs> GetApiRequestTask(string sUrl, CancellationToken ExternalToken, string tcua = null, string tch = null, int RequestType = 0, bool forced = false)
		{
			return await _MakeAPIRequestCall(tcua, ExternalToken, HttpMethod.Get, sUrl, tch, RequestType);
		}

		public async Task<ApiCallCompletedEventArgs> PostApiRequestTask(string sUrl, List<KeyValuePair<string, string>> postData, CancellationToken ExternalToken, List<string> files = null, string tcua = null, string tch = null, int RequestType = 0)
		{
			return await _MakeAPIRequestCall(tcua, ExternalToken, HttpMethod.Post, sUrl, tch, RequestType, postData, files);

		}

		/// <summary>
		/// A URL without a scheme and host, such as one starting with a hidden-string base or
		/// "/api-check.cfm/", is relative to the chosen core server's address, like BASE_URL:
		/// it gets "https://" and SERVER_IP_TAG in front, which ExecuteApiCallAsync replaces with
		/// the server's ip:port.
		/// </summary>
		private async Task<ApiCallCompletedEventArgs> _MakeAPIRequestCall(string tcua, CancellationToken token, HttpMethod method, string sUrl, string platform, int RequestType, List<KeyValuePair<string, string>> buffers = null, List<string> files = null)
		{
			if (!sUrl.Contains("://"))
				sUrl = "https://" + SERVER_IP_TAG + "/" + sUrl.TrimStart('/');

			return await ExecuteApiCallAsync(sUrl, method, buffers, files, tcua, platform, RequestType, token);
		}

		public static bool IsWsActive(WebSocketType wsType)
		{
			switch (wsType)
			{
				case WebSocketType.LiveBets:
					return IsLiveBetsWsActive;
				case WebSocketType.LineBets:
					return IsLineBetsWsActive;
				case WebSocketType.LiveScores:
					return IsLiveScoresWsActive;
			}

			// Unknown and any other types report inactive.
			return false;
		}
	}
}
