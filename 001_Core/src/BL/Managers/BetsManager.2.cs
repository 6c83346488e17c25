using System;
using fastJSON;
using System.Threading.Tasks;
using System.Threading;
using Core.DAL;
using Core.BL.Managers;
using Core.DL;

using Core.BL;
using System.Linq.Expressions;
using TimeZoneManager;

namespace Core.BL.Managers
{
    #region Totalizator

    /// <summary>
    /// Contains logic for place and check totalizator's bets (Toto).
    /// </summary>
    public static partial class BetsManager
    {
        #region Sports
        /// <summary>
        /// created task for continuation processing in current GetLiveEventsBySport() method
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
        {
            // Each wrapper in this class follows one pattern: create a TaskCompletionSource, start
            // the callback-style request, and complete the task from the callback. The returned
            // task completes only when the callback runs, so a request that never calls back
            // leaves the awaiting caller waiting forever.
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            // method to get live and future games(and related info) for specific sports
            GetLiveEventsBySportAsync(token, sportIds, LangIso3, (s, ie) =>
            {
                // The cast uses "as", so e is null when the callback hands over args of another
                // type. With no error, that null then becomes the task's result rather than an
                // exception.
                SportTypePayloadCompletedEventArgs e = ie as SportTypePayloadCompletedEventArgs;
                // Success and failure are decided only by Error. A non-null Error faults the task,
                // so awaiting it throws that exception; any payload in the same args is dropped.
                if (ie.Error == null)
                    tcs.TrySetResult(e);
                else
                    tcs.TrySetException(ie.Error);
            });
            // The task is returned before the request finishes. If the callback runs
            // synchronously, the task is already complete here, which await handles the same way.
            return tcs.Task;
        }

