/*
 * Requests live events for a set of sport ids from the shared source, hands the response to token
 * processing, then parses it into sports results.
 */
using Core.BL;
using static Core.BL.SportEvent;
using System;
using System.Threading;
using System.Threading.Tasks;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    /// <summary>
    /// WebSockets payload data parser implementation
    /// </summary>
    public partial class BetsManager
    {
        #region GetSportsCompletedEventArgs
        public static async Task<GetSportsCompletedEventArgs> GetSportsTask(CancellationToken cancellationToken, long[] sportIds, string token)
        {
            var resp = await _me.src.GetLiveEventsTask(cancellationToken, sportIds, token);

            // Runs before parsing, as in the live-event loaders; the sports overload without ids
            // skips this step.
            await ProcessTokenResponse(token, resp);

            return await _me.ParseSports(resp, true);
        }

        #endregion
    }
}
