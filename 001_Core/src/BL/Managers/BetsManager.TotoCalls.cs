/*
 * Puts a segment check in front of the data-layer Toto calls of the static partial BetsManager.
 * Each method asks SegmentsManager whether the Toto section is allowed. If it is not, the method
 * returns a completed-event result that carries a BL ForbiddenSection CallError and an empty, null
 * or zero payload. Otherwise it awaits the matching Core.DAL.BetsManager task and returns that
 * result unchanged. No state is kept here: the cancellation token and the session values go
 * straight to the data layer.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Core.DL;
using Core.DAL;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        #region Events
        /// <summary>
        /// Every Toto entry point checks the segment first, so a user whose segment lacks the Toto
        /// section never reaches the data layer and gets a BL ForbiddenSection error instead of a network call.
        /// </summary>
        public static async Task<GetTotoListCompletedEventArgs> GetTotoListAsync(CancellationToken cancellationToken, long memberId, string sessionToken, string cookie)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                // The denial has a null payload and a zero numeric field, so callers must read the
                // CallError before they use the result.
                return new GetTotoListCompletedEventArgs(null, 0L, new CallError(CallError.ErrorTypes.BL,(long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }

            // The name is fully qualified because this BL class is also called BetsManager, and an
            // unqualified call would bind to this class instead of the data layer.
            return await Core.DAL.BetsManager.GetTotoBetTaskAsync(cancellationToken, memberId, sessionToken, cookie);
        }

        public static async Task<TotoCheckoutCompletedEventArgs> TotoCheckoutAsync(CancellationToken cancellationToken, long memberId, double amount, long[] matchIds, long[] picks, long[] final16Ids, long[] final16Teams, string currency, string sessionToken, string cookie)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                // A checkout denial reports Status.GeneralError with an empty string, so code that
                // branches only on status sees a general failure; the ForbiddenSection code is
                // found only in the CallError.
                return new TotoCheckoutCompletedEventArgs(TotoCheckoutCompletedEventArgs.Status.GeneralError, "", new CallError(CallError.ErrorTypes.BL,(long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }

            return await Core.DAL.BetsManager.TotoCheckoutTaskAsync(cancellationToken, memberId, amount, matchIds, picks, final16Ids, final16Teams, currency, sessionToken, cookie);
        }

        public static async Task<GetTotoBetsCompletedEventArgs> GetTotoBetsAsync(CancellationToken cancellationToken, long memberId, long pageIndex, long pageSize, long customerID, string sessionToken)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                return new GetTotoBetsCompletedEventArgs(0L, 0L, null, new CallError(CallError.ErrorTypes.BL,(long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }
            // pageIndex, pageSize and customerID are passed on as they are, and no paging bounds
            // are checked at this layer.
            return await Core.DAL.BetsManager.GetUserTotoBetsTaskAsync(cancellationToken, memberId, pageIndex, pageSize, customerID, sessionToken);
        }

        public static async Task<GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsAsync(CancellationToken cancellationToken, long memberId, long closingtotoId, long pageIndex, long pageSize, string sessionToken)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                // As with the other denials, the numeric field is zero and the list is null, so
                // only the CallError tells this apart from an empty page.
                return new GetTotoWinBetsCompletedEventArgs(0L, null, new CallError(CallError.ErrorTypes.BL,(long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }
            return await Core.DAL.BetsManager.GetTotoWinTaskAsync(cancellationToken, closingtotoId, pageIndex, pageSize, sessionToken);
        }

        #endregion
    }
}
