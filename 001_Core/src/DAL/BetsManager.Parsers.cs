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
        /// Parses the sports tree of the reply (sports, championships, events and their odds) with
        /// the SportsParser. The result carries the call's error, or the parse error.
        /// </summary>
        private async Task<GetSportsCompletedEventArgs> ParseSports(BaseApiCallCompletedEventArgs callResult, bool isLive)
        {
            var parser = new SportsParser(callResult, this);
            await parser.Parse();
            var result = new GetSportsCompletedEventArgs(parser.sports, callResult.Error);

            return result;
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
                        _me.src.GetOfflineSportsTask(token, LangIso3).ContinueWith<Task<GetSportsCompletedEventArgs>>(
                                task =>
                                    _me.ParseSports(task.Result, false)).Unwrap().ContinueWith(
                                        task => new GetSportsCompletedEventArgs(task.Result.Reply, task.Result.Error),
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
            // Same chain as the offline call; only the request differs.
            return
                Task.Run(
                    () =>
                        _me.src.GetLiveSportsTask(token, LangIso3).ContinueWith<Task<GetSportsCompletedEventArgs>>(
                                task =>
                                    _me.ParseSports(task.Result, true)).Unwrap().ContinueWith(
                                        task => new GetSportsCompletedEventArgs(task.Result.Reply, task.Result.Error),
                                        token),
                    token);
        }

        /// <param name="args">The args.</param>
        /// <param name="isSnapshot">if set to <c>true</c> [is snapshot].</param>
        public async Task<SportTypePayloadCompletedEventArgs> ParsePayloadLiveEventsDetailed(ApiCallCompletedEventArgs args, bool isSnapshot)
        {
            var eventsResult = await ParseSportTypePayload(args, isSnapshot)
                .ConfigureAwait(false);

            return eventsResult;
        }
        public async Task<BasePayloadCompletedEventArgs<SportType>> ParseOfflineEventsWithExtras(ApiCallCompletedEventArgs args, bool isSnapshot, long[] eventIds = null)
        {
            var eventsResult = await ParseSportTypePayload(args, eventIds, isSnapshot)
                .ConfigureAwait(false);

            return eventsResult;
        }

        private async Task<GetTotoWinBetsCompletedEventArgs> ParseTotoWinBet(ApiCallCompletedEventArgs a)
        {
         
            var json = a.Reply;
            var totowinbets = new GetTotoWinBetsCompletedEventArgs(json, a.Error);

            return await Task.Run(()=> totowinbets);

        }

        private async Task<GetTotoBetsCompletedEventArgs> ParseTotoBet(ApiCallCompletedEventArgs a)
        {

            return await GetTotoBetsAsync(a);


        }

        private async Task<GetTotoListCompletedEventArgs> ParseTotoList(ApiCallCompletedEventArgs a)
        {

            return await GetTotoListAsync(a);

        }

        private async Task<GetTotoListCompletedEventArgs> ParseIdTotoList(ApiCallCompletedEventArgs a)
        {

            // A failed call comes with its error in a.Error, which the coupon parser passes on.
            return await CorrectTotoListHandlerAsync(a);

        }

        private async Task<TotoCheckoutCompletedEventArgs> ParseTotoCheckout(ApiCallCompletedEventArgs a)
        {
            return await TotoSaleCheckoutHandlerAsync(a);
        }

       
        public async Task ParseCommonExtrasLine(Dictionary<long, GroupsContainer> eventCoeffs, Dictionary<string, object> jsonEventExtras, string nowParsingEvent, SportEvent sportEvent, BaseApiCallCompletedEventArgs args)
        {
            var taskEventsParsed = Task.Run(() => AfterConfirmBet(args, jsonEventExtras, nowParsingEvent, sportEvent, eventCoeffs));

            // Rethrowing in the continuation makes the awaited task fault, so the caller sees the
            // error. The exception is an AggregateException, which gets wrapped again.
            await taskEventsParsed.ContinueWith(task =>
            {if (task.Exception != null)

            { throw task.Exception; }
        });
        }

        private async Task<Dictionary<long, SportType>> ParseFutureLiveEvents(ApiCallCompletedEventArgs a)
        {
            // The reply is the sports tree of the line and live replies.
            var result = await ParseSports(a, true);
            return result.Reply;
        }

        private async Task<GetExtrasCompletedEventArgs> MapExtraData(ApiCallCompletedEventArgs e)
        {
           
            // Only the call's error is passed on; the extras data is always null.
            return new GetExtrasCompletedEventArgs(null, e.Error);
        }
    }
}
