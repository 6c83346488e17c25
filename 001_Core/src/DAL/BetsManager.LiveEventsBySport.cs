using System;
using System.Collections.Generic;
using System.Threading;
using Core.BL;
using Core.DL;
using fastJSON;
using WebSocket4Net;
using System.Threading.Tasks;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    /// <summary>
    /// Manager Class for work with the web sockets connection.
    /// </summary>
    public partial class BetsManager
    {
        #region .Data

        /// <summary>
        /// Loads "Self-match" data - assosiated with corresponding Main Window List Item presenter by specified token only events [SportId, CountryId, LeagueId, EventId] time related.<br/>
        /// Initial call on several panels
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="token">Token of presenter</param>
        /// <returns></returns>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTask(CancellationToken cancellationToken, long[] eventIDs, string token)
        {

            // The response goes through ProcessTokenResponse before parsing, so the token's state
            // is updated even if parsing later fails.
            var resp = await _me.src.GetLiveEventsBySportTask(cancellationToken, eventIDs, token);

            await ProcessTokenResponse(token, resp);

            return await _me.ParsePayloadLiveEventsDetailed(resp, true);
        }

        /// <summary>
        /// Loads "Partner-match" data (sport, league, country) - usefull to update data that would never be updated in the “Self-match” subscription token.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="sportTypes">[SportId1, SportId2, ...]. SportId =0 - all Sports</param>
        /// Call this to update Leagues, countries by sport at once
        /// <returns></returns>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTask(CancellationToken cancellationToken, long[] sportTypes, long sportId, string token )
        {
            var resp = await _me.src.GetLiveEventsBySportTask(cancellationToken, sportTypes, sportId,token);

            // When the first response cannot be applied as a delta, the same request is repeated
            // with sportId 0 to fetch a full snapshot instead.
            if (BaseParser.IsSnapshotRequestNedded(resp))
            {
                // Call snapshot and return points data only.
                resp = await _me.src.GetLiveEventsBySportTask(cancellationToken, sportTypes, 0L, token);

                // The snapshot response is processed for the token before parsing, the same order
                // as the normal path below.
                await ProcessTokenResponse(token, resp);

                // A snapshot is always parsed as complete data, so true is passed regardless of
                // the sportId the caller asked for.
                return await _me.ParsePayloadLiveEventsDetailed(resp, true);
            }

            await ProcessTokenResponse(token, resp);

            // Only a request for sportId 0 (all sports) is treated as complete data; a single
            // sport's response is parsed as partial.
            return await _me.ParsePayloadLiveEventsDetailed(resp, sportId == 0L);
        }
        #endregion

        #region GetSportsTask
        /// <summary>
        /// Create subscription for Sports tree list
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task<GetSportsCompletedEventArgs> GetSportsTask(CancellationToken cancellationToken, string token )
        {
            // A list holding only 0 asks for all sports; unlike the other loaders, this response
            // is not passed through ProcessTokenResponse.
            var resp = await _me.src.GetLiveEventsTask(cancellationToken, new long[] { 0 }, token);

             return await _me.ParseSports(resp, true);

        }

        #endregion
    }
}
