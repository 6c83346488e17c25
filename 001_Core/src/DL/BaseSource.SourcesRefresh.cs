/*
 * Refreshes the server lists and parses API reply envelopes for BaseSource. RefreshSources first
 * asks the app API through GetApiRequestTask and ParseGetSourcesCompleted. If that yields nothing,
 * it queries every CoreSources URL in parallel through GetSourcesFromServer and passes each reply
 * to UpdateSources as it arrives. The static CanRefreshSources flag stops overlapping refreshes
 * and is restored in a finally block. ParseApiResponse turns raw JSON into an
 * ApiCallCompletedEventArgs and records which parsing stage failed.
 */
using Core.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ModernHttpClient;

namespace Core.DL
{
    public partial class BaseSource
    {
		/// <summary>
		/// Static, so all BaseSource instances share it; while one refresh runs, any other call
		/// returns at once without doing work.
		/// </summary>
		private static bool CanRefreshSources = true;

		/// <summary>
		/// Selects ModernHttpClient's native handler over the managed HttpClientHandler for the
		/// shared client and the sources refresh.
		/// </summary>
		public static bool UseNativeHttpHandler;

		/// <summary>
		/// Refreshes the server lists: first from the app's own API; only if that yields nothing
		/// usable, from every entry in CoreSources at once. SourcesSyncronized fires once at the end
		/// if any update reported a change. All exceptions are swallowed.
		/// </summary>
		public async Task RefreshSources(CancellationToken cancellationToken)
		{
			if (!CanRefreshSources)
				return;

			CanRefreshSources = false;
			bool loaded = false;
			bool changed = false;

			try
			{
				try
				{
					string url = BASE_URL + API_METHOD_GET_SOURCES;
					ApiCallCompletedEventArgs response = await GetApiRequestTask (url, cancellationToken, null, null, 0, false);

					if (response != null && response.Error == null)
					{
						GetSourcesCompletedEventArgs result = ParseGetSourcesCompleted (response);
						if (result != null && result.Error == null)
						{
							changed = UpdateSources (result.Sources);
							loaded = true;
						}
					}

					// Runs only when the API call failed, returned an error, or its payload could
					// not be parsed.
					if (!loaded)
					{
						HttpClientHandler handler = null;
						if (UseNativeHttpHandler)
							handler = new NativeMessageHandler (false, true, null) { Proxy = WebProxy, UseProxy = WebProxy != null, UseCookies = false };
						else
							handler = new HttpClientHandler () { Proxy = WebProxy, UseProxy = WebProxy != null, UseCookies = false };

						// The ten-second Timeout applies to each GetAsync made by the parallel
						// source requests below.
						using (HttpClient httpClient = new HttpClient (handler) { Timeout = new TimeSpan (0, 0, 10) })
						{
							httpClient.DefaultRequestHeaders.UserAgent.Add (new ProductInfoHeaderValue (new ProductHeaderValue (UserAgent)));

							CancellationTokenSource timeoutSource = new CancellationTokenSource ();
							CancellationToken timeoutToken = timeoutSource.Token;
							CancellationTokenSource linkedSource = CancellationTokenSource.CreateLinkedTokenSource (timeoutToken, cancellationToken);

							// ToList forces the Select, so every source request is started before
							// the loop awaits any of them, and all share one client.
							List<Task<Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>>>> tasks = CoreSources
								.Select (source => GetSourcesFromServer (source, httpClient, linkedSource.Token))
								.ToList ();

							int attempts = 0;
							while (tasks.Count > 0)
							{
								attempts++;
								Task<Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>>> finished = null;
								// WhenAny hands back the first finished task. GetSourcesFromServer
								// turns its failures into a null result, and that null is passed
								// on to UpdateSources as it is.
								finished = await Task.WhenAny (tasks);

								if (finished != null)
								{
									// Later replies overwrite this flag, so the SourcesSyncronized
									// decision follows the last UpdateSources result rather than
									// any earlier true.
									changed = UpdateSources (finished.Result);
									// Removing the finished task is what ends the loop; without
									// it, WhenAny would keep returning the same completed task.
									tasks.Remove (finished);
								}
							}
							tasks = null;
						}
					}

					// Raised once, after the API path or every fallback source has been handled.
					if (changed)
						_sourcesSyncronized (null, null);
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				CanRefreshSources = true;
			}
		}

        private static async Task<Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>>> GetSourcesFromServer(string Url, HttpClient HttpClient, CancellationToken CancellationToken)
        {
			try
			{
				using (HttpResponseMessage Response = await HttpClient.GetAsync (Url, CancellationToken))
				{
					// If the token was cancelled, the reply is ignored and null is returned.
					if (!CancellationToken.IsCancellationRequested && Response != null)
					{					
						Response.EnsureSuccessStatusCode ();

						using (HttpContent HttpContent = Response.Content)
						{
							// The body is decrypted with configCihper and then handed to Load. A
							// non-success status from EnsureSuccessStatusCode, or a failure in
							// either step, is caught below and becomes null.
							return Load (configCihper.Decrypt (await HttpContent.ReadAsStringAsync ()));
						}
					}

					return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
        }

		private static async Task <ApiCallCompletedEventArgs> ParseApiResponse(string json, string post, string url, string api)
        {
			Dictionary<string, object> _json;
			APIActionCodes action = APIActionCodes.NoAction;
			ParseErrorCodes parseError = ParseErrorCodes.GeneralError;

			try
			{
				// parseError is moved forward before each stage, so the catch reports the stage
				// that threw. For example, a fastJSON failure leaves JsonError, and a missing
				// "body" leaves EnvelopeError.
				parseError = ParseErrorCodes.JsonError;
				_json = await Task <Dictionary <string, object>>.Factory.StartNew(() => fastJSON.JSON.Parse (json) as Dictionary <string, object>);

				parseError = ParseErrorCodes.EnvelopeError;
				BaseParser.CheckAttribute(_json, "body", typeof(Dictionary<string, object>), "success");
				BaseParser.CheckAttribute(_json, "success", typeof(bool), "success");

				if (BaseParser.HasOptionalAttribute (_json, "action", typeof(long), "success"))
				{
					try
					{  
						// fastJSON gives whole numbers as long, so the value is unboxed as long,
						// then narrowed to int for the enum. If the cast fails, action falls back
						// to NoAction.
						action = (APIActionCodes)(int)(long)_json ["action"];
					}
					catch(Exception) {
						action = APIActionCodes.NoAction;
					}
				}

				Dictionary<string, object> _body = _json ["body"] as Dictionary<string, object>;
				// On success false, the body must carry a numeric code and a string message;
				// otherwise the check throws and the reply is reported as an EnvelopeError.
				if (!(bool)_json ["success"])
				{
					BaseParser.CheckAttribute(_body, "code", typeof(long), "body");
					BaseParser.CheckAttribute(_body, "message", typeof(string), "body");

					var code = (long)_body ["code"];

					CallError error = new CallError (CallError.ErrorTypes.API, (long)_body ["code"], url, Convert.ToString(_body ["message"]), api, post);

					// API error code 600 also raises UpdateNeeded, in addition to returning the
					// error.
					if (_updateNeeded != null && code == 600)
					{						
						_updateNeeded (null, null);
					}

					return new ApiCallCompletedEventArgs (error, action);
				} 

				return new ApiCallCompletedEventArgs (_body, url, action);
			}
			catch (Exception ex)
			{
				// The stage enum is stored as the error code, and the text joins the exception
				// message and stack trace.
				return new ApiCallCompletedEventArgs (new CallError (CallError.ErrorTypes.Parse, (int)parseError, url, ex.Message + " | " + ex.StackTrace, api, post), action);
			}
        }
    }
}
