#pragma warning disable 1591

using System;
using System.Runtime;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Core.BL.BetType;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Utils;
using Core.BL;
using Core.BL.Socket;

namespace Core.DAL
{
    /// <summary>
    /// Each method here follows one pattern: check the token, hand back an already-finished task,
    /// then send the request through the shared socket client singleton.
    /// </summary>
    public class BetsManager
    {


        /// <summary>
        /// Asks the socket for live events in detail; the result of the returned task is always
        /// null, whatever the server later returns.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, long[] ids, string LangIso3)
        {
            // Cancellation is checked only before sending; once the request is sent, the token has
            // no effect and the server reply still arrives.
            token.ThrowIfCancellationRequested();
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            // The task is already complete and its result is always null; the real data comes back
            // later over the socket, so callers must not read the result or treat completion as
            // the reply arriving.
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            // The request is sent after the task is completed, so any continuation attached to the
            // returned task may run before or without the server ever answering.
            MyWebSocketClient.Instance.GetLiveEvents(timeStamp, ids, LangIso3);
            return tcs.Task;
        }


        /// <summary>
        /// Requests offline events with their extra markets; the returned task carries no payload.
        /// </summary>
        public static Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasTaskAsync(CancellationToken token, long[] eventId, long timeStamp, string LangIso3)
        {
            token.ThrowIfCancellationRequested();
            TaskCompletionSource<BasePayloadCompletedEventArgs<SportType>> tcs = new TaskCompletionSource<BasePayloadCompletedEventArgs<SportType>>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetOfflineEventsWithExtras(eventId, timeStamp, LangIso3);
            return tcs.Task;
        }

        /// <summary>
        /// Requests extra markets for the given offline events only; the answer arrives through the
        /// socket client, not through this task.
        /// </summary>
        public static Task<Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs> GetOfflineExtrasTaskAsync(CancellationToken token, long[] eventId, string LangIso3)
        {
            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetOfflineExtras(eventId, LangIso3);
            return tcs.Task;
        }

        /// <summary>
        /// Same shape as the events-with-extras request but sent as a per-event request.
        /// </summary>
        public static Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventTaskAsync(CancellationToken token, long[] eventId, long timeStamp, string LangIso3)
        {
            token.ThrowIfCancellationRequested();
            TaskCompletionSource<BasePayloadCompletedEventArgs<SportType>> tcs = new TaskCompletionSource<BasePayloadCompletedEventArgs<SportType>>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetOfflineEventsWithExtrasByEvent(eventId, timeStamp, LangIso3);
            return tcs.Task;
        }


        /// <summary>
        /// Takes a single event id, unlike the offline variants that take an array.
        /// </summary>
        public static Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveExtrasTaskAsync(CancellationToken token, long eventId, string LangIso3)
        {
            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetLiveExtras(eventId, LangIso3);
            return tcs.Task;
        }

        /// <summary>
        /// The flag and date are passed through as they stand; this method does not filter by date
        /// itself.
        /// </summary>
        public static Task<Core.BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTaskAsync(CancellationToken token, bool ShowEventsAfterDate, DateTime date, string LangIso3)
        {
            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetFutureLiveEvents(ShowEventsAfterDate, date, LangIso3);
            return tcs.Task;
        }



        internal static Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> GetTotoBetsTaskAsync(CancellationToken token, bool isBetAllowed, long productId, long userId, string langIso3)
        {

            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetTotoBets(isBetAllowed, productId, userId, langIso3);
            return tcs.Task;
        }

        internal static Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> GetTotoBetTaskAsync(CancellationToken token, long betId, string betCode, string langIso3)
        {

            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetTotoBet(betId, betCode, langIso3);
            return tcs.Task;
        }

        /// <summary>
        /// Places a pool bet. A fault thrown by the socket client surfaces to the caller as an
        /// exception from this method, not as a faulted task, because the task is completed before
        /// the call.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> TotoCheckoutTaskAsync(CancellationToken token, long userId, double sum, long[] toto1, long[] toto2, long[] toto3, long[] realselection, string userData, string langIso3, string unicId)
        {

            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            // Arguments, including the three selection arrays and the unique id, are forwarded
            // unchanged; nothing here checks for null or empty arrays.
            MyWebSocketClient.Instance.TotoCheckout(userId, sum, toto1, toto2, toto3, realselection, userData, langIso3, unicId);
            return tcs.Task;
        }

        /// <summary>
        /// Reads a user's pool bets; the result of the returned task is always null.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs> GetUserTotoBetsTaskAsync(CancellationToken token, long clientId, long userId, long allOp, long realOp, string langIso3)
        {

            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetUserTotoBets(clientId, userId, allOp, realOp, langIso3);
            return tcs.Task;
        }

        /// <summary>
        /// Reads the winnings for one bet; the result arrives through the socket client, not
        /// through this task.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> GetTotoWinTaskAsync(CancellationToken token, long clientId, long userId, long betId, string langIso3)
        {

            token.ThrowIfCancellationRequested();
            TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> tcs = new TaskCompletionSource<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs>();
            tcs.SetResult(null); // will set TaskStatus.RanToCompletion
            MyWebSocketClient.Instance.GetTotoWin(clientId, userId, betId, langIso3);
            return tcs.Task;
        }
    }
}
