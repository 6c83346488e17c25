/*
 * Wraps four betting queries so that each awaits a raw ApiCallCompletedEventArgs from a matching
 * src task method and then awaits its conversion into a business-layer event-args type. Within
 * each method the calls run in sequence: the request completes before its result is converted, and
 * the converted result is returned unchanged. Only the future-live-events query adds a step
 * between the two, processing the response for the organization.
 */
using System;
using System.Threading.Tasks;
using Core.DL;
using Core.BL;
using System.Threading;
using Core.BL.Managers;
using static Core.BL.SportEvent;
using BLBetsManager = Core.BL.Managers.BetsManager;

namespace Core.DAL
{
    public partial class BetsManager
    {
        public async Task<BLBetsManager.GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEvents(
            CancellationToken token, 
            bool isCurrentState, 
            DateTime dt, 
            string organizationERPCode)
        {
            // The cancellation token is passed only to the request; the later processing and
            // conversion receive no token, so cancelling after the request returns does not stop
            // them.
            ApiCallCompletedEventArgs args = await _me.src.GetFutureLiveEventsTask(token, isCurrentState, dt, organizationERPCode);
            // The templates are brought up to date before the events' odds are parsed.
            await ProcessTokenResponse(organizationERPCode, args);
            BLBetsManager.GetFutureLiveEventsCompletedEventArgs res = await _me.FutureLiveEventsNotificationHandler(args);

            return res;
        }

        /// <summary>
        /// skipTo and take are forwarded to the request unchanged, so no paging range is checked or
        /// applied here.
        /// </summary>
        public async Task<BLBetsManager.GetTotoListCompletedEventArgs> GetTotoList(CancellationToken token, bool isTotoWin, long skipTo, long take, string organizationERPCode)
        {
            ApiCallCompletedEventArgs args = await _me.src.GetTotoListTask(token, isTotoWin, skipTo, take, organizationERPCode);
            BLBetsManager.GetTotoListCompletedEventArgs res = await _me.GetTotoListAsync(args);

            return res;
        }

        /// <summary>
        /// Gives back the same result type as GetTotoList, but its conversion is done by
        /// _me.CorrectTotoListHandlerAsync.
        /// </summary>
        public async Task<BLBetsManager.GetTotoListCompletedEventArgs> GetTotoBetsList(CancellationToken token, long totoWinId, string organizationERPCode, string playerLogin)
        {
            ApiCallCompletedEventArgs args = await _me.src.GetTotoBetsListTask(token, totoWinId, organizationERPCode, playerLogin);
            BLBetsManager.GetTotoListCompletedEventArgs res = await _me.CorrectTotoListHandlerAsync(args);

            return res;
        }

        /// <summary>
        /// The three stage-9 arrays and the stage-X array are forwarded in this order with no
        /// length or null check here, and the amount and session id also pass straight through.
        /// </summary>
        public async Task<BLBetsManager.TotoCheckoutCompletedEventArgs> TotoCheckout(
            CancellationToken token,
            long totoWinId,
            double amount,
            long[] eventIdStage9Bets,
            long[] marketIdStage9Bets,
            long[] outcomeIdStage9Bets,
            long[] outcomeIdStageXBets,
            string organizationErpCode,
            string playerLogin,
            string sessionId)
        {
            ApiCallCompletedEventArgs args = await _me.src.TotoCheckoutTask(token, totoWinId, amount, eventIdStage9Bets, marketIdStage9Bets, outcomeIdStage9Bets, outcomeIdStageXBets, organizationErpCode, playerLogin, sessionId);
            BLBetsManager.TotoCheckoutCompletedEventArgs res = await _me.TotoCheckout(args);

            return res;
        }
    }
}
