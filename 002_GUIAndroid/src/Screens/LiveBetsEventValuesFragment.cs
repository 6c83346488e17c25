/*
 * Shows one live sporting event: a header with teams, scores, match clock and comment, and an
 * expandable list of betting coefficient groups below it. refreshEvents fetches detailed data for
 * this event id; the first reply becomes a snapshot (eventDataSource), and later HTTP replies and
 * LiveBets websocket messages are merged into it. After each merge, FindEventDataInSnapshot finds
 * the event by id and FillCoefficientValues diffs it against eventData, repaints the header and
 * rebuilds the list through the visual-group filter held by the host activity. eventData is the
 * last event shown; it travels through fragment arguments, saved state and a file cache. A
 * one-second timer drives the clock, and an inherited autorefresh countdown polls while the
 * websocket is down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Animation;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;

using Android.Support.V4.Widget;

using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    public class LiveBetsEventValuesFragment : LiveFragment
    {
        #region Properties

        /// <summary>
        /// Header animators pulse the score views' alpha when a value changes; they are created
        /// only on Honeycomb and later and stay null otherwise.
        /// </summary>
        protected ValueAnimator betsEventScoreAnimator;
        protected ValueAnimator betsEventIntermediateScoreAnimator;
        protected ValueAnimator eventAdditionalScoreAnimator;
        /// <summary>
        /// Last event painted on screen; FillScore and FillCoefficientValues compare incoming data
        /// against it before it is replaced.
        /// </summary>
        SportEvent eventData;
        protected Android.Support.V7.App.AlertDialog quickBetConfirmation;
            ProgressDialog flagsProgressDialog;

        /// <summary>
        /// Group list shared with coefAdapter; FillCoefficientValues clears and refills it on every
        /// update.
        /// </summary>
        List<IParentObject> containers;

        RecyclerView recyclerView;

        RecyclerView.LayoutManager recyclerLayoutManager;

        CoefficientsExpandableAdapter coefAdapter;

        FloatingActionButton statsFab;
        FloatingActionButton backgroundFab;
        FloatingActionButton shareFab;

        View statsFabBackground;

        double betAmount = 0;

        /// <summary>
        /// Snapshot from the first detailed reply; later replies and websocket messages are applied
        /// to it. Setting it to null makes the next refresh request a full load with modify date 0.
        /// </summary>
        SportTypePayloadCompletedEventArgs eventDataSource;

        /// <summary>
        /// Id of the displayed event itself, used to request it, to pick it from websocket payloads
        /// and to find it in the snapshot.
        /// </summary>
        long selectedLiveEventParentId;

        /// <summary>
        /// Holds eventData.Parent.Id, whose name the header shows.
        /// </summary>
        long selectedLiveEventParentParentId;

        /// <summary>
        /// Holds eventData.Parent.Parent.Id; it picks the header logo drawable and the background
        /// colour.
        /// </summary>
        long selectedLiveChampParentId;

        IMenuItem filterMenuItem;

        System.Timers.Timer scoreUpdateTimer;

        /// <summary>
        /// When true, the next non-empty list rebuild expands every group once and then clears the
        /// flag.
        /// </summary>
        bool expandAll = false;

        RelativeLayout statusBarLayout;

        TextView eventTimeView;

        /// <summary>
        /// Lets only one websocket message handler at a time diff coefficients and update the
        /// snapshot.
        /// </summary>
        System.Threading.SemaphoreSlim semaphore2;

        ImageButton statsBtn;

        bool statsExists;

        #endregion

        #region Creation

        /// <summary>
        /// Serializes the event into the arguments under "sport_event", the same key OnCreateView
        /// and OnSaveInstanceState use.
        /// </summary>
        new public static LiveBetsEventValuesFragment NewInstance(SportEvent sportEvent)
        {
            LiveBetsEventValuesFragment fragment = new LiveBetsEventValuesFragment { Arguments = new Bundle() };

            fragment.Arguments.PutByteArray("sport_event", Serializer.BinarySerializeObject(sportEvent));

            return fragment;
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Needed for the framework to call OnCreateOptionsMenu and OnOptionsItemSelected on
            // this fragment.
            HasOptionsMenu = true;
        }

        protected override void OnAutorefresh(Object sender, System.Timers.ElapsedEventArgs args)
        {
            // The timer fires on a worker thread, so the tick is moved to the UI thread; it is
            // skipped once the fragment is detached.
            if (Activity != null)
                Activity.RunOnUiThread(UpdateAutorefreshTimer);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.events_values, container, false);

            // Saved state wins over the arguments, so data restored after recreation isn't
            // replaced by the event the fragment was first opened with. The code below
            // dereferences eventData and its parents without a null check.
            if (savedInstanceState != null)
            {
                byte[] savedEvent = savedInstanceState.GetByteArray("sport_event");

                if (savedEvent != null)
                    eventData = Serializer.BinaryDeserializeObject<SportEvent>(savedEvent);
            }
            else if (eventData == null)
                eventData = Serializer.BinaryDeserializeObject<SportEvent>(Arguments.GetByteArray("sport_event"));

            semaphore2 = new SemaphoreSlim(1);

            eventTimeView = view.FindViewById<TextView>(Resource.Id.event_time_value);
            statsBtn = view.FindViewById<ImageButton>(Resource.Id.stats_base_button);
            // The stats button is shown only when the event has a statistics link; OnStatsClick
            // checks the same condition again.
            statsBtn.Visibility = eventData != null && !String.IsNullOrEmpty(eventData.StatLink) ? ViewStates.Visible : ViewStates.Gone;
            statsBtn.Click += OnStatsClick;

            selectedLiveEventParentParentId = eventData.Parent.Id;
            selectedLiveEventParentId = eventData.Id;
            selectedLiveChampParentId = eventData.Parent.Parent.Id;

            var champNameTextView = view.FindViewById<TextView>(Resource.Id.live_details_champ_text_view);
            champNameTextView.Text = eventData.Parent.Name;

            statusBarLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_event_values);
            var logo = view.FindViewById<ImageView>(Resource.Id.sport_logo);
            // Looks up a drawable named after the grandparent id, e.g. "ic_5_24" for id 5;
            // GetIdentifier returns 0 when none exists, which selects the generic logo.
            var countryFlagResourceName = Resources.GetIdentifier(String.Format("ic_{0}_24", selectedLiveChampParentId), "drawable", ((Context)Activity).PackageName);

            if (countryFlagResourceName > 0)
            {
                logo.SetImageResource(countryFlagResourceName);
            }
            else
            {
                logo.SetImageResource(Resource.Drawable.ic_sport_generic);
            }

            LinearLayout linearLayout = view.FindViewById<LinearLayout>(Resource.Id.content);

            if (SportTypeColors.Color.ContainsKey(selectedLiveChampParentId))
            {
                // The stored colour is written as hex and prefixed with "#", e.g. 0xFF2196F3
                // becomes "#FF2196F3" for ParseColor.
                linearLayout.SetBackgroundColor(Color.ParseColor("#" + SportTypeColors.Color[selectedLiveChampParentId].ToString("X")));
            }

            // Ticks every 1000 ms to redraw the match clock; OnResume enables it and OnPause
            // disables it.
            scoreUpdateTimer = new System.Timers.Timer();
            scoreUpdateTimer.Interval = 1000;
            scoreUpdateTimer.Elapsed += OnEventTimerElapsed;

            containers = new List<IParentObject>();

            // The adapter is handed the shared containers list; FillCoefficientValues later passes
            // the filtered copy through SetData.
            coefAdapter = new CoefficientsExpandableAdapter(Context, containers);

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler);

            recyclerLayoutManager = new LinearLayoutManager(Context);

            recyclerView.SetLayoutManager(recyclerLayoutManager);

            recyclerView.SetAdapter(coefAdapter);

            coefAdapter.CoefficientClicked += CoefficientClicked;

            statsExists = SettingsManager.localSettings.GetBool("stats_exists", false);
            betAmount = Math.Round(SettingsManager.localSettings.GetDouble("bet_amount", 0), 2);

            // Ensures the first populated list after creation opens with every group expanded.
            expandAll = true;

            // ObjectAnimator needs API 11 (Honeycomb); below it the three animators stay null, and
            // FillScore repeats this check before starting them.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                var scoreTextView = view.FindViewById<TextView>(Resource.Id.score_value_text_view);
                betsEventScoreAnimator = ObjectAnimator.OfFloat(scoreTextView, "alpha", 1f, 0.25f);
                AdjustScoreAnimator(betsEventScoreAnimator);

                var intermediateScoresTextView = view.FindViewById<TextView>(Resource.Id.intermediate_scores_event_text_view);
                betsEventIntermediateScoreAnimator = ObjectAnimator.OfFloat(intermediateScoresTextView, "alpha", 1f, 0.25f);
                AdjustScoreAnimator(betsEventIntermediateScoreAnimator);

                var eventAdditionalScoreTextView = view.FindViewById<TextView>(Resource.Id.event_additional_score_text_view);
                eventAdditionalScoreAnimator = ObjectAnimator.OfFloat(eventAdditionalScoreTextView, "alpha", 1f, 0.25f);
                AdjustScoreAnimator(eventAdditionalScoreAnimator);
            }

            statsFab = view.FindViewById<FloatingActionButton>(Resource.Id.stats_fab_inner);
            statsFab.Visibility = ViewStates.Gone;
            statsFabBackground = view.FindViewById<View>(Resource.Id.stats_fab_background);
            statsFabBackground.Visibility = statsFab.Visibility;
            backgroundFab = view.FindViewById<FloatingActionButton>(Resource.Id.fab_background);
            backgroundFab.Visibility = ViewStates.Gone;

            return view;
        }

        protected void OnEventTimerElapsed(Object sender, System.Timers.ElapsedEventArgs a)
        {
            // Same thread hop as OnAutorefresh: the clock text may only be changed on the UI
            // thread.
            if (Activity != null)
                Activity.RunOnUiThread(UpdateScoreTimer);
        }

        protected void OnStatsClick(object sender, EventArgs e)
        {
            if (eventData != null && !String.IsNullOrEmpty(eventData.StatLink))
            {
                Intent statsIntent = new Intent(Activity, typeof(StatisticsScreen));
                statsIntent.PutExtra(StatisticsScreen.EXTRA_ADDRESS, eventData.StatLink);
                StartActivity(statsIntent);
                Activity.OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
            }
        }

        /// <summary>
        /// Each animator runs 500 ms and repeats 5 times in reverse: 6 passes, 1 → 0.25 → 1 three
        /// times, about 3 s in total, ending fully opaque.
        /// </summary>
        protected void AdjustScoreAnimator(ValueAnimator animator)
        {
            animator.SetDuration(500);
            animator.RepeatCount = 5;
            animator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
        }

        #endregion

        #region States

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves the latest event, not the one from the arguments, so a restored screen shows
            // current data.
            if (eventData != null)
                outState.PutByteArray("sport_event", Serializer.BinarySerializeObject(eventData));
        }

        #endregion

        #region Data

        /// <summary>
        /// Writes eventData under the fixed key "Event.Bin" with the time of the last fill; it
        /// writes nothing when dataTimestamp is null. Failures are only printed.
        /// </summary>
        async Task SaveDataInCache()
        {
            try
            {
                if (dataTimestamp != null)
                    await CachingManager.PutData(eventData, "Event.Bin", dataTimestamp.Value);
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("{0} {1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Reads "Event.Bin" with a cutoff five minutes back, and on a hit replaces eventData. The
        /// key doesn't depend on the event, which is why OnResume checks the id before showing it.
        /// </summary>
        async Task ReadDataFromCache()
        {
            try
            {
                var @event = await CachingManager.GetData<SportEvent>("Event.Bin", DateTime.UtcNow.AddSeconds(-300));

                if (@event != null)
                    eventData = @event;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("{0} {1}", ex.Message, ex.StackTrace));
            }

            // Clearing the timestamp stops SaveDataInCache from writing again until a new fill
            // sets it.
            dataTimestamp = null;
        }

        /// <summary>
        /// Builds the match clock text: empty for no time type, "&lt;minute&gt;&lt;mins&gt;" for
        /// minute-by-minute events, empty when the start time is unset, and otherwise elapsed
        /// minutes and seconds.
        /// </summary>
        string GenerateTimeString(SportEvent eventData)
        {
            TimeSpan span = new TimeSpan();

            if (eventData.TimeType == SportEvent.TimeTypesEnum.None)
            {
                return "";
            }
            else if (eventData.TimeType == SportEvent.TimeTypesEnum.MinuteInMinute)
            {
                return (eventData.CurrentMinute) + GetString(Resource.String.mins);
            }
            else if (eventData.StartTimeStamp.Year == 1)
            {
                return "";
            }
            else
            {
                DateTime now = DateTime.Now;

                // Elapsed time is now plus CurrentMinute minutes, minus TimeShift seconds, minus
                // the start. Example: now 20:30:00, CurrentMinute 0, TimeShift 0, start 20:17:55
                // gives 12 min 5 s, shown as "12:05".
                now = now.AddMinutes(eventData.CurrentMinute);
                span = now.AddSeconds(-Core.DAL.BetsManager.TimeShift) - eventData.StartTimeStamp;

                return String.Format("{0}:{1}", (int)span.TotalMinutes, span.Seconds.ToString("00"));
            }
        }

        protected async override void HandleRefresh(object sender, EventArgs e)
        {
            // A pull-to-refresh starts a request only while refresher.Clickable is false; the
            // spinner is cleared in either case.
            if (!refresher.Clickable)
                await refreshEvents();

            refresher.Refreshing = false;
        }

        public async override void OnResume()
        {
            base.OnResume();

            SetAnalyticsScreen("LiveBetsEventValues");

            // Autorefresh interval in timer ticks, read from preferences with "10" as default;
            // int.Parse throws if the stored text isn't a number.
            dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(Context).GetString("autorefreshrate", "10"));

            // While the navigation drawer is open the refresh and filter menu items are hidden,
            // and they come back when it closes.
            if(Activity != null)
            {
                (Activity as CommonFragmentScreen).DrawerOpened = LockRefreshItem;
                (Activity as CommonFragmentScreen).DrawerClosed = UnlockRefreshItem;
            }

            scoreUpdateTimer.Enabled = true;

            // Cached data is read first so a recent copy can be painted at once, before the
            // network refresh below replaces it.
            await ReadDataFromCache();

            // The cache isn't per event, so it is shown only if it holds the event this screen was
            // opened for. FillScore gets eventData itself here, so no score animation runs.
            if (eventData != null && eventData.Id == selectedLiveEventParentId)
            {
                FillScore(eventData);
                await FillCoefficientValues(eventData);
            }

            await refreshEvents();
        }

        public override void OnPause()
        {
            base.OnPause();
            scoreUpdateTimer.Enabled = false;
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnWsClosed(object sender, WebSocketType args)
        {
            // With the push channel closed, the inherited autorefresh countdown resumes polling.
            if (args == WebSocketType.LiveBets)
                Activity.RunOnUiThread(() => StartAutorefreshCountdown());
        }

        protected override void OnWsEstabilished(object sender, WebSocketType args)
        {
            if (args == WebSocketType.LiveBets)
            {
                // When the push channel opens, one refresh fetches what was missed, then polling
                // stops and an indeterminate progress bar shows live mode.
                Activity.RunOnUiThread(async () =>
                {
                    await refreshEvents();

                    autorefreshTimer.Stop();
                    (Activity as SlidingMenuActivity).SetSupportProgressBarIndeterminate(true);
                    (Activity as SlidingMenuActivity).SetSupportProgressBarIndeterminateVisibility(true);
                });
            }
        }

        protected override void OnWsMessage(BetsManager.WebSocketMessageReceivedEventArgs args)
        {
            // Messages are ignored if they carry an error, belong to another socket type, or
            // arrive before the first snapshot exists, since there is nothing to merge into.
            Activity.RunOnUiThread(async () =>
            {
                if (args.Error != null)
                    return;

                if (args.WebSocketMessageArgs.SocketType != WebSocketType.LiveBets)
                    return;

                if (eventDataSource == null)
                    return;

                try
                {
                    await semaphore2.WaitAsync();

                    List<Task> changesTasks = new List<Task>();

                    bool finished = false;

                    // For each of main and extra coefficients, if the message has entries for this
                    // event, they are diffed against the current eventData in parallel before the
                    // snapshot is changed.
                    if (args.Mains != null && args.Mains.ContainsKey(selectedLiveEventParentId))
                    {
                        finished = true;
                        changesTasks.Add(Task.Run(() => BetsManager.DetermineChanges(eventData.MainCoefficients, args.Mains[selectedLiveEventParentId])));
                    }

                    if (args.Extras != null && args.Extras.ContainsKey(selectedLiveEventParentId))
                    {
                        finished = true;
                        changesTasks.Add(Task.Run(() => BetsManager.DetermineChanges(eventData.ExtraCoefficients, args.Extras[selectedLiveEventParentId])));
                    }

                    if (finished)
                        await Task.WhenAll(changesTasks);

                    // Every message is merged into the snapshot, but the screen is refreshed from
                    // it only when this event was touched.
                    await eventDataSource.ApplyWebSocketChanges(args);

                    if (finished)
                        await FindEventDataInSnapshot();
                }
                finally
                {
                    // Released in finally so a failed merge doesn't block all later messages.
                    semaphore2.Release();
                }
            });
        }

        /// <summary>
        /// Paints the header from sportEvent. Its animation checks compare with the previous
        /// eventData, so it must run before FillCoefficientValues replaces eventData.
        /// </summary>
        void FillScore(SportEvent sportEvent)
        {
            if (View == null)
                return;

            View.FindViewById<TextView>(Resource.Id.offline_imageview).Visibility = sportEvent.IsOnline ? ViewStates.Visible : ViewStates.Gone;

            var showScores = PreferenceManager.GetDefaultSharedPreferences(Context).GetBoolean("showScores", true);

            View.FindViewById<TextView>(Resource.Id.time_name_tv_from_event).Text = sportEvent.TimeName;
            View.FindViewById<TextView>(Resource.Id.time_name_tv_from_event).Visibility = String.IsNullOrWhiteSpace(sportEvent.TimeName) || !showScores ? ViewStates.Gone : ViewStates.Visible;

            // An asterisk is put before one team name according to CurrentGivesStatus: Away marks
            // the home name, Home marks the away name.
            if (sportEvent.CurrentGivesStatus == SportEvent.CurrentGivesStatusEnum.Away)
                View.FindViewById<TextView>(Resource.Id.teambet_left100_text_view).Text = "* " + sportEvent.Home;
            else
                View.FindViewById<TextView>(Resource.Id.teambet_left100_text_view).Text = sportEvent.Home;

            if (sportEvent.CurrentGivesStatus == SportEvent.CurrentGivesStatusEnum.Home)
                View.FindViewById<TextView>(Resource.Id.teambet_right100_text_view).Text = "* " + sportEvent.Away;
            else
                View.FindViewById<TextView>(Resource.Id.teambet_right100_text_view).Text = sportEvent.Away;

            // Events without team names show their overall name in the right-hand team slot.
            if (String.IsNullOrWhiteSpace(sportEvent.Home) && String.IsNullOrWhiteSpace(sportEvent.Away))
                View.FindViewById<TextView>(Resource.Id.teambet_right100_text_view).Text = sportEvent.Name;

            var scoreTextView = View.FindViewById<TextView>(Resource.Id.score_value_text_view);

            if (String.IsNullOrWhiteSpace(sportEvent.Score))
            {
                scoreTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                scoreTextView.Visibility = ViewStates.Visible;
                scoreTextView.Text = sportEvent.Score;
                // The score pulses only when it differs from the one shown before; the same rule
                // holds for intermediate and additional scores below.
                if (eventData != null && eventData.Score != sportEvent.Score)
                    if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
                        betsEventScoreAnimator.Start();
            }

            var intermediateScorestextView = View.FindViewById<TextView>(Resource.Id.intermediate_scores_event_text_view);

            if (String.IsNullOrWhiteSpace(sportEvent.IntermediateScores))
            {
                intermediateScorestextView.Visibility = ViewStates.Gone;
            }
            else
            {
                intermediateScorestextView.Visibility = ViewStates.Visible;
                // Intermediate scores are wrapped in parentheses, e.g. "1:0, 0:2" shows as "(1:0,
                // 0:2)".
                intermediateScorestextView.Text = String.Format("({0})", sportEvent.IntermediateScores);
                if (eventData != null && eventData.IntermediateScores != sportEvent.IntermediateScores)
                    if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
                        betsEventIntermediateScoreAnimator.Start();
            }

            var eventAdditionalScoreTextView = View.FindViewById<TextView>(Resource.Id.event_additional_score_text_view);

            if (String.IsNullOrWhiteSpace(sportEvent.AdditionalScore))
            {
                eventAdditionalScoreTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                eventAdditionalScoreTextView.Visibility = ViewStates.Visible;
                eventAdditionalScoreTextView.Text = sportEvent.AdditionalScore;
                if (eventData != null && eventData.AdditionalScore != sportEvent.AdditionalScore)
                    if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
                        eventAdditionalScoreAnimator.Start();
            }

            var scoreSeparatorView = View.FindViewById<TextView>(Resource.Id.event_score_separator_text_view);

            // The separator stays visible while either the score or the intermediate scores are
            // present.
            if (String.IsNullOrWhiteSpace(sportEvent.Score) && String.IsNullOrWhiteSpace(sportEvent.IntermediateScores))
            {
                scoreSeparatorView.Visibility = ViewStates.Gone;
            }
            else
            {
                scoreSeparatorView.Visibility = ViewStates.Visible;
            }

            var startTimeTextView = View.FindViewById<TextView>(Resource.Id.event_date_text);
            startTimeTextView.Text = string.Format("{0}:{1}", sportEvent.BeginTime.Hour.ToString("00"), sportEvent.BeginTime.Minute.ToString("00"));

            eventTimeView.Text = GenerateTimeString(sportEvent);
            eventTimeView.Visibility = String.IsNullOrWhiteSpace(eventTimeView.Text) ? ViewStates.Gone : ViewStates.Visible;

            var commentTextView = View.FindViewById<TextView>(Resource.Id.comment_tv_from_event);
            var dataSet = new List<string>();
            dataSet.Add(sportEvent.Comment);
            dataSet.Add(sportEvent.TvChannel);

            // Comment and TV channel are joined with " ⋅ ", skipping blanks: comment "Round 3"
            // with no channel gives "Round 3", both present gives "Round 3 ⋅ TV1".
            var commentAndChannelString = String.Join(" ⋅ ", dataSet.Where(s => !string.IsNullOrWhiteSpace(s)));

            if (!String.IsNullOrWhiteSpace(commentAndChannelString))
            {
                commentTextView.Visibility = ViewStates.Visible;
                commentTextView.Text = commentAndChannelString;
            }
            else
            {
                commentTextView.Visibility = ViewStates.Gone;
            }

            var seperatorTextView = View.FindViewById<View>(Resource.Id.am_tv_wrapper_from_event);

            // Positive added time shows e.g. "(+3" + the minutes string + ")"; zero or less hides
            // the whole wrapper.
            if (sportEvent.AdditionalTime > 0)
            {
                seperatorTextView.Visibility = ViewStates.Visible;
                var additionalTimeView = seperatorTextView.FindViewById<TextView>(Resource.Id.additional_time_tm_event);
                additionalTimeView.Text = string.Format("(+{0}{1})", sportEvent.AdditionalTime, GetString(Resource.String.mins));
            }
            else
            {
                seperatorTextView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Collects the visual group ids used by main and extra groups, removes duplicates, and
        /// counts for each how many groups carry it. Example: groups with ids [1,2] and [2] give
        /// group 1 → 1 and group 2 → 2. The activity then shows the filter dialog with its current
        /// selection.
        /// </summary>
        void ShowVisualGroupFilters()
        {
            if (eventData == null)
                return;

            List<long> visualGroupIds = new List<long>();

            List<SportEvent.GroupsContainer> groups = eventData.MainCoefficients.Values.ToList();

            groups.AddRange(eventData.ExtraCoefficients.Values.ToList());

            foreach (var groupIds in groups.Select(v => v.VisualGroupIdsList).ToList())
            {
                visualGroupIds.AddRange(groupIds);
            }

            visualGroupIds = visualGroupIds.Distinct().ToList();

            Dictionary<VisualGroup, long> visualGroups = new Dictionary<VisualGroup, long>();

            foreach (var visualGroup in visualGroupIds)
            {
                visualGroups.Add(Core.BL.Template.VisualGroupsData[visualGroup], groups.Count(v => v.VisualGroupIdsList.Contains(visualGroup)));
            }

            (Activity as IFilterableByBetTypes).ShowFilterRequested(visualGroups, (Activity as LiveBetsEventValuesScreen).selectedVisualGroups);
        }

        /// <summary>
        /// Applies a new version of the event: diffs coefficients against the shown copy, repaints
        /// the header, rebuilds and filters the group list, then stores it as eventData with a
        /// fresh timestamp. Exceptions are logged to analytics.
        /// </summary>
        async Task FillCoefficientValues(SportEvent sportEvent)
        {
            try
            {
                TextView statusTextView;

                // The diff runs only when there is an earlier, separate object to compare; a call
                // with eventData itself, as from OnResume, skips it.
                if (eventData != null && !ReferenceEquals(eventData, sportEvent))
                {
                    List<Task> changesTasks = new List<Task>();
                    changesTasks.Add(Task.Run(() => BetsManager.DetermineChanges(eventData.MainCoefficients, sportEvent.MainCoefficients)));
                    changesTasks.Add(Task.Run(() => BetsManager.DetermineChanges(eventData.ExtraCoefficients, sportEvent.ExtraCoefficients)));

                    await Task.WhenAll(changesTasks);
                }

                FillScore(sportEvent);
                containers.Clear();

                if (sportEvent.BettingStatus == SportEvent.EventBettingStatus.Normal)
                {
                    if (sportEvent.MainCoefficients.Count > 0)
                    {
                        // Main groups come first; extras get true for the third argument only when
                        // there are no main groups.
                        CommonBetsEventValuesWrapper.GenerateList(containers, sportEvent.MainCoefficients, true);
                    }

                    if (sportEvent.ExtraCoefficients.Count > 0)
                    {
                        CommonBetsEventValuesWrapper.GenerateList(containers, sportEvent.ExtraCoefficients, sportEvent.MainCoefficients.Count < 1);
                    }

                    statusTextView = View.FindViewById<TextView>(Resource.Id.live_details_status_text_view);
                    statusTextView.Visibility = ViewStates.Gone;
                }
                else
                {
                    statusTextView = View.FindViewById<TextView>(Resource.Id.live_details_status_text_view);
                    (statusTextView as View).Visibility = ViewStates.Visible;
                    switch (sportEvent.BettingStatus)
                    {
                        case SportEvent.EventBettingStatus.TemporaryBlocked:
                            statusTextView.Text = GetString(Resource.String.betting_tmp_blocked);
                            break;
                        case SportEvent.EventBettingStatus.WaitingForResult:
                            statusTextView.Text = GetString(Resource.String.waiting_for_result);
                            break;
                        case SportEvent.EventBettingStatus.FinishedOrCanceledEvent:
                            statusTextView.Text = GetString(Resource.String.event_closed);
                            break;
                        default:
                            (statusTextView as View).Visibility = ViewStates.Gone;
                            break;
                    }

                    // Groups will be expanded again when coefficients come back after the block.
                    expandAll = true;
                }

                coefAdapter.SetData(FilterVisualGroups(containers));
                coefAdapter.NotifyDataSetChanged();

                // Expansion waits for a non-empty list, so an empty update doesn't use up the
                // one-time expand.
                if (expandAll && coefAdapter.ItemCount > 0)
                {
                    coefAdapter.ExpandAllParents();
                    expandAll = false;
                }

                // Assigned only after FillScore has compared old and new scores, so animations see
                // the previous values.
                eventData = sportEvent;
                dataTimestamp = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        /// <summary>
        /// Refreshes the filter icon, then returns every group when nothing is selected, and
        /// otherwise only groups sharing at least one visual group id with the selection. A
        /// detached fragment gets an empty list.
        /// </summary>
        protected List<IParentObject> FilterVisualGroups(List<IParentObject> containers)
        {
            if (Activity == null)
                return new List<IParentObject>();

            SelectVisualGroupFilter();

            if ((Activity as LiveBetsEventValuesScreen).selectedVisualGroups == null)
                return containers;

            var count = (Activity as LiveBetsEventValuesScreen).selectedVisualGroups.Count();
            if (count == 0)
                return containers;

            return containers.Where(a => SelectedVisualGroupFilter(a)).ToList();
        }

        public async Task OnEventsReceived(SportTypePayloadCompletedEventArgs reply)
        {
            // On error the screen offers a retry that runs refreshEvents again.
            if (reply.Error != null)
            {
                (Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.live_event_loading_error, reply.Error, async () => await refreshEvents());
                return;
            }

            // The first good reply becomes the snapshot and subscribes to its request for changes;
            // later replies are merged into it.
            if (eventDataSource == null)
            {
                eventDataSource = reply;
                eventDataSource.GetChangesNeededEvent += OnSnapshotNeeded;
            }
            else
            {
                await eventDataSource.ApplyChanges(reply, false);
            }

            await FindEventDataInSnapshot();
        }

        /// <summary>
        /// Called by the snapshot when it needs changes since ModifyDate; fetches only this event,
        /// merges the reply and repaints. This request has no cancellation token.
        /// </summary>
        protected async void OnSnapshotNeeded(long ModifyDate)
        {
            try
            {
                var args = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, ModifyDate, new long[] { selectedLiveEventParentId }, LanguageMapper.CurrentLanguage);

                if (args.Error == null && eventDataSource != null)
                {
                    await eventDataSource.ApplyChanges(args, false);

                    await FindEventDataInSnapshot();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("{0} {1}", ex.Message, ex.StackTrace));
            }
        }

        protected async Task FindEventDataInSnapshot()
        {
            if (eventDataSource != null)
            {
                // Looks through every sport and championship among new or modified items for the
                // event id. If it is missing, the event is treated as gone and the host activity
                // is closed.
                var item = eventDataSource.NewOrModifiedItems.Values.SelectMany(sp => sp.Championships.Values).SelectMany(ch => ch.Events.Values).FirstOrDefault(ev => ev.Id == selectedLiveEventParentId);

                if (item != null)
                    Activity.RunOnUiThread(async () => await FillCoefficientValues(item));
                else
                    Activity.Finish();
            }
        }

        /// <summary>
        /// Fetches detailed data for this event and merges it. When the inherited
        /// ClearAsyncOperations returns true, no request is made.
        /// </summary>
        public async Task refreshEvents()
        {
            if (ClearAsyncOperations())
                return;

            CancellationTokenSource autorefreshTimerCancellationTokenSource = new CancellationTokenSource();

            // Registered in the inherited ctsList so other code can cancel this request; it is
            // removed once a reply arrives uncancelled.
            ctsList.Add(autorefreshTimerCancellationTokenSource);

            CancellationToken cancellationToken = autorefreshTimerCancellationTokenSource.Token;

            StopAutorefreshCountdown();

            AdjustRefreshMenuItem();

            try
            {
                // Sends the snapshot's HTTP modify date so only changes come back; without a
                // snapshot it sends 0 and gets a full load.
                SportTypePayloadCompletedEventArgs args = await BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, eventDataSource == null ? 0 : eventDataSource.HttpModifyDate, new long[] { selectedLiveEventParentId }, LanguageMapper.CurrentLanguage);

                HideLoading();

                if (!cancellationToken.IsCancellationRequested)
                    ctsList.Remove(autorefreshTimerCancellationTokenSource);

                AdjustRefreshMenuItem();

                // A reply that arrives after the fragment is hidden is dropped; finally still
                // unlocks the refresh item.
                if (!isVisible)
                    return;

                if (!cancellationToken.IsCancellationRequested)
                    await OnEventsReceived(args);

                ToggleWebsocketIfNecesary();

                refresher.Refreshing = false;

                // After a successful load the refresh item stays locked for 3 seconds to space out
                // requests; cancelling the token ends the wait early and finally unlocks it.
                if (args.Error == null)
                {
                    LockRefreshItem(true);

                    try
                    {
                        if (!cancellationToken.IsCancellationRequested)
                            await Task.Delay(3000, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
            finally
            {
                LockRefreshItem(false);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.live_bets_values_screen_menu, menu);

            // Both menu items are kept for the lock and unlock helpers and for the filter icon,
            // and they are null until this runs.
            refreshMenuItem = menu.FindItem(Resource.Id.refresh_odds);

            filterMenuItem = menu.FindItem(Resource.Id.filter_live_bets_event_values);

            AdjustRefreshMenuItem();
            SelectVisualGroupFilter();

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Shows the active filter icon when at least one visual group is selected, and the plain
        /// icon otherwise.
        /// </summary>
        private void SelectVisualGroupFilter()
        {
            if (filterMenuItem == null)
                return;

            if ((Activity as LiveBetsEventValuesScreen).selectedVisualGroups == null)
            {
                filterMenuItem.SetIcon(Resource.Drawable.ic_actionbar_icon_filter);
                return;
            }

            var count = (Activity as LiveBetsEventValuesScreen).selectedVisualGroups.Count();

            if (count > 0)
            {
                filterMenuItem.SetIcon(Resource.Drawable.ic_actionbar_icon_filter_active);
                return;
            }

            filterMenuItem.SetIcon(Resource.Drawable.ic_actionbar_icon_filter);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            if (id == Resource.Id.refresh_odds)
            {
                // Dropping the snapshot makes this manual refresh a full reload instead of a
                // delta.
                eventDataSource = null;
                Activity.RunOnUiThread(async () => await refreshEvents());
                return true;
            }
            else if (id == Resource.Id.filter_live_bets_event_values)
            {
                ShowVisualGroupFilters();

                return true;
            }
            else if (id == Resource.Id.filter_live_bets_event_values_enable_all || id == Resource.Id.filter_live_bets_event_values_remove_all)
            {
                Toast.MakeText(Activity, "Not implemented yet", ToastLength.Long).Show();

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
        #endregion

        #region UI

        /// <summary>
        /// Every coefficient tap opens the LiteVersionDescription screen, whatever coefficient was
        /// tapped.
        /// </summary>
        void CoefficientClicked(object a, BetCoefficient x)
        {
            Intent screen = new Intent(Activity, typeof(LiteVersionDescription));
            StartActivity(screen);
            Activity.OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        /// <summary>
        /// Counts autorefresh ticks; when the fragment is visible it updates the progress display,
        /// and once the count passes dataAutorefreshInterval it resets to 0 and refreshes. With
        /// interval 10, the refresh starts on the 11th visible tick.
        /// </summary>
        private async void UpdateAutorefreshTimer()
        {
            autorefreshProgress++;

            if (isVisible)
            {
                AdjustAutorefreshProgress();

                if (autorefreshProgress > dataAutorefreshInterval)
                {
                    autorefreshProgress = 0;
                    Core.Logging.Log("Autorefresh");
                    await refreshEvents();
                }
            }
        }

        /// <summary>
        /// Redraws the match clock every second from eventData, hiding the view when the text is
        /// empty.
        /// </summary>
        private void UpdateScoreTimer()
        {
            if (isVisible)
            {
                if (eventData != null)
                    eventTimeView.Text = GenerateTimeString(eventData);
                else
                    eventTimeView.Text = "";

                eventTimeView.Visibility = (String.IsNullOrWhiteSpace(eventTimeView.Text)) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Hides the filter and refresh items; UnlockRefreshItem shows them again.
        /// </summary>
        private void LockRefreshItem()
        {
            filterMenuItem.SetVisible(false);
            refreshMenuItem.SetVisible(false);
        }

        private void UnlockRefreshItem()
        {
            filterMenuItem.SetVisible(true);
            refreshMenuItem.SetVisible(true);
        }

        /// <summary>
        /// True when the group's visual group ids share at least one id with the activity's
        /// selection; the item must be a GroupsContainerWrapper.
        /// </summary>
        private bool SelectedVisualGroupFilter(IParentObject a)
        {
            return Enumerable.Count<long>(((a as CommonBetsEventValuesWrapper.GroupsContainerWrapper).obj.VisualGroupIdsList).Intersect(((Activity as LiveBetsEventValuesScreen).selectedVisualGroups))) > 0;
        }

        #endregion
    }
}
