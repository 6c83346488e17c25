using System;
using fastJSON;
using System.Threading.Tasks;
using System.Threading;
using Core.DAL;
using Core.BL.Managers;
using Core.DL;

using Core.BL;
using System.Linq.Expressions;

namespace Core.BL.Managers
{
    #region Totalizator

    /// <summary>
    /// Contains logic for place and check totalizator's bets (Toto).
    /// </summary>
    public static partial class BetsManager
    {
        #region Sports


        #endregion

        #region Live events



        /// <summary>
        /// Live events in detail, for all sports
        /// </summary>
        public static Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, string LangIso3)
        {
            return DAL.BetsManager.GetLiveEventsDetailedTaskAsync(token, LangIso3);
        }

        /// <summary>
        /// forced is optional and defaults to false. Callers that omit it get the non-forced
        /// request with the same timestamp.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, string LangIso3, bool forced = false)
        {
            // method to info about live events since timestamp
            return DAL.BetsManager.GetLiveEventsDetailedTaskAsync(token, timeStamp, LangIso3, forced);
        }

        /// <summary>
        /// Unlike the single-timestamp overload above, this one has no forced parameter, so it
        /// always calls without it.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, long[] ids, string LangIso3)
        {
            // method to info about live event by ids
            return DAL.BetsManager.GetLiveEventsDetailedTaskAsync(token, timeStamp, ids, LangIso3);
        }
        #endregion

        #region Future events (live + not yet started)

        /// <summary>
        /// Live events and events that are not yet started
        /// </summary>
        /// <param name="showEventsAfterDate">if set to <c>true</c> -> show events after specified date; <c>false</c> -> before specified date and all live events.</param>
        public static Task<GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTaskAsync(CancellationToken token, bool showEventsAfterDate, DateTime date, string LangIso3)
        {
            // Which events come back depends on showEventsAfterDate, as stated on this method's
            // doc comment, and the date is passed on as given, with no time zone conversion here.
            return DAL.BetsManager.GetFutureLiveEventsTaskAsync(token, showEventsAfterDate, date, LangIso3);
        }
        #endregion

        #region Toto list

        /// <summary>
        /// The list of draws, through GetTotoListAsync, which checks the segment first
        /// </summary>
        public static Task<GetTotoListCompletedEventArgs> GetTotoListTaskAsync(CancellationToken token, bool archive, long page, long perPage, string LangIso3)
        {
            // archive, page and perPage go straight to GetTotoListAsync without range checks, so
            // zero or negative paging values are handled only by that call.
            return GetTotoListAsync(token, archive, page, perPage, LangIso3);
        }

        /// <summary>
        /// The coupon of one draw, through GetTotoListAsync, which checks the segment first
        /// </summary>
        public static Task<GetTotoListCompletedEventArgs> GetTotoBetsListTaskAsync(CancellationToken token, long Id, string authToken, string LangIso3)
        {
            // The result type is shared with GetTotoListTaskAsync, so callers read bets of one
            // draw through the same args type as the draw list.
            return GetTotoListAsync(token, Id, authToken, LangIso3);
        }

        #region checkout toto bets

        /// <summary>
        /// Places a pool bet, through TotoCheckoutAsync, which checks the segment first
        /// </summary>
        public static Task<TotoCheckoutCompletedEventArgs> CheckoutTotoTaskAsync(CancellationToken token, long Id, double sum, long[] evts, long[] win_first, long[] draw, long[] win_second, string authToken, string hash, string langIso3)
        {
            // evts, win_first, draw and win_second are passed on as separate arrays, in the same
            // order as they appear in the parameter list. This method does not check that they
            // match in length or content.
            return TotoCheckoutAsync(token, Id, sum, evts, win_first, draw, win_second, authToken, hash, langIso3);
        }

        #endregion

        /// <summary>
        /// The user's bets of one draw, through GetTotoBetsAsync, which checks the segment first
        /// </summary>
        public static Task<GetTotoBetsCompletedEventArgs> GetTotoBetsTaskAsync(CancellationToken token, long Id, long WinCount, long page, long perPage, string LangIso3)
        {
            // WinCount is passed on unchanged along with the draw Id and the paging values.
            return GetTotoBetsAsync(token, Id, WinCount, page, perPage, LangIso3);
        }

        /// <summary>
        /// The winning bets of one draw
        /// </summary>
        public static Task<GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsTaskAsync(CancellationToken token, long Id, long page, long perPage, string LangIso3)
        {
            // A separate result type for winning bets.
            return DAL.BetsManager.GetTotoWinTaskAsync(token, Id, page, perPage, LangIso3);
        }

        #endregion
    }
    #endregion
}
