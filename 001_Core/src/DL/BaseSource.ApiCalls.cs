using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DL
{
	/// <summary>
	/// Data Layer (DL) for all APIs
	/// </summary>
	public partial class BaseSource
	{
        /// <summary>
        /// Backlog control of the socket messages: the number of handlers waiting, the token that
        /// drops them, and the semaphore that lets one message be processed at a time.
        /// </summary>
        private static readonly object WebSocketsCheckSyncObject = new object();
        private static int WebSocketsCheckWaitingCount = 0;
        private static CancellationTokenSource WebSocketsCheckCtSource = new CancellationTokenSource();
        private static readonly SemaphoreSlim WebSocketsCheckSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Position in CoreIPs of the server that API calls start from; it moves on when a server
        /// fails or the server asks to switch, so later calls start from the next one.
        /// </summary>
        private static int NextValidCoreIpIndex = 0;

        /// <summary>
        /// Lets one API call of this source run at a time.
        /// </summary>
        private readonly SemaphoreSlim FirstApiCallSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Held while the user message of error 566 is shown and the API check runs, so only one
        /// caller shows it.
        /// </summary>
        private static readonly SemaphoreSlim ApiCallsAvailabilitySemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// The platform the core runs on, sent in the User-Agent of every API call.
        /// </summary>
        private static readonly string CurrentRuntimePlatform = Environment.OSVersion.Platform.ToString();

        #region methods
        /// <summary>
        /// WebSocket backgound worker which manages the received data messages
        /// </summary>
        private static async void BaseSource_WebSocketRawDataReceived(object sender, EventArgs e)
        {
            // Drop the waiting messages if too many are queued
            lock (WebSocketsCheckSyncObject)
            {
                // Each arriving message counts itself in before waiting; once more than five are
                // pending, every waiter on the current token is cancelled and later arrivals get a
                // fresh token, so the backlog is dropped instead of processed late.
                WebSocketsCheckWaitingCount++;
                if (WebSocketsCheckWaitingCount > 5)
                {
                    // Cancel must come before the replacement token is assigned, otherwise the old
                    // waiters would keep a token that is never signalled.
                    WebSocketsCheckCtSource.Cancel();
                    WebSocketsCheckCtSource = new CancellationTokenSource();
                }
            }

            // Tracks whether this handler owns a semaphore slot, so the finally block releases
            // only what was actually taken.
            bool semaphoreEntered = false;
            try
            {
                // Blocking wait on the token captured at this moment; a cancelled wait throws
                // OperationCanceledException and the message is dropped without processing.
                WebSocketsCheckSemaphore.Wait(WebSocketsCheckCtSource.Token);
                semaphoreEntered = true;

                if (sender == Core.DL.BaseSource.LiveBetsWebSocketInstance)
                {
                    // Flag set before processing so a message counts as received even if the
                    // processing below fails.
                    LiveBetsWsMessageReceived = true;

                    WebSocketMessageRawDataReceivedEventArgs messageRaw = await ParseWebsocketRawData((e as WebSocket4Net.MessageReceivedEventArgs).Message, WebSocketType.LiveBets);
                    _receivedMessage.Invoke(sender, messageRaw);
                    // Restarting the timer after each processed message keeps it from elapsing
                    // while live bets messages keep arriving; line bets have no such timer.
                    _liveBetsWatchdog.Stop();
                    _liveBetsWatchdog.Start();
                }
                else if (sender == Core.DL.BaseSource.LiveScoresWebSocketInstance)
                {
                    LiveScoresWsMessageReceived = true;

                    WebSocketMessageRawDataReceivedEventArgs messageRaw = await ParseWebsocketRawData((e as WebSocket4Net.MessageReceivedEventArgs).Message, WebSocketType.LiveScores);
                    _receivedMessage.Invoke(sender, messageRaw);
                    _liveScoresWatchdog.Stop();
                    _liveScoresWatchdog.Start();
                }
                else if (sender == Core.DL.BaseSource.LineBetsWebSocketInstance)
                {
                    LineBetsWsMessageReceived = true;

                    WebSocketMessageRawDataReceivedEventArgs messageRaw = await ParseWebsocketRawData((e as WebSocket4Net.MessageReceivedEventArgs).Message, WebSocketType.LineBets);
                    _receivedMessage.Invoke(sender, messageRaw);
                }
            }
            catch (OperationCanceledException)
            {
                Logging.Warning("Websockets check cancelled");
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
            }
            finally
            {
                // Always decremented, including for dropped or failed messages, so the backlog
                // count matches the handlers still pending.
                lock (WebSocketsCheckSyncObject)
                    WebSocketsCheckWaitingCount--;

                if (semaphoreEntered)
                    WebSocketsCheckSemaphore.Release();
            }
        }

        /// <summary>
        /// Executes an API call on the core servers, switching to the next server when the call fails
        /// </summary>
        /// <param name="apiHostAndRequest">Host+API action, the host is replaced by the current core server</param>
        /// <param name="method">HTTP method of the call</param>
        /// <param name="parameters">Parameters to send, can be null</param>
        /// <param name="files">Files to upload, can be null</param>
        /// <param name="source">From which source the call was made, can be used for error messages and such</param>
        /// <param name="ServerTypeMethodType">Indicates if call is happening local or on server</param>
        /// <param name="firstApiCall">First API action of the call; if greater than 0 the availability is checked</param>
        /// <param name="ct">Cancellation token to check if the call is cancelled</param>
        /// <returns>The result of the call</returns>
        protected async Task<ApiCallCompletedEventArgs> ExecuteApiCallAsync(string apiHostAndRequest, HttpMethod method, List<KeyValuePair<string, string>> parameters, List<string> files, string source, string ServerTypeMethodType, int firstApiCall, CancellationToken ct)
        {
            // Stays None when no availability check is made, so the call can then only end by
            // completing or failing, not by caller cancellation.
            CancellationToken callCt = CancellationToken.None;

            // check if another first api action is executed, if yes cancel, if not set busy
            if (firstApiCall > 0 && !CheckIsAvailable(firstApiCall, ct, out callCt))
                return new ApiCallCompletedEventArgs(new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ManagerIsNotAvailable, apiHostAndRequest, null, source, ServerTypeMethodType), APIActionCodes.NoAction);
            LockAvailable(firstApiCall);

            CallError internalCallError = null;
            string requestInformation = apiHostAndRequest;
            try
            {
                if (string.IsNullOrWhiteSpace(BaseSource.UserAgent))
                {
                    throw new InvalidOperationException("The user agent cannot be null or only containing whitespaces");
                }

                // Starts from the server at the shared NextValidCoreIpIndex; a null result skips
                // the loop and goes straight to the final error.
                CoreServer urlIterValue = GetNextValidCoreIp(0, CoreIPs, ref NextValidCoreIpIndex) as CoreServer;

                bool semaphoreEntered = false;
                try
                {
                    // Serializes calls through FirstApiCallSemaphore; the wait uses callCt, so a
                    // cancelled call exits through the outer OperationCanceledException handler.
                    await FirstApiCallSemaphore.WaitAsync(callCt);
                    semaphoreEntered = true;

                    // initialize
                    int callsIterator = 0;

                    // Create form data request content
                    HttpContent content = null;

                    // Any non-null file list, even an empty one, selects multipart content;
                    // parameters with empty values are left out of the multipart body but not of
                    // the URL-encoded body.
                    if (files != null)
                    {
                        content = new MultipartFormDataContent();

                        if (parameters != null)
                            foreach (var entry in parameters)
                            {
                                if (!string.IsNullOrEmpty(entry.Value))
                                    (content as MultipartFormDataContent).Add(new StringContent(entry.Value), String.Format("\"{0}\"", entry.Key));
                            }

                        foreach (string filename in files)
                        {
                            (content as MultipartFormDataContent).Add(new ByteArrayContent(File.ReadAllBytes(filename)), "file", "\"" + filename + "\"");
                        }
                    }
                    else if (parameters != null)
                        content = new FormUrlEncodedContent(parameters);

                    // The content object is built once and attached to the request of every retry
                    // against the next server.
                    string effectiveHostAndRequest = null;
                    string retryCallErrorMessage = null;

                    // until we got one IP worked
                    while (callsIterator <= CoreIPs.Count() && urlIterValue != null)
                    {
                        // Each pass tries one server; the loop allows at most CoreIPs.Count() + 1
                        // attempts and ends early once no valid server is left.
                        bool retryCallError = false;
                        retryCallErrorMessage = "";
                        callsIterator++;
                        effectiveHostAndRequest = apiHostAndRequest.Replace(SERVER_IP_TAG, urlIterValue.ToString());
                        requestInformation = effectiveHostAndRequest;

                        try
                        {
                            var serverRequest = new HttpRequestMessage(method, effectiveHostAndRequest);

                            // Set user agent
                            SetUserAgentHeader(serverRequest, CurrentRuntimePlatform, source, ServerTypeMethodType);

                            // Assign the content to send when posting; if the method is Get the content is null
                            if (content != null)
                                serverRequest.Content = content;

                            using (HttpResponseMessage response = await ServerRequestsHttpClient.SendAsync(serverRequest, callCt))
                            {
                                // The error is recorded before EnsureSuccessStatusCode throws, so
                                // the status code is reported rather than the generic exception
                                // message if all servers fail.
                                if (!response.IsSuccessStatusCode)
                                    internalCallError = new CallError(CallError.ErrorTypes.API, 4, effectiveHostAndRequest, response.StatusCode.ToString(), source, ServerTypeMethodType);

                                response.EnsureSuccessStatusCode();

                                UpdateCudValue(response);
                                string responseContent = await response.Content.ReadAsStringAsync();

                                ApiCallCompletedEventArgs apiCallCompletedEventArgs = await ParseApiResponse(responseContent, ServerTypeMethodType, effectiveHostAndRequest, source);

                                // Show the API message to the user
                                if (apiCallCompletedEventArgs.Error != null && apiCallCompletedEventArgs.Error.ErrorType == CallError.ErrorTypes.API && apiCallCompletedEventArgs.Error.Code == (long)APIErrorCodes.CustomUserMessage)
                                {
                                    if (ModalUserMessageEvent != null)
                                    {
                                        // The 10 ms wait lets only one caller show the message and
                                        // start the API check; others skip it while the semaphore
                                        // is held.
                                        if (ApiCallsAvailabilitySemaphore.Wait(10))
                                        {
                                            ModalUserMessageEvent.Invoke(this, new ModalUserMessageEventArgs(null, apiCallCompletedEventArgs.Error.Message, false));
                                            StartApiCheck();
                                        }
                                    }
                                }

                                // A parse error is turned into an exception so the retry path
                                // tries the next server instead of returning the unparsable
                                // result.
                                if (apiCallCompletedEventArgs.Error != null && apiCallCompletedEventArgs.Error.ErrorType == CallError.ErrorTypes.Parse)
                                {
                                    internalCallError = apiCallCompletedEventArgs.Error;
                                    throw new Exception(string.Format("Invalid API return  with status code {0} and content {1}", apiCallCompletedEventArgs.Error.Code, apiCallCompletedEventArgs.Error.Message));
                                }

                                // Invoke behavioural actions
                                if (apiCallCompletedEventArgs != null)
                                {
                                    if (apiCallCompletedEventArgs.ApiAction != APIActionCodes.NoAction)
                                    {
                                        switch (apiCallCompletedEventArgs.ApiAction)
                                        {
                                            case APIActionCodes.SwitchToNextIp:
                                                // Moves the shared server index for later calls;
                                                // this call still returns its result below.
                                                urlIterValue = GetNextValidCoreIp(callsIterator, CoreIPs, ref NextValidCoreIpIndex) as CoreServer;
                                                break;
                                            case APIActionCodes.ReSelectSegment:
                                                _reSelectSegmentNeeded.Invoke(this, null);
                                                break;
                                        }
                                    }
                                }

                                // Any result that reaches here is returned, including API errors
                                // other than parse errors, without trying another server.
                                return apiCallCompletedEventArgs;
                            }
                        }
                        catch (OperationCanceledException opCanceledEx)
                        {
                            // A cancelled call token means the caller cancelled; otherwise the
                            // cancellation is treated as an HTTP timeout and retried on the next
                            // server.
                            if (callCt.IsCancellationRequested)
                            {
                                return new ApiCallCompletedEventArgs(new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.OperationCancelledByUser, effectiveHostAndRequest, "Canceled", source, ServerTypeMethodType), APIActionCodes.NoAction);
                            }

                            retryCallError = true;
                            retryCallErrorMessage = opCanceledEx.Message;
                        }
                        catch (Exception ex)
                        {
                            retryCallError = true;
                            retryCallErrorMessage = ex.Message;
                        }

                        if (retryCallError)
                        {
                            // The failed server is kept so it can be checked for reachability if
                            // this was the last attempt.
                            CoreServer item = (CoreServer)urlIterValue.Clone();
                            urlIterValue = GetNextValidCoreIp(callsIterator, CoreIPs, ref NextValidCoreIpIndex) as CoreServer;

                            // all servers were tried
                            if (callsIterator >= CoreIPs.Count())
                            {
                                bool? serverOnline = await CheckServerIsOnlineAsync(item, callCt, source, ServerTypeMethodType);
                                // Only a definite false means no network; null or true falls
                                // through to the recorded error.
                                if (serverOnline.HasValue && !serverOnline.Value)
                                    return new ApiCallCompletedEventArgs(new CallError(CallError.ErrorTypes.Network, (long)NetworkErrorCodes.NonCoreServer, requestInformation, "No network connection", source, ServerTypeMethodType), APIActionCodes.NoAction);

                                // A recorded HTTP status or parse error takes priority over the
                                // last exception message.
                                CallError callError = internalCallError ?? new CallError(CallError.ErrorTypes.Network, (long)NetworkErrorCodes.GeneralError, requestInformation, retryCallErrorMessage, source, ServerTypeMethodType);
                                _networkTroubles.Invoke(this, null);
                                return new ApiCallCompletedEventArgs(callError, APIActionCodes.NoAction);
                            }
                        }

                        retryCallErrorMessage = null;
                        effectiveHostAndRequest = null;
                    }

                    CallError finalCallError = internalCallError ?? new CallError(CallError.ErrorTypes.Network, (long)NetworkErrorCodes.GeneralError, requestInformation, "Too many timeout attempts or retries for API call", source, ServerTypeMethodType);
                    _networkTroubles.Invoke(this, null);
                    return new ApiCallCompletedEventArgs(finalCallError, APIActionCodes.NoAction);
                }
                catch (OperationCanceledException)
                {
                    // Caller cancellation while waiting for the semaphore or checking the server
                    // ends here, without source details.
                    return new ApiCallCompletedEventArgs(new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.OperationCancelledByUser, requestInformation, "Canceled", null, null), APIActionCodes.NoAction);
                }
                finally
                {
                    if (semaphoreEntered)
                        FirstApiCallSemaphore.Release();
                }
            }
            finally
            {
                // Runs on every exit, including the early user-agent exception, so the first API
                // action is always marked free again.
                ReleaseIsAvailable(firstApiCall);
            }
        }
        /// <summary>
        /// The server to try: on the first try of a call (iteration 0) the one at index, on every
        /// later try the next one, wrapping around the list, and index keeps that position for later
        /// calls. Null for an empty list.
        /// </summary>
        private static CommonCoreServer GetNextValidCoreIp(int iteration, IEnumerable<CommonCoreServer> servers, ref int index)
        {
            lock (_rotationLock)
            {
                int count = servers.Count();
                if (count == 0)
                    return null;

                if (iteration > 0)
                    index++;
                index = index % count;
                return servers.ElementAt(index);
            }
        }

        /// <summary>
        /// Each request carries the client's UserAgent with the platform after it as a comment. The
        /// source and the call type only name the caller and add nothing to the header.
        /// </summary>
        private static void SetUserAgentHeader(HttpRequestMessage request, string platform, string source, string serverTypeMethodType)
        {
            request.Headers.TryAddWithoutValidation("User-Agent", string.Format("{0} ({1})", UserAgent, platform));
        }

        /// <summary>
        /// Asks the server's SERVER_CHECK_URL: true when it answers with a success status, false when
        /// it answers otherwise or cannot be reached. Cancelling the call's token cancels the check.
        /// </summary>
        private async Task<bool?> CheckServerIsOnlineAsync(CoreServer server, CancellationToken ct, string source, string serverTypeMethodType)
        {
            try
            {
                using (HttpResponseMessage response = await ServerRequestsHttpClient.GetAsync(SERVER_CHECK_URL.Replace(SERVER_IP_TAG, server.ToString()), ct))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
