using System.Threading.Tasks;
using Core.BL;

using Core.BL.Managers;
using Core.DAL.BL;
using SQLite;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Background refresh, gated so that two runs can never overlap.
        /// </summary>
        private async Task AS(string e = null, Core.DL.ApiCallCompletedEventArgs completedArgs = null)
        {
            if (!d_ || !y(e, completedArgs))
                return;
            try
            {
                // Waits at most 10 ms for the gate. If another refresh holds it, this call returns
                // instead of queueing.
                if ((!um.Wait(10)))
                    return;
                // Checks the same conditions again after the gate is taken, since they may have
                // changed during the wait.
                if (!d_ || !y(e, completedArgs))
                    return;
                // StartNew with an async lambda yields Task<Task>. Awaiting it here only hands
                // back the inner task, kept in ul, which keeps running.
                ul = await Task
                    .Factory
                    .StartNew(async () =>
                    {
                        // Nothing is deleted in welcome mode or when Template.AR is set.
                        if (Template.Settings.WelcomeMode || Template.AR)
                            return;
                        if (E.l)
                        {
                            using (BetAppContext f = BetAppContext.e)
                            {
                                await f.Core.f().DeleteAllAsync<BusinessInfoData>();
                            }
                        }
                    });
                // With a nonzero ntime the inner task in ul is left running and is never awaited.
                if (Template.ntime != 0L)
                    return;
                await ul;
            }
            catch
            {
                um.Release();
            }
        }

        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsByChampTask(
            System.Threading.CancellationToken ct, long[] lineIDs, bool IDorder, string calcBase = null)
        {
            var result = await _me.src.GetOfflineEventsByChampTask(ct, lineIDs, IDorder, calcBase);
            // z prepares the result locally before m turns it into sports results.
            await z(calcBase, result);
            return await _me.m(result, null);
        }

        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsBySportTask(
          System.Threading.CancellationToken ct, long[] lineIDs, bool IDorder, string calcBase = null)
        {
            var result = await _me.src.GetOfflineEventsBySportTask(ct, lineIDs, IDorder, calcBase);
            await z(calcBase, result);
            return await _me.m(result, null);
        }

        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsTask(
            System.Threading.CancellationToken ct, string calcBase = null)
        {
            var result = await _me.src.GetOfflineEventsTask(ct, calcBase);
            await z(calcBase, result);
            return await _me.m(result, null);
        }
    }
}
