/*
 * Forwards requests for offline sports, events and extras from the business layer to the
 * data-access BetsManager, one call per method. Each method awaits the data-layer task and returns
 * its result unchanged, passing the cancellation token, identifiers and culture straight through,
 * so this class keeps no state.
 */
namespace Core.BL.Managers
{
    using Core.DAL;
    using System.Threading;
    using System.Threading.Tasks;
    using System;
    using Core.DL;

    public static partial class BetsManager
    {
        public static async Task<GetSportsCompletedEventArgs> GetSportsAsync(CancellationToken cancellationToken, long[] sports, bool rw, string culture)
        {
            return await DAL.BetsManager.GetOfflineEventsBySportTaskAsync(cancellationToken, sports, rw, culture);
        }
        public static async Task<GetExtrasCompletedEventArgs> GetExtrasAsync (CancellationToken cancellationToken, long[] events, string culture)
        {
            return await  DAL.BetsManager.GetOfflineExtrasTaskAsync(cancellationToken, events, culture);
        }
        /// <summary>
        /// No range check is made on count here, so zero or negative values reach the data layer
        /// unchanged.
        /// </summary>
        public static async Task<BasePayloadCompletedEventArgs<SportType>> GetSportsWithExtrasAsync(CancellationToken cancellationToken, long[] sports, long count, string culture)
        {
            return await DAL.BetsManager.GetOfflineEventsWithExtrasTaskAsync(cancellationToken, sports, count, culture);
        }
        public static async Task<GetSportsCompletedEventArgs> GetEventsAsync(CancellationToken cancellationToken, string culture)
        {
            return await DAL.BetsManager.GetOfflineEventsTaskAsync(cancellationToken, culture);
        }
        /// <summary>
        /// The two GetEventsWithExtrassAsync overloads differ only by count, which selects a
        /// different data-layer overload and result type.
        /// </summary>
        public static async Task<BasePayloadCompletedEventArgs<SportType>> GetEventsWithExtrassAsync(CancellationToken cancellationToken, long[] events, long count, string culture)
        {
            return await DAL.BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(cancellationToken, events, count, culture);
        }
        /// <summary>
        /// Without count, the result is a SportTypePayloadCompletedEventArgs rather than the
        /// generic SportType payload wrapper.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetEventsWithExtrassAsync(CancellationToken cancellationToken, long[] events, string culture)
        {
            return await DAL.BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(cancellationToken, events, culture);
        }
    }
}
