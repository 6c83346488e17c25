/*
 * Handles websocket events for BaseSource: a closed socket is reported through _webSocketClosed,
 * raw message text is parsed into event args with its envelope checked, the server address can be
 * moved to the next entry, and a dropped socket is reopened after a wait. MonitorWebsocket clears
 * that socket type's message-received flag, stops its watchdog if it has one, waits with a growing
 * delay and then reinitializes it. RunApiCheckTask repeats the API check while the server answers
 * with a custom user message, then raises the modal event and releases the API semaphore.
 */
using Core.BL;
using fastJSON;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DL
{
	public partial class BaseSource
	{
		/// <summary>
		/// A socket's reconnect wait in _websocketRetryIntervals doubles up to this many seconds; a
		/// socket type without its own wait in _websocketRetryIntervals always waits
		/// CoreWebsocketDefaultRetryInterval seconds.
		/// </summary>
		private const long maxCoreWebsocketRetryInterval = 60;
		private const double CoreWebsocketDefaultRetryInterval = 5;

		/// <summary>
		/// Wait between two API checks while the server answers 566.
		/// </summary>
		private const int ApiCompletedTriggerRecheckInMilliseconds = 10000;

		private static async void CoreWebSocketClosed(object sender, EventArgs e)
		{
			if (CanUseWebSocket)
			{
				// Handlers get the socket type resolved from the sender instance, so they can tell
				// which socket closed.
				_webSocketClosed.Invoke(sender, getWebSocketTypeByInstance(sender));
			}
		}

		private static async Task<WebSocketMessageRawDataReceivedEventArgs> ParseWebsocketRawData(string data, WebSocketType coreWsType)
		{
			WebSocketMessageRawDataReceivedEventArgs result;
			Dictionary<string, object> dictionary = null;
			// Records how far parsing got: GeneralError while JSON parsing runs, then
			// EnvelopeError once any envelope check or cast fails.
			ParseErrorCodes parseErrorCodes = ParseErrorCodes.GeneralError;
			try
			{
				dictionary = (await Task<Dictionary<string, object>>.Factory.StartNew(() => JSON.Parse(data) as Dictionary<string, object>));
				parseErrorCodes = ParseErrorCodes.EnvelopeError;
				BaseParser.CheckAttribute(dictionary, "@name", typeof(long), "WebSocketMessage");
				BaseParser.CheckAttribute(dictionary, "@transactionId", typeof(long), "WebSocketMessage");
				BaseParser.CheckAttribute(dictionary, "@type", typeof(long), "WebSocketMessage");
				BaseParser.CheckAttribute(dictionary, "sData", typeof(Dictionary<string, object>), "WebSocketMessage");
				long messageId = (long)dictionary["@name"];
				long num = (long)dictionary["@transactionId"];
				// The @type value arrives as a long and is narrowed to int before the enum cast.
				WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType messageType = (WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType)((int)((long)dictionary["@type"]));
				Dictionary<string, object> messageDictionary = dictionary["sData"] as Dictionary<string, object>;
				result = new WebSocketMessageRawDataReceivedEventArgs(num, coreWsType, messageType, messageId, messageDictionary);
			}
			catch (Exception ex)
			{
				// A failure does not propagate: the caller gets args carrying a parse error, whose
				// code is the stage reached and whose message is the exception text.
				result = new WebSocketMessageRawDataReceivedEventArgs(new CallError(CallError.ErrorTypes.Parse, (int)parseErrorCodes, null, ex.Message, null, null));
			}
			return result;
		}

		private static async void CoreWsServerPortChanged()
		{
			if (CanUseWebSocket)
			{
				// Moves to the next server address; GetNextValue gets the new index and updates
				// _websocketServerIndex through the ref.
				_websocketServerStep++;
				_websocketServer = (CoreWebsocketServer)GetNextValue(_websocketServerStep, CoreWebsocketIPs, ref _websocketServerIndex);
			}
		}

		private static async Task MonitorWebsocket(WebSocket4Net.WebSocket socketToMonitor, params CallError[] errors)
		{
			WebSocketType wstype = getWebSocketTypeByInstance(socketToMonitor);
			// Any exception here, including one from InitializeWebSocket, is swallowed, so a
			// failed reconnect ends without a report.
			try
			{
				if (CanUseWebSocket)
				{
					switch (wstype)
					{
					case WebSocketType.LiveBets:
						LiveBetsWsMessageReceived = false;
						_liveBetsWatchdog.Stop();
						break;
					// LineBets only clears its flag; no watchdog is stopped for it here.
					case WebSocketType.LineBets:
						LineBetsWsMessageReceived = false;
						break;
					case WebSocketType.LiveScores:
						LiveScoresWsMessageReceived = false;
						_liveScoresWatchdog.Stop();
						break;
					case WebSocketType.Unknown:
						break;
					}
					// Example: with a stored wait of 15 the socket waits 15 seconds and stores 30,
					// then 60, and from then on stays at 60 because it is no longer below the cap.
					if (_websocketRetryIntervals.ContainsKey(wstype))
					{
						await Task.Factory.StartNew(delegate
						{
							Thread.Sleep(TimeSpan.FromSeconds((double)_websocketRetryIntervals[wstype]));
						});
						if (_websocketRetryIntervals[wstype] < maxCoreWebsocketRetryInterval)
						{
							_websocketRetryIntervals[wstype] = _websocketRetryIntervals[wstype] * 2L;
						}
					}
					else
					{
						await Task.Factory.StartNew(delegate
						{
							Thread.Sleep(TimeSpan.FromSeconds(CoreWebsocketDefaultRetryInterval));
						});
					}
					// The same socket type is reopened after the wait; its stored interval is not
					// reset here.
					InitializeWebSocket(wstype, null, null);
				}
			}
			catch (Exception)
			{
			}
		}

		private async Task RunApiCheckTask()
		{
			try
			{
				try
				{
					// The loop runs again only when the check returns the CustomUserMessage error
					// code. Success or any other error ends it, and an exception is logged and
					// retried at once, without a wait.
					while (true)
					{
						try
						{
							ApiCallCompletedEventArgs apiCallCompletedEventArgs = await ApiCheckTask(CancellationToken.None);
							if (apiCallCompletedEventArgs.Error == null || apiCallCompletedEventArgs.Error.Code != (long)APIErrorCodes.CustomUserMessage)
							{
								break;
							}
							await Task.Factory.StartNew(delegate
							{
								Thread.Sleep(ApiCompletedTriggerRecheckInMilliseconds);
							});
						}
						catch (Exception ex)
						{
							Logging.Error(ex.Message);
						}
					}
				}
				catch (Exception ex2)
				{
					Logging.Error(ex2.Message);
				}
			}
			finally
			{
				// Runs whatever way the loop ends: the modal message is cleared with a true flag
				// and the semaphore is released exactly once.
				if (ModalUserMessageEvent != null)
				{
					ModalUserMessageEvent.Invoke(this, new ModalUserMessageEventArgs(null, null, true));
				}
				ApiCallsAvailabilitySemaphore.Release();
			}
		}
	}
}
