using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.BL;
using Core.DL;
using System.Threading;
using System.Threading.Tasks;
using global::Core.BL.Managers;
using global::Core.DAL;
using GetSportsCompletedEventArgs = global::Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL {
    public partial class BetsManager {

        /// <summary>
        /// Each public method here passes straight through to the shared _me instance or to a
        /// static task. Awaiting it hands the caller its result or its exception.
        /// </summary>
        public static async Task<GetSportsCompletedEventArgs> GetOfflineChampionshipsTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
        {
            return await _me.GetSportsOfflineAsync(token, sportIds, LangIso3);
        }

        /// <summary>
        /// True unless a template load is running or queued. No task yet, a finished task, or a
        /// task in any other state counts as idle.
        /// </summary>
        static bool OfflineLoadIdle {
            get { return templatesTask == null || templatesTask.IsCompleted || (templatesTask.Status != TaskStatus.Running && templatesTask.Status != TaskStatus.WaitingToRun && templatesTask.Status != TaskStatus.WaitingForActivation); }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the reply test is one clause. It reloads when no
        /// templates are held, or they were loaded for another key. It also reloads when the reply
        /// passes HasOptionalAttribute and Template.ntime is 0 or below the reply's value; a null
        /// reply skips that test. With ntime 100, a value of 101 reloads and 100 does not.
        /// </summary>
        static bool NeedsReload(string key, ApiCallCompletedEventArgs reply)
        {
            return _me.templates.Count < 1 || _me.templatesKey!=key || reply != null && BaseParser.HasOptionalAttribute(reply.Reply, global::e.a(36677), typeof(long), global::e.a(36693)) && (Template.ntime == 0 || (long)reply.Reply[global::e.a(36677)] > Template.ntime);
        }

        static async Task LoadTemplateAsync(string key, ApiCallCompletedEventArgs reply)
        {
            _me.templatesKey = key;
            _me.templates.Clear();
        }

        public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsByChampTaskAsync(CancellationToken token, long[] championshipsIds, bool withExtras, string LangIso3)
        {
            return await _me.GetOfflineEventsByChampTask(token, championshipsIds, withExtras, LangIso3);
        }

        public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsBySportTaskAsync(CancellationToken token, long[] sportIds, bool withExtras, string LangIso3)
        {
            return await _me.GetOfflineEventsBySportTask(token, sportIds, withExtras, LangIso3);
        }


        public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsTaskAsync(CancellationToken token, string LangIso3)
        {
            return await _me.GetOfflineEventsTask(token, LangIso3);
        }

        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
        {
            return await GetLiveEventsBySportTask(token, sportIds, LangIso3);
        }

        /// <summary>
        /// Same as the overload above, but passes timeStamp through.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, long timeStamp, string LangIso3)
        {
            return await GetLiveEventsBySportTask(token, sportIds, timeStamp, LangIso3);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, long[] eventIds , string LangIso3)
        {
            // Takes event ids, not sport ids, and goes to GetSportsTask.
            return await GetSportsTask(token, eventIds, LangIso3);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, string LangIso3)
        {
            return await _me.GetLiveSports(token, LangIso3);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long[] ids, string LangIso3)
        {
            return await _me.GetLiveSports(token, ids, LangIso3);
        }

        /// <summary>
        /// Without ids this calls GetLiveSport, while the overload with ids calls GetLiveSports.
        /// </summary>
        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, string LangIso3)
        {
            return await _me.GetLiveSport(token, LangIso3);
        }

        /// <summary>
        /// forced defaults to false and is passed on unchanged.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, string LangIso3, bool forced=false)
        {
            return await _me.GetLiveEventsDetailed(token, timeStamp, LangIso3, forced);
        }
    }
}
