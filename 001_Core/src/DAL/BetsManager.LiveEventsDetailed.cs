/*
 * Fetches live-event data in two overloads, plus offline extras. Each awaits a request task,
 * passes the response and sGroupData to ProcessTokenResponse, and only then parses it. For live
 * events, when BaseParser.IsSnapshotRequestNedded flags the first response, the request is
 * repeated with a count of 0 and the repeat is parsed with true as the second argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Core.BL;
using Core.DAL;
using Core.DL;

namespace Core.DAL
{
	public partial class BetsManager
	{
		
		#region .GetLiveEventsDetailed
		/// <summary>
		/// The same cancelToken goes to both requests. With no snapshot request, the parse flag
		/// tracks the caller's count: 50 gives false and 0 gives true.
		/// </summary>
		public async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailed(CancellationToken cancelToken, long nMaxGameItems, string sGroupData, bool bPreMatch)
		{
            ApiCallCompletedEventArgs apiCallCompletedEventArgs = await _me.src.GetLiveEventsDetailedTask(cancelToken, nMaxGameItems, sGroupData, bPreMatch);
			SportTypePayloadCompletedEventArgs result;
			if (BaseParser.IsSnapshotRequestNedded(apiCallCompletedEventArgs))
			{
                // The service asked for a snapshot, so the first response is dropped (not parsed)
                // and the call is repeated with 0 items to fetch the full state.
                ApiCallCompletedEventArgs apiCallCompletedEventArgs2 = await _me.src.GetLiveEventsDetailedTask(cancelToken, 0L, sGroupData, bPreMatch);
				// The templates are brought up to date for the language before the response is
				// parsed.
				await BetsManager.ProcessTokenResponse(sGroupData, apiCallCompletedEventArgs2);
				SportTypePayloadCompletedEventArgs sportTypePayloadCompletedEventArgs = await _me.ParsePayloadLiveEventsDetailed(apiCallCompletedEventArgs2, true);
				result = sportTypePayloadCompletedEventArgs;
			}
			else
			{
				await BetsManager.ProcessTokenResponse(sGroupData, apiCallCompletedEventArgs);
                // A caller count of 0 gives the same parse flag, true, as the snapshot path, which
                // always asks with 0.
                SportTypePayloadCompletedEventArgs sportTypePayloadCompletedEventArgs2 = await _me.ParsePayloadLiveEventsDetailed(apiCallCompletedEventArgs, nMaxGameItems == 0L);
				result = sportTypePayloadCompletedEventArgs2;
			}
			return result;
		}
		#endregion

		#region .GetLiveEventsDetailed
        /// <summary>
        /// Same flow as the overload above, but actionProviderSpecialTypeIds goes into the request,
        /// and the request's last argument is always false.
        /// </summary>
        public async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailed(CancellationToken cancelToken, long nMaxGameItems, long[] actionProviderSpecialTypeIds, string sGroupData)
		{
            ApiCallCompletedEventArgs apiCallCompletedEventArgs = await _me.src.GetLiveEventsDetailedTask(cancelToken, nMaxGameItems, actionProviderSpecialTypeIds, sGroupData, false);
			SportTypePayloadCompletedEventArgs result;
			if (BaseParser.IsSnapshotRequestNedded(apiCallCompletedEventArgs))
			{
                // The retry keeps the same ids and group data and changes only the count to 0.
                ApiCallCompletedEventArgs apiCallCompletedEventArgs2 = await _me.src.GetLiveEventsDetailedTask(cancelToken, 0L, actionProviderSpecialTypeIds, sGroupData, false);
				await BetsManager.ProcessTokenResponse(sGroupData, apiCallCompletedEventArgs2);
				SportTypePayloadCompletedEventArgs sportTypePayloadCompletedEventArgs = await _me.ParsePayloadLiveEventsDetailed(apiCallCompletedEventArgs2, true);
				result = sportTypePayloadCompletedEventArgs;
			}
			else
			{
				// ProcessTokenResponse is awaited before the parse here too, so the parser sees
				// up-to-date templates.
				await BetsManager.ProcessTokenResponse(sGroupData, apiCallCompletedEventArgs);
                SportTypePayloadCompletedEventArgs sportTypePayloadCompletedEventArgs2 = await _me.ParsePayloadLiveEventsDetailed(apiCallCompletedEventArgs, nMaxGameItems == 0L);
				result = sportTypePayloadCompletedEventArgs2;
			}
			return result;
		}
		#endregion
		#region .GetOfflineExtras
        /// <summary>
        /// Extras have no snapshot retry; the templates are brought up to date, then the single
        /// response is parsed.
        /// </summary>
        public async Task<Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs> GetOfflineExtras(CancellationToken cancelToken, long[] actionTypeGameIds, string sGroupData)
		{
            // Unlike the live-event methods, this response is not checked with
            // IsSnapshotRequestNedded and goes straight to ProcessTokenResponse.
            ApiCallCompletedEventArgs apiCallCompletedEventArgs = await _me.src.GetOfflineExtrasTask(cancelToken, actionTypeGameIds, sGroupData);
			await BetsManager.ProcessTokenResponse(sGroupData, apiCallCompletedEventArgs);
            // GetExtras builds the result from the same response that ProcessTokenResponse was
            // given.
            Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs result = await _me.GetExtras(apiCallCompletedEventArgs);
			return result;
		}
		#endregion
	}
}
