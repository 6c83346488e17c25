/*
 * Shows the championships that currently have live events, limited to the sports whose Ids were
 * passed in, and reports the chosen child row through LiveEventSelected. On resume it first fills
 * the list from a cached sport map that is at most five minutes old, then requests fresh live
 * events. Each successful reply replaces that map and stamps dataTimestamp, and OnStop writes the
 * map back only while the stamp is set. Two timers run: the inherited autorefresh timer counts
 * ticks until the next request, and a one-second timer redraws the list.
 */
namespace GUIAndroid.Screens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;

    using Core;
    using Core.BL;
    using Core.BL.Managers;
    using Core.DL;


    using Exception = System.Exception;
    public class LiveEventSelectFragment : LiveFragment
    {
        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check unless a caller
        /// assigns null.
        /// </summary>
        public Action<long> LiveEventSelected = delegate { };

        private ExpandableListView lvMain;

        LiveBetsChampionshipsExpandableListAdapter adapter;

        /// <summary>
        /// Despite its name, it lists the sport Ids whose championships are shown; championships of
        /// all other sports are left out.
        /// </summary>
        private long[] ignoreEvents;

        // The one-second tick of the current view; OnDestroyView disposes it.
        private System.Timers.Timer tmr;

        public static LiveEventSelectFragment NewInstance(long[] selectedSports)
        {
            var fragment = new LiveEventSelectFragment { Arguments = new Bundle() };
            // Stores the Ids under the same key that OnViewCreated reads when there is no saved
            // state.
            fragment.Arguments.PutLongArray("ignoreEvents", selectedSports);

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed once per fragment instance, unlike tmr, which is recreated with each
            // view.
            autorefreshTimer.Elapsed += autorefreshTimer_Elapsed;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fr_championships, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Saved state takes precedence over the creation arguments.
            if (savedInstanceState != null)
                ignoreEvents = savedInstanceState.GetLongArray("ignoreEvents");
            else
                ignoreEvents = this.Arguments.GetLongArray("ignoreEvents");

            lvMain = view.FindViewById<ExpandableListView>(Resource.Id.main_expandable_list_view);

            // Starts empty; cached or fetched data arrives later through SetData.
            this.adapter = new LiveBetsChampionshipsExpandableListAdapter(this.Context, new Dictionary<long, Championship>());

            lvMain.SetAdapter(this.adapter);

            (tmr = new System.Timers.Timer() { Interval = 1000, Enabled = true }).Elapsed += OnTimerTick;

            lvMain.ChildClick += LvMainOnChildClick;
        }

        private async Task SaveChampionshipsToCacheAsync()
        {
            try
            {
                // dataTimestamp is set only by OnEventsReceived and cleared after every cache
                // load, so only data fetched since the last load is written.
                if (dataTimestamp.HasValue)
                    await CachingManager.PutData<Dictionary<long, SportType>>(this.cache, CacheFolders.Championships, dataTimestamp.Value);
            }
            catch (Exception ex)
            {
                this.LogAnalyticsException(ex);
            }
        }

        private async Task GetChampionshipsFromCacheAsync()
        {
            var sports = new Dictionary<long, Championship>();
            try
            {
                // The cutoff passed is five minutes before now.
                var cached = await CachingManager.GetData<Dictionary<long, SportType>>(CacheFolders.Championships, DateTime.UtcNow.AddSeconds(-300));

                if (cached == null)
                {
                    this.cache = new Dictionary<long, SportType>();
                }
                else
                {
                    this.cache = cached;
                    foreach (var sport in this.cache.Values)
                    {
                        // Same filter as OnEventsReceived. For example, with Ids {1}, sport 1
                        // holding championships 10 and 11 and sport 2 holding 20, the adapter gets
                        // {10, 11}. Dictionary.Add throws if two sports share a championship Id,
                        // which lands in the catch below.
                        if (ignoreEvents.Contains(sport.Id))
                        {
                            foreach (Championship championship in sport.Championships.Values)
                            {
                                sports.Add(championship.Id, championship);
                            }
                        }
                    }
                    adapter.SetData(sports);
                    adapter.NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                // A failed read leaves an empty map, so OnResume skips expanding groups.
                this.cache = new Dictionary<long, SportType>();

                this.LogAnalyticsException(ex);
            }

            dataTimestamp = null;
        }

        public override async void OnResume()
        {
            base.OnResume();

            await GetChampionshipsFromCacheAsync();

            // Groups are expanded only when the cache loaded something; otherwise the adapter is
            // still empty.
            if (cache.Count > 0)
            {
                for (var i = 0; i < adapter.GroupCount; i++)
                    lvMain.ExpandGroup(i);
            }

            await refreshEvents();
        }

        public async Task refreshEvents()
        {
            try
            {
                var activity = this.Activity as SlidingMenuActivity;
                // When this returns true, no request is started.
                if (activity.ClearAsyncOperations())
                    return;

                // The source is registered with the activity so the request can be cancelled from
                // there.
                var cts = new CancellationTokenSource();
                activity.AddCts(cts);
                var token = cts.Token;
                this.stopAutorefreshCountdown();
                activity.AdjustRefreshMenuItem();

                try
                {
                    var result = await BetsManager.GetLiveEventsTaskAsync(token, LanguageMapper.CurrentLanguage);

                    // The fragment may have been detached while the request was running.
                    if (this.Activity == null)
                        return;

                    // A cancelled source is not removed here.
                    if (!token.IsCancellationRequested)
                        activity.RemoveCts(cts);
                    activity.AdjustRefreshMenuItem();

                    // The countdown is not restarted while hidden.
                    if (!this.isVisible)
                        return;

                    if (!token.IsCancellationRequested)
                        this.OnEventsReceived(result);
                    this.startAutorefreshCountdown();

                    if (result.Error == null)
                    {
                        this.LockRefreshItem(true);
                        // After a successful refresh the refresh item stays locked for three
                        // seconds. Every path out of the inner try, early returns included,
                        // unlocks it in the finally block.
                        await Task.Delay(3000);
                    }
                }
                finally
                {
                    this.LockRefreshItem(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, because this method is awaited from
                // async void handlers.
                this.LogAnalyticsException(ex);
            }
        }

        public void OnEventsReceived(BetsManager.GetSportsCompletedEventArgs res)
        {
            var activity = this.Activity as SlidingMenuActivity;

            // On error the list and cache keep their previous contents.
            if (res.Error != null)
            {
                activity.ShowErrorDetails(2131165329, res.Error, null);
                return;
            }
            activity.HideErrorDetails();

            this.cache = res.Reply;
            // Marks the data as fresh so OnStop will cache it.
            dataTimestamp = DateTime.UtcNow;

            var sports = new Dictionary<long, Championship>();
            foreach (var sport in res.Reply.Values)
            {
                if (ignoreEvents.Contains(sport.Id))
                {
                    foreach (Championship championship in sport.Championships.Values)
                    {
                        sports.Add(championship.Id, championship);
                    }
                }
            }
            adapter.SetData(sports);
            adapter.NotifyDataSetChanged();

            for (var i = 0; i < adapter.GroupCount; i++)
                lvMain.ExpandGroup(i);

            // An empty result shows a hint instead of the list.
            if (sports.Count < 1)
            {
                activity.ShowHint(2131165371);
                return;
            }
            activity.HideHint();
        }

        void autorefreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (this.Activity != null)
            {
                // Timer events arrive on a pool thread, so the handler is marshalled to the UI
                // thread.
                this.Activity.RunOnUiThread(OnTimerTick);
            }
        }

        /// <summary>
        /// Runs once per autorefresh tick. A refresh starts only when the count exceeds
        /// dataAutorefreshInterval, so with an interval of 30 it fires on tick 31 and the count
        /// restarts at 0. While hidden, the count keeps growing, and the first visible tick past
        /// the interval refreshes at once.
        /// </summary>
        async void OnTimerTick()
        {
            this.autorefreshProgress++;
            if (this.isVisible)
            {
                this.AdjustAutorefreshProgress();
                if (this.autorefreshProgress > this.dataAutorefreshInterval)
                {
                    this.autorefreshProgress = 0;
                    Core.Logging.Log("CHECK: autorefresh Event/Championships");
                    await this.refreshEvents();
                }
            }
        }

        void LvMainOnChildClick(object sender, ExpandableListView.ChildClickEventArgs args)
        {
            Core.Logging.Log("eventID = " + args.Id);

            // args.Id is the row id that the adapter reports for the clicked child.
            this.LiveEventSelected(args.Id);
            return;
        }

        public override async void OnStop()
        {
            base.OnStop();

            // Runs after base.OnStop, when the fragment is no longer visible.
            await SaveChampionshipsToCacheAsync();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Stops the one-second redraw for this view; OnViewCreated creates a new timer.
            tmr.Dispose();
        }

        /// <summary>
        /// Overload wired to tmr, separate from the parameterless tick that drives autorefresh.
        /// </summary>
        void OnTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            var activity = this.Activity;
            if (activity != null)
                activity.RunOnUiThread(() => this.Refresh());
        }

        void Refresh()
        {
            // Redraws only while visible so that rows built from the current data are refreshed on
            // screen.
            if (this.isVisible)
                this.adapter.NotifyDataSetChanged();
        }
    }
}