        /// <summary>
        /// This overload adds a timestamp, so the request covers changes since that point and not
        /// the full set of events for the sports.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, long timeStamp, string LangIso3)
        {
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            // method to get live and future games(and related info) for specific sports and timestamp
            GetLiveEventsBySportAsync(token, sportIds, timeStamp, LangIso3, (s, ie) =>
            {
                // As in the overload above, a callback argument of another type yields a null
                // result instead of a fault.
                SportTypePayloadCompletedEventArgs e = ie as SportTypePayloadCompletedEventArgs;
                // TrySetResult and TrySetException are used instead of SetResult and SetException,
                // so a second callback call is ignored instead of throwing
                // InvalidOperationException.
                if (ie.Error == null)
                    tcs.TrySetResult(e);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        #endregion

        #region Live events
        /// <summary>
        /// created task for continuation processing in current GetLiveEvents() method
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, string LangIso3)
        {
            // The token goes only to GetLiveEventsAsync. This method never registers it on the
            // task, so the task gets no cancelled state from here; any cancellation has to come
            // through Error in the callback.
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            // method to get live and future games(and related info) for all games
            GetLiveEventsAsync(token, LangIso3, (s, ie) =>
            {
                // No cast is needed here, because the callback args already have the task's result
                // type.
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        /// <summary>
        /// This overload narrows the request to the given event ids. The array is passed on
        /// unchanged, so null or empty input is left to GetLiveEventsAsync.
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, long[] eventIds, string LangIso3)
        {
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            GetLiveEventsAsync(token, eventIds, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        /// <summary>
        /// This returns the detailed form for several ids, with the same callback-to-task mapping
        /// as the list methods.
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long[] ids, string LangIso3)
        {
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            // method to info about live event by multiple ids
            GetLiveEventsDetailedAsync(token, ids, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        /// <summary>
        /// created task for continuation processing in current GetLiveEventsDetailed() method
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, string LangIso3)
        {
            TaskCompletionSource<GetSportsCompletedEventArgs> tcs = new TaskCompletionSource<GetSportsCompletedEventArgs>();
            // method to info about live events
            GetLiveEventsDetailedAsync(token, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        /// <summary>
        /// forced is optional and defaults to false. Callers that omit it get the non-forced
        /// request with the same timestamp.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, string LangIso3, bool forced = false)
        {
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            // method to info about live events since timestamp
            GetLiveEventsDetailedAsync(token, timeStamp, LangIso3, forced, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        /// <summary>
        /// Unlike the single-timestamp overload above, this one has no forced parameter, so it
        /// always calls without it.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, long[] ids, string LangIso3)
        {
            TaskCompletionSource<SportTypePayloadCompletedEventArgs> tcs = new TaskCompletionSource<SportTypePayloadCompletedEventArgs>();
            // method to info about live event by ids
            GetLiveEventsDetailedAsync(token, timeStamp, ids, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }
        #endregion

        #region Future events (live + not yet started)

        /// <summary>
        /// created task for continuation processing in current GetFutureLiveEvents() method
        /// </summary>
        /// <param name="showEventsAfterDate">if set to <c>true</c> -> show events after specified date; <c>false</c> -> before specified date and all live events.</param>
        public static Task<GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTaskAsync(CancellationToken token, bool showEventsAfterDate, DateTime date, string LangIso3)
        {
            // Which events come back depends on showEventsAfterDate, as stated on this method's
            // doc comment, and the date is passed on as given, with no time zone conversion here.
            TaskCompletionSource<GetFutureLiveEventsCompletedEventArgs> tcs = new TaskCompletionSource<GetFutureLiveEventsCompletedEventArgs>();

            // Gets live events and events that are not yet started depending of date parameter
            GetFutureLiveEventsAsync(token, showEventsAfterDate, date, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }
        #endregion

        #region Toto list

        /// <summary>
        /// created task for continuation processing in current GetTotoList() method
        /// </summary>
        public static Task<GetTotoListCompletedEventArgs> GetTotoListTaskAsync(CancellationToken token, bool archive, long page, long perPage, string LangIso3)
        {
            // archive, page and perPage go straight to GetTotoListAsync without range checks, so
            // zero or negative paging values are handled only by that call.
            TaskCompletionSource<GetTotoListCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoListCompletedEventArgs>();
            GetTotoListAsync(token, archive, page, perPage, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        /// <summary>
        /// created task for continuation processing in current GetTotoBetsList() method
        /// </summary>
        public static Task<GetTotoListCompletedEventArgs> GetTotoBetsListTaskAsync(CancellationToken token, long Id, string authToken, string LangIso3)
        {
            // The result type is shared with GetTotoListTaskAsync, so callers read bets of one
            // draw through the same args type as the draw list.
            TaskCompletionSource<GetTotoListCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoListCompletedEventArgs>();
            GetTotoBetsListAsync(token, Id, authToken, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        #region checkout toto bets

        /// <summary>
        /// created task for continuation processing in current CheckoutToto() method
        /// </summary>
        public static Task<TotoCheckoutCompletedEventArgs> CheckoutTotoTaskAsync(CancellationToken token, long Id, double sum, long[] evts, long[] win_first, long[] draw, long[] win_second, string authToken, string hash, string langIso3)
        {
            // evts, win_first, draw and win_second are passed on as separate arrays, in the same
            // order as they appear in the parameter list. This method does not check that they
            // match in length or content.
            TaskCompletionSource<TotoCheckoutCompletedEventArgs> tcs = new TaskCompletionSource<TotoCheckoutCompletedEventArgs>();
            CheckoutTotoAsync(token, Id, sum, evts, win_first, draw, win_second, authToken, hash, langIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        #endregion

        /// <summary>
        /// created task for continuation processing in current GetTotoBets() method
        /// </summary>
        public static Task<GetTotoBetsCompletedEventArgs> GetTotoBetsTaskAsync(CancellationToken token, long Id, long WinCount, long page, long perPage, string LangIso3)
        {
            // WinCount is passed on unchanged along with the draw Id and the paging values.
            TaskCompletionSource<GetTotoBetsCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoBetsCompletedEventArgs>();
            GetTotoBetsAsync(token, Id, WinCount, page, perPage, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        /// <summary>
        /// created task for continuation processing in current GetTotoWinBetsAsync() method
        /// </summary>
        public static Task<GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsTaskAsync(CancellationToken token, long Id, long page, long perPage, string LangIso3)
        {
            // Same callback-to-task pattern as GetTotoBetsTaskAsync, but with a separate result
            // type for winning bets.
            TaskCompletionSource<GetTotoWinBetsCompletedEventArgs> tcs = new TaskCompletionSource<GetTotoWinBetsCompletedEventArgs>();
            GetTotoWinBetsAsync(token, Id, page, perPage, LangIso3, (s, ie) =>
            {
                if (ie.Error == null)
                    tcs.TrySetResult(ie);
                else
                    tcs.TrySetException(ie.Error);
            });
            return tcs.Task;
        }

        #endregion
    }
    #endregion
}
