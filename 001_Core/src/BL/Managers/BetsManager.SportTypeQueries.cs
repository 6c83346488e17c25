/*
 * Business-layer entry points for sports, sport-type, future-live and Toto queries, each awaiting
 * the matching DAL.BetsManager call and returning its event-args result unchanged. Only the Toto
 * query adds logic: a section permission check that can end the call before any data access.
 */
using Core.DAL;
using Core.DL;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        #region Get Sports

        /// <summary>
        /// Nothing is validated or cached here, so errors and cancellation come from the DAL call.
        /// </summary>
        public static async Task<GetSportsCompletedEventArgs> GetSportsAsync(CancellationToken cancellationToken, string languageCode)
        {
            var getSportsData = await DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, languageCode);
            return getSportsData;
        }
        #endregion

        #region Get Sport Type (payload)

        /// <summary>
        /// forceRefresh is passed through untouched, and its effect is decided in the DAL.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetSportTypeAsync(CancellationToken cancellationToken, long eventType, string languageCode, bool forceRefresh)
        {
            var getLiveEventsDetailed = await DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, eventType, languageCode, forceRefresh);
            return getLiveEventsDetailed;
        }

        /// <summary>
        /// This overload narrows the request to the given event group ids and takes no refresh
        /// flag.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetSportTypeAsync(CancellationToken cancellationToken, long eventType, long[] eventGroupIds, string languageCode)
        {
            var getLiveEventsDetailed = await DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, eventType, eventGroupIds, languageCode);
            return getLiveEventsDetailed;
        }
        #endregion

        #region Get Future Live Events

        /// <summary>
        /// utcFromDate is forwarded as given, without any time zone conversion here.
        /// </summary>
        public static async Task<GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsAsync(CancellationToken cancellationToken, bool forceRefresh, DateTime utcFromDate, string languageCode)
        {
            var futureLiveEvents = await DAL.BetsManager.GetFutureLiveEventsTaskAsync(cancellationToken, forceRefresh, utcFromDate, languageCode);
            return futureLiveEvents;
        }
        #endregion

        #region Get Toto List

        public static async Task<GetTotoListCompletedEventArgs> GetTotoListAsync(CancellationToken cancellationToken, bool forceRefresh, long competitionId, long eventTypeId, string languageCode)
        {
            // When Toto is forbidden, the DAL is never called: callers get args built with null
            // and 0 and a BL ForbiddenSection error, not an exception.
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
                return new GetTotoListCompletedEventArgs(null, 0, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ForbiddenSection, null, null, null, null));

            var getTotoListData = await DAL.BetsManager.GetTotoBetsTaskAsync(cancellationToken, forceRefresh, competitionId, eventTypeId, languageCode);
            return getTotoListData;
        }
        #endregion
    }
}
