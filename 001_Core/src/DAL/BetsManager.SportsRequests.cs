using System;
using System.Dynamic;
using System.Threading;
using Core.DL;
using System.Timers;
using System.Threading.Tasks;
using Core.BL;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        #region Members


        /// <summary>
        /// Gets the supported sports asynchronous.
        /// </summary>
        /// <returns>The supported sports asynchronous.</returns>
        /// <param name="token">Token.</param>
        public async Task<GetSportsCompletedEventArgs> GetSportsOfflineAsync(CancellationToken token, string comp)
        {

            // The inner await finishes fetching the raw offline reply from src before the outer
            // call converts it, so a cancelled token stops the fetch and no conversion runs.
            return await _me.ParseSports(await _me.src.GetOfflineSportsTask(token, comp), false);

        }
        public async Task<GetSportsCompletedEventArgs> GetSportsLiveAsync(CancellationToken token, string comp)
        {

            // Live replies are parsed as the offline ones, with the live flag set.
            return await _me.ParseSports(await _me.src.GetLiveSportsTask(token, comp), true);

        }
        public async Task<GetSportsCompletedEventArgs> GetSportsOfflineAsync(CancellationToken token, long[] dates, string comp)
        {

            // This overload fetches championships for the given dates, yet it still returns
            // sports-shaped event args.
            return await _me.ParseSports(await _me.src.GetOfflineChampionshipsTask(token, dates, comp), false);
        }
        #endregion

    }
}
