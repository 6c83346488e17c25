using System.Threading.Tasks;
using Core.BL;

using Core.BL.Managers;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Background refresh of the market templates for the language e, gated so that two runs
        /// can never overlap. It runs when no template is held, when the held ones are of another
        /// language, or when the reply carries a newer template version than the held one.
        /// </summary>
        private static async Task ProcessTokenResponse(string e = null, Core.DL.ApiCallCompletedEventArgs completedArgs = null)
        {
            bool entered = false;
            try
            {
                if (!OfflineLoadIdle || !NeedsReload(e, completedArgs))
                    return;
                // Waits at most 10 ms for the gate. If another refresh holds it, this call returns
                // instead of queueing.
                entered = templatesLock.Wait(10);
                if (!entered)
                    return;
                // Checks the same conditions again after the gate is taken, since they may have
                // changed during the wait.
                if (!OfflineLoadIdle || !NeedsReload(e, completedArgs))
                    return;
                // StartNew with an async lambda yields Task<Task>. Awaiting it here only hands
                // back the inner task, kept in templatesTask, which keeps running.
                templatesTask = await Task
                    .Factory
                    .StartNew(async () =>
                    {
                        await LoadTemplates(e);
                    });
                // With a nonzero ntime (templates were loaded before) the reload in templatesTask
                // is left running and is not awaited.
                if (Template.ntime != 0L)
                    return;
                await templatesTask;
            }
            catch
            {
                // A reply that cannot be read (a failed call has none) leaves the held templates
                // as they are.
            }
            finally
            {
                if (entered)
                    templatesLock.Release();
            }
        }

        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsByChampTask(
            System.Threading.CancellationToken ct, long[] lineIDs, bool IDorder, string calcBase = null)
        {
            var result = await _me.src.GetOfflineEventsByChampTask(ct, lineIDs, IDorder, calcBase);
            // The templates are brought up to date before the result is parsed into sports.
            await ProcessTokenResponse(calcBase, result);
            return await _me.ParseSports(result, false);
        }

        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsBySportTask(
          System.Threading.CancellationToken ct, long[] lineIDs, bool IDorder, string calcBase = null)
        {
            var result = await _me.src.GetOfflineEventsBySportTask(ct, lineIDs, IDorder, calcBase);
            await ProcessTokenResponse(calcBase, result);
            return await _me.ParseSports(result, false);
        }

        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsTask(
            System.Threading.CancellationToken ct, string calcBase = null)
        {
            var result = await _me.src.GetOfflineEventsTask(ct, calcBase);
            await ProcessTokenResponse(calcBase, result);
            return await _me.ParseSports(result, false);
        }
    }
}
