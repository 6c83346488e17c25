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

        public static async Task<GetSportsCompletedEventArgs> GetOfflineChampionshipsTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
        {
            var rs=new GetSportsCompletedEventArgs(){Betline=new Betline(){SportTypes=new List<SportType>()}};
            bool forceLoad = false;
            while (!forceLoad)
            {
                while (!OfflineLoadIdle) await Task.Delay(100, token); //hard lock here, until previous offline load is completed....
                forceLoad = true;
            }
            //do the work here, update cache if needed, aggregate and give it out
            //also, if ANY thread has the cached offline - give that back
            string key = string.Format("OfflineEvents:{0}:{1}", LangIso3, string.Join(",", sportIds)); //sport only
            //check local template cache first
            if( _me==null ) _me=new BetsManager();
            if (!NeedsReload(key, null))
            {
                //check global cache
                rs.Template = _me.uj.ContainsKey(sportIds[0])? _me.uj[sportIds[0]] : null;
                if (rs.Template == null || !NeedsReload(key, new ApiCallCompletedEventArgs() { Reply = rs.Template }))
                {
                    //fetch again
                    await LoadTemplateAsync(key, null);
                    //can be null meaning HTTP failure, freeze all
                    if (rs.Template != null)
                    {
                        //parse template - we need typed object, offline events/championship can be reparsed very fast
                        rs.Betline.SportTypes = BetsManager.GetOfflineChampionshipsBets(rs.Template, sportIds);
                        _me.uj[sportIds[0]] = rs.Template; //replace our sportId with new template
                    }
                }
                else
                {
                    //we can reuse - it means template was already fetched by another ui piece..
                    rs.Betline.SportTypes = BetsManager.GetOfflineChampionshipsBets(rs.Template, sportIds);
                    rs.Template = null;
                }
            }
            else
            {
                rs.Betline.SportTypes = BetsManager.GetOfflineChampionshipsBets(_me.uj[sportIds[0]], sportIds);
                rs.Template = null;
            }
            await Task.Delay(SportType.a(418));
            Task t = ul;
            if (t != null) {
                t.Dispose();
                ul = null;
            }
            return rs;
        }

        static bool OfflineLoadIdle {
            get { return ul == null || ul.IsCompleted || (ul.Status != TaskStatus.Running && ul.Status != TaskStatus.WaitingToRun && ul.Status != TaskStatus.WaitingForActivation); }
        }

        static bool NeedsReload(string key, ApiCallCompletedEventArgs reply)
        {
            return _me.uj.Count < 1 || _me.uk!=key || reply != null && BaseParser.HasOptionalAttribute(reply.Reply, global::e.a(36677), typeof(long), global::e.a(36693)) && (Template.ntime == 0 || (long)reply.Reply[global::e.a(36677)] > Template.ntime);
        }

        static async Task LoadTemplateAsync(string key, ApiCallCompletedEventArgs reply)
        {
            _me.uk = key;
            _me.uj.Clear();
        }

        public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsByChampTaskAsync(CancellationToken token, long[] championshipsIds, bool withExtras, string LangIso3)
        {
            var rs = new GetSportsCompletedEventArgs() { Betline = new Betline() { SportTypes = new List<SportType>() } };
            //do the work here, update cache if needed, aggregate and give it out
            string key = string.Format("OfflineEvents:{0}:{1}", LangIso3, string.Join(",", championshipsIds)); //champ only
            if (_me == null) _me=new BetsManager();
            if (!NeedsReload(key,null))
            {
                //check global cache
                rs.Template = _me.uj.ContainsKey(championshipsIds[0]) ?  _me.uj[championshipsIds[0]] : null;
                if (rs.Template==null  || !NeedsReload(key, new ApiCallCompletedEventArgs() { Reply = rs.Template }))
                {
                    //fetch again
                    await BetsManager.LoadTemplateAsync(key, null);
                    //can be null meaning HTTP failure, freeze all
                    if (rs.Template!=null)
                    {
                        //parse template - we need typed object, offline events/championship can be reparsed very fast
                        rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(rs.Template, championshipsIds, withExtras);
                        _me.uj[championshipsIds[0]] = rs.Template; //replace our championship's template with new one
                    }
                }
                else
                {
                    //we can reuse - it means template was already fetched by another ui piece..
                    rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(rs.Template, championshipsIds, withExtras);
                    rs.Template = null;
                }
            }
            else
            rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(_me.uj[championshipsIds[0]], championshipsIds, withExtras);
            await Task.Delay(318);
            var t = ul;
            if (t != null) { t.Dispose(); ul = null; }
            return rs;
        }

        public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsBySportTaskAsync(CancellationToken token, long[] sportIds, bool withExtras, string LangIso3)
        {
            var rs = new GetSportsCompletedEventArgs() { Betline = new Betline() { SportTypes = new List<SportType>() } };
            //do the work here, update cache if needed, aggregate and give it out
            string key = string.Format("OfflineEvents:{0}:{1}", LangIso3, string.Join(",", sportIds)); 
            if (_me == null) _me=new BetsManager();
            if (!NeedsReload(key, null))
            {
                //check global cache
                rs.Template = _me.uj.ContainsKey(sportIds[0]) ?  _me.uj[sportIds[0]] : null;
                if (rs.Template == null || !NeedsReload(key, new ApiCallCompletedEventArgs() { Reply = rs.Template }))
                {
                    //fetch again
                    await BetsManager.LoadTemplateAsync(key, null);
                    //can be null meaning HTTP failure, freeze all
                    if (rs.Template != null)
                    {
                        //parse template - we need typed object, offline events/championship can be reparsed very fast
                        rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(rs.Template, sportIds, withExtras);
                        _me.uj[sportIds[0]] = rs.Template; //replace our championship's template with new one
                    }
                }
                else
                {
                    //we can reuse - it means template was already fetched by another ui piece..
                    rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(rs.Template, sportIds, withExtras);
                    rs.Template = null;
                }
            }
            else
                rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(_me.uj[sportIds[0]], sportIds, withExtras);
            await Task.Delay(318);
            var t = ul;
            if (t != null) { t.Dispose(); ul = null; }
            return rs;
        }


        public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsTaskAsync(CancellationToken token, string LangIso3)
        {
            var rs = new GetSportsCompletedEventArgs() { Betline = new Betline() { SportTypes = new List<SportType>() } };
            while (!OfflineLoadIdle) await Task.Delay(5, token); //hard lock here, until previous offline load is completed....
            //do the work here, update cache if needed, aggregate and give it out
            string key = string.Format("OfflineEvents:{0}", LangIso3);
            if (_me == null) _me=new BetsManager();
            if (!NeedsReload(key, null))
            {
                //check global cache
                rs.Template = _me.uj.ContainsKey(-1) ?  _me.uj[-1] : null;
                if (rs.Template == null || !NeedsReload(key, new ApiCallCompletedEventArgs() { Reply = rs.Template }))
                {
                    //fetch again
                    await BetsManager.LoadTemplateAsync(key, null);
                    //can be null meaning HTTP failure, freeze all
                    if (rs.Template != null)
                    {
                        //parse template - we need typed object, offline events/championship can be reparsed very fast
#if DEBUG
                        rs.Betline = Template.conv(rs.Template);
#else
                    rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(rs.Template, null, true);
#endif
                        _me.uj[-1] = rs.Template; //replace our championship's template with new one
                    }
                }
                else
                {
                    //we can reuse - it means template was already fetched by another ui piece..
#if DEBUG
                    rs.Betline = Template.conv(rs.Template);
#else
                rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(rs.Template, null, true);
#endif
                    rs.Template = null;
                }
            }
            else
#if DEBUG
            rs.Betline=Template.conv(_me.uj[-1]);
#else
                rs.Betline.SportTypes = BetsManager.GetOfflineEventsByChampBets(_me.uj[-1], null, true);
#endif
            await Task.Delay(318);
            var t = ul;
            if (t != null) { t.Dispose(); ul = null; }
            return rs;
        }

        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
        {
            var rs=new SportTypePayloadCompletedEventArgs();
            return rs;
        }

        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, long timeStamp, string LangIso3)
        {
            var rs = new SportTypePayloadCompletedEventArgs();
            return rs;
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, long[] eventIds , string LangIso3)
        {
            var rs=new GetSportsCompletedEventArgs();
            return rs;
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, string LangIso3)
        {
            var rs = new GetSportsCompletedEventArgs();
            return rs;
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long[] ids, string LangIso3)
        {
            var rs=new GetSportsCompletedEventArgs();
            return rs;
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, string LangIso3)
        {
            var rs = new GetSportsCompletedEventArgs();
            return rs;
        }

        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, string LangIso3, bool forced=false)
        {
            var rs = new SportTypePayloadCompletedEventArgs();
            return rs;
        }
    }
}
