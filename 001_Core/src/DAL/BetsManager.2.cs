#region

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using ModernHttpClient;
using WebSocket4Net;
using static Core.BL.Managers.BetsManager;
using static Core.BL.SportEvent;

#endregion

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// The reply must already be a list of string-to-string dictionaries, or the cast throws
        /// InvalidCastException. The result never carries an error.
        /// </summary>
        private async Task<GetSportsCompletedEventArgs> ParseSports(BaseApiCallCompletedEventArgs callResult, bool isLive)
        {
            object obj = callResult.jsonResult;
            IList<Dictionary<string, string>> listOfDicts = (IList<Dictionary<string, string>>) obj;
            var result = new GetSportsCompletedEventArgs(listOfDicts, null);

            return await Task.Run(() => result);
        }

        /// <summary>
        /// Builds the failure form of the sports result: no list, only the call's error.
        /// </summary>
        private GetSportsCompletedEventArgs MapSportsList(ApiCallCompletedEventArgs e)
        {
            return new GetSportsCompletedEventArgs(null, e.Error);
        }

        // Tasks


        /// <summary>
        /// Get all offline sports.
        /// </summary>
        /// <param name="token">
        /// Cancellation token.
        /// </param>
        /// <param name="LangIso3">
        /// Language
        /// </param>
        /// <returns>
        /// The get sports task async.
        /// </returns>
        public static Task<GetSportsCompletedEventArgs> GetOfflineSportsTaskAsync(CancellationToken token, string LangIso3)
        {
            // The steps run in order: request, then parse, then Unwrap, then re-wrap. Unwrap turns
            // the nested Task<Task<...>> from the async parser into one task so the last step sees
            // the parsed args. A failed request faults the chain at task.Result as an
            // AggregateException. If the token is cancelled before a step starts, the returned
            // task ends as cancelled.
            return
                Task.Run(
                    () =>
                        RestClient.GetAsync(string.Empty, new { SpecId = 0, Lang = LangIso3, SportId = 0},
                            RestClient.GetGetSports).ContinueWith<Task<GetSportsCompletedEventArgs>>(
                                task =>
                                    new BetsManager().ParseSports(task.Result, false)).Unwrap().ContinueWith(
                                        task => new GetSportsCompletedEventArgs(task.Result.Result, null),
                                        token),
                    token);
        }

        /// <summary>
        /// Get all live sports.
        /// </summary>
        /// <param name="token">
        /// Cancellation token.
        /// </param>
        /// <param name="LangIso3">
        /// Language
        /// </param>
        /// <returns>
        /// The get live sports task async.
        /// </returns>
        public static Task<GetSportsCompletedEventArgs> GetLiveSportsTaskAsync(CancellationToken token, string LangIso3)
        {
            // Same chain as the offline call; only the query differs, adding VirtualSports = true.
            return
                Task.Run(
                    () =>
                        RestClient.GetAsync(string.Empty, new {SportId = 0, VirtualSports = true, Lang = LangIso3,},
                            RestClient.GetGetSports).ContinueWith<Task<GetSportsCompletedEventArgs>>(
                                task =>
                                    new BetsManager().ParseSports(task.Result, true)).Unwrap().ContinueWith(
                                        task => new GetSportsCompletedEventArgs(task.Result.Result, null),
                                        token),
                    token);
        }

        /// <param name="args">The args.</param>
        /// <param name="isSnapshot">if set to <c>true</c> [is snapshot].</param>
        public async Task<SportTypePayloadCompletedEventArgs> ParsePayloadLiveEventsDetailed(ApiCallCompletedEventArgs args, bool isSnapshot)
        {
            // The result comes only from the current CompetitionList and the caller's userState.
            // The reply body and isSnapshot do not change it, so it reflects whatever the list
            // holds right now.
            var eventsResult = await Task.Run(() => new SportTypePayloadCompletedEventArgs(CompetitionList, args.userState))
                .ConfigureAwait(false);

            return eventsResult;
        }
        public async Task<BasePayloadCompletedEventArgs<SportType>> ParseOfflineEventsWithExtras(ApiCallCompletedEventArgs args, bool isSnapshot, long[] eventIds = null)
        {
            // Like the detailed live result, but it also passes on args.Error, so a failed call
            // still reaches the caller.
            var eventsResult = await Task.Run(() => new BasePayloadCompletedEventArgs<SportType>(CompetitionList, args.userState, args.Error))
                .ConfigureAwait(false);

            return eventsResult;
        }

        private async Task<GetTotoWinBetsCompletedEventArgs> ParseTotoWinBet(ApiCallCompletedEventArgs a)
        {
         
            // The reply is turned back into text and parsed again. A null jsonResult throws before
            // any result is built.
            var json = fastJSON.JSON.Instance.Parse(a.jsonResult.ToString());
            var totowinbets = new GetTotoWinBetsCompletedEventArgs(json, null);

            return await Task.Run(()=> totowinbets);

        }

        private async Task<GetTotoBetsCompletedEventArgs> ParseTotoBet(ApiCallCompletedEventArgs a)
        {

            var json = fastJSON.JSON.Instance.Parse(a.jsonResult.ToString());
            var totobets = new GetTotoBetsCompletedEventArgs(json, null);

            return await Task.Run(() => totobets);


        }

        private async Task<GetTotoListCompletedEventArgs> ParseTotoList(ApiCallCompletedEventArgs a)
        {

            var json = fastJSON.JSON.Instance.Parse(a.jsonResult.ToString());
            var totolist = new GetTotoListCompletedEventArgs(json, null);
            return await Task.Run(() => totolist);

        }

        private async Task<GetTotoListCompletedEventArgs> ParseIdTotoList(ApiCallCompletedEventArgs a)
        {

            var json = fastJSON.JSON.Instance.Parse(a.jsonResult.ToString());
            // "RESULT_CODE" must be in the top-level object; a missing key throws
            // KeyNotFoundException. Any nonzero code, for example 3, gives a result with no data
            // and the message "Result code != 0 3".
            var resultCode = Convert.ToInt32(((Dictionary<string, object>)json)["RESULT_CODE"]);
            var idTotoList = resultCode != 0 ? new GetTotoListCompletedEventArgs(null, $"Result code != 0 {resultCode}") : new GetTotoListCompletedEventArgs(json, null);
    
            return await Task.Run(() => idTotoList);

        }

        private async Task<TotoCheckoutCompletedEventArgs> ParseTotoCheckout(ApiCallCompletedEventArgs a)
        {
            // Both checkout fields are always null here, whatever the reply holds.
            TotoCheckoutCompletedEventArgs result = await Task.Run(() => new TotoCheckoutCompletedEventArgs(null, null));

            return result;
        }

       
        public async Task ParseCommonExtrasLine(Dictionary<long, GroupsContainer> eventCoeffs, Dictionary<string, object> jsonEventExtras, string nowParsingEvent, SportEvent sportEvent, BaseApiCallCompletedEventArgs args)
        {
            var taskEventsParsed = Task.Run(() =>
            {
                
            });

            // Rethrowing in the continuation makes the awaited task fault, so the caller sees the
            // error. The exception is an AggregateException, which gets wrapped again.
            await taskEventsParsed.ContinueWith(task =>
            {if (task.Exception != null)

            { throw task.Exception; }
        });
        }

        private async Task<GetFutureLiveEventsCompletedEventArgs> ParseFutureLiveEvents(ApiCallCompletedEventArgs a)
        {
            var result = fastJSON.JSON.Instance.Parse(a.jsonResult.ToString());
            // The parsed JSON must be an object at the top level; an array fails the cast. This
            // work runs on the calling thread.
            return new GetFutureLiveEventsCompletedEventArgs((Dictionary<string, object>)result);
        }

        private async Task<GetExtrasCompletedEventArgs> MapExtraData(ApiCallCompletedEventArgs e)
        {
           
            // Only the call's error is passed on; the extras data is always null.
            return new GetExtrasCompletedEventArgs(null, e.Error);
        }
    }
}
