#pragma warning disable 1591

using System;
using System.Runtime;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DAL
{
    /// <summary>
    /// Each method here hands the request to the method of this manager that makes it through the
    /// BetsSource and parses its reply.
    /// </summary>
    public partial class BetsManager
    {


        /// <summary>
        /// Live events in detail since the timestamp (a modifyDate; 0 for all), for the given event
        /// ids.
        /// </summary>
        public static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, long[] ids, string LangIso3)
        {
            return _me.GetLiveEventsDetailed(token, timeStamp, ids, LangIso3);
        }


        /// <summary>
        /// Requests offline events with their extra markets.
        /// </summary>
        public static Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasTaskAsync(CancellationToken token, long[] eventId, long timeStamp, string LangIso3)
        {
            return GetOfflineEventsWithExtrasAsync(token, eventId, timeStamp, LangIso3);
        }

        /// <summary>
        /// Requests extra markets for the given offline events only.
        /// </summary>
        public static Task<Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs> GetOfflineExtrasTaskAsync(CancellationToken token, long[] eventId, string LangIso3)
        {
            return _me.GetOfflineExtras(token, eventId, LangIso3);
        }

        /// <summary>
        /// Same shape as the events-with-extras request but sent as a per-event request.
        /// </summary>
        public static Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventTaskAsync(CancellationToken token, long[] eventId, long timeStamp, string LangIso3)
        {
            return GetOfflineEventsWithExtrasByEventAsync(token, eventId, timeStamp, LangIso3);
        }

        /// <summary>
        /// Without a timestamp: the whole events, as the payload the live screens merge.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetOfflineEventsWithExtrasByEventTaskAsync(CancellationToken token, long[] eventId, string LangIso3)
        {
            return await GetOfflineEventsWithExtrasByEventAsync(token, eventId, 0L, LangIso3) as SportTypePayloadCompletedEventArgs;
        }


        /// <summary>
        /// Takes a single event id, unlike the offline variants that take an array.
        /// </summary>
        public static Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveExtrasTaskAsync(CancellationToken token, long eventId, string LangIso3)
        {
            return GetLiveExtrasAsync(token, eventId, LangIso3);
        }

        /// <summary>
        /// The flag and date are passed through as they stand; this method does not filter by date
        /// itself.
        /// </summary>
        public static Task<Core.BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTaskAsync(CancellationToken token, bool ShowEventsAfterDate, DateTime date, string LangIso3)
        {
            return _me.GetFutureLiveEvents(token, ShowEventsAfterDate, date, LangIso3);
        }



        /// <summary>
        /// The list of draws: the archive one or the current one, by page.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> GetTotoBetsTaskAsync(CancellationToken token, bool isBetAllowed, long productId, long userId, string langIso3)
        {
            return _me.GetTotoList(token, isBetAllowed, productId, userId, langIso3);
        }

        /// <summary>
        /// The coupon of one draw.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> GetTotoBetTaskAsync(CancellationToken token, long betId, string betCode, string langIso3)
        {
            return _me.GetTotoBetsList(token, betId, betCode, langIso3);
        }

        /// <summary>
        /// Places a pool bet.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> TotoCheckoutTaskAsync(CancellationToken token, long userId, double sum, long[] toto1, long[] toto2, long[] toto3, long[] realselection, string userData, string langIso3, string unicId)
        {
            // Arguments, including the three selection arrays and the unique id, are forwarded
            // unchanged; nothing here checks for null or empty arrays.
            return _me.TotoCheckout(token, userId, sum, toto1, toto2, toto3, realselection, userData, langIso3, unicId);
        }

        /// <summary>
        /// Reads a user's pool bets.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs> GetUserTotoBetsTaskAsync(CancellationToken token, long clientId, long userId, long allOp, long realOp, string langIso3)
        {
            return _me.GetTotoBets(token, clientId, userId, allOp, realOp, langIso3);
        }

        /// <summary>
        /// Reads the winning bets of one draw.
        /// </summary>
        internal static Task<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> GetTotoWinTaskAsync(CancellationToken token, long clientId, long userId, long betId, string langIso3)
        {
            return _me.GetTotoWinBets(token, clientId, userId, betId, langIso3);
        }
    }
}
