/*
 * Shows the sports that currently have live events, lets the user check several and opens the
 * events screen for the checked ids or for one tapped sport. On resume it loads cached sport types
 * no older than five minutes, shows them if any exist, then fetches fresh data from BetsManager,
 * and OnSportTypesReceived pushes each reply into the adapter. Each elapsed tick of the inherited
 * autorefresh timer advances a countdown that triggers the same refresh. On stop, only data
 * received from the server is written back to the cache, stamped with its receive time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Preferences;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class LiveBetsSportTypesScreen : AutorefreshActivity
	{
		/// <summary>
		/// Checked sport ids; reread from the adapter in UpdateView and refreshSportTypes, kept
		/// across recreation through the bundle and sent to the events screen.
		/// </summary>
		private long[] sportIds = new long[] {};

		/// <summary>
		/// Cache age limit in seconds: 5 * 60 = 300.
		/// </summary>
		private const long TIME_TO_EXPIRATION = 5 * 60;
		private const string BUNDLE_ID_ARRAY = "BUNDLE_ID_ARRAY";
		private Dictionary<long, SportType> sportTypes;
		/// <summary>
		/// Set only when a server reply is handled and cleared after a cache load, so cached data
		/// that was never refreshed is not saved again.
		/// </summary>
		private DateTime? dataReceivingTime;

		Button btnGetLines;

		ListView sportsListView;
		SportTypesAdapter adapter;

		IMenuItem miSelectAll, miSelectNone;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Starting value only; OnResume replaces it with the user's preference.
			dataAutorefreshInterval = 30;

			SetContentView(Resource.Layout.LiveBetsSportTypesScreen);

			SetSlidingMenuView(Resource.Layout.LiveBetsSportTypesMenuList);

			CreateSlidingMenu(Resource.String.maintitle_livescores);

			// preserve state
			if (bundle != null) {
				sportIds = bundle.GetLongArray(BUNDLE_ID_ARRAY);
			}

			btnGetLines = FindViewById<Button> (Resource.Id.btnGetSports);
			adapter = new SportTypesAdapter (this, new Dictionary<long, SportType>());
			sportsListView = FindViewById<ListView> (Resource.Id.sportsList);
			sportsListView.Adapter = adapter;

			sportsListView.ItemsCanFocus = false;

			sportsListView.ItemClick += sportsListView_ItemClick;
			btnGetLines.Click += btnGetLines_Click;

			// Stays hidden until at least one sport is checked; UpdateView toggles it.
			btnGetLines.Visibility = ViewStates.Gone;

			adapter.ItemsSelectionChanged += adapter_ItemSelected;

			autorefreshTimer.Elapsed += checkForDataUpdates;

			SetSupportProgress (autorefreshProgress);
		}

		protected override void OnSaveInstanceState (Bundle outState)
		{
			Core.Logging.Log (@"OnSaveInstanceState");

			base.OnSaveInstanceState (outState);

			outState.PutLongArray(BUNDLE_ID_ARRAY, sportIds.ToArray());
		}

		async Task LoadDataFromCache()
		{
            try
            {
                // The runtime type name is the cache key, and now minus 300 seconds is passed as
                // the cut-off; a null result is treated as an empty dictionary.
                Dictionary<long, SportType> fromCache = await CachingManager.GetData<Dictionary<long, SportType>>(GetType().ToString(), DateTime.UtcNow.AddSeconds(-TIME_TO_EXPIRATION));

                sportTypes = fromCache ?? new Dictionary<long, SportType>();
            }
            catch (System.Exception e)
            {
                sportTypes = new Dictionary<long, SportType>();
                LogAnalyticsException(e);
            }

            dataReceivingTime = null;
        }

		async Task SaveDataToCache()
		{
            try
            {
                // Saves with the original receive time rather than the save time, so the entry's
                // age keeps counting toward the five-minute limit.
                if (dataReceivingTime.HasValue)
                    await CachingManager.PutData(sportTypes, GetType().ToString(), dataReceivingTime.Value);
            }
            catch (System.Exception e)
            {
                LogAnalyticsException(e);
            }
        }

		protected async override void OnResume ()
		{
			Core.Logging.Log (@"OnResume");

			base.OnResume ();

            HighlightItem(MenuItemId.LiveBets);

			SetAnalyticsScreen(@"/Sports");

            // The preference is stored as a string, and values under 30 are raised to 30, so "10"
            // gives an interval of 30.
            dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(this).GetString(PreferenceKeys.AutorefreshRate, GetString(Resource.String.autorefreshRate_default)));

            if (dataAutorefreshInterval < 30)
                dataAutorefreshInterval = 30;

            await LoadDataFromCache();

            // Cached sports are shown at once so the list is not blank while the fetch runs; an
            // empty cache leaves the view unchanged.
            if (sportTypes.Count > 0)
            {
                UpdateView();
                adapter.SetData(sportTypes);
                adapter.NotifyDataSetChanged();
            }

            await refreshSportTypes();
        }

		async protected override void HandleRefresh(object sender, EventArgs e)
		{
            if (!refresher.Clickable)
                await refreshSportTypes();

            refresher.Refreshing = false;
		}

		async protected override void OnStop ()
		{
            base.OnStop();

            // Runs after base.OnStop inside an async void override, so the activity does not wait
            // for the write.
            await SaveDataToCache();
		}

		public async Task refreshSportTypes()
		{
            try
            {
                // Captures the checked ids before the reply replaces the adapter's data.
                sportIds = adapter.GetCheckedItemIds();

                // A true result from the base class aborts this refresh before a new token source
                // is created.
                if (ClearAsyncOperations())
                    return;

                // The source is kept in ctsList so the base class can cancel it; it is removed
                // only when the request finished without cancellation.
                var cts = new CancellationTokenSource();
                ctsList.Add(cts);
                var token = cts.Token;
                StopAutorefreshCountdown();
                AdjustRefreshMenuItem();

                try
                {
                    var result = await BetsManager.GetLiveSportsTaskAsync(token, LanguageMapper.CurrentLanguage);
                    HideLoading();

                    if (!token.IsCancellationRequested)
                    {
                        ctsList.Remove(cts);
                    }
                    AdjustRefreshMenuItem();

                    // If the screen was hidden meanwhile, the view and countdown are left alone;
                    // the finally block still unlocks the refresh item.
                    if (!isVisible)
                        return;

                    if (!token.IsCancellationRequested)
                        OnSportTypesReceived(result.Reply, result.Error);

                    if (isVisible)
                        StartAutorefreshCountdown();
                    refresher.Refreshing = false;
                    // After a successful fetch the refresh item stays locked for three seconds
                    // before the finally block unlocks it; on error it is unlocked at once.
                    if (result.Error == null)
                    {
                        LockRefreshItem(true);
                        await System.Threading.Tasks.Task.Delay(3000);
                    }
                }
                finally
                {
                    LockRefreshItem(false);
                }
            }
            catch (System.Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

		public void OnSportTypesReceived(Dictionary<long, SportType> res, CallError error)
		{
            // Stamped on errors too, so the empty dictionary set below would also be saved at
            // OnStop.
            dataReceivingTime = DateTime.UtcNow;

            if (error != null)
            {
                // The retry action in the error view repeats the whole refresh.
                ShowErrorDetails(Resource.String.LiveBetsSportTypesScreen_couldntGetSports, error, async () =>
                {
                    await refreshSportTypes();
                });
                sportTypes = new Dictionary<long, SportType>();
            }
            else
            {
                HideErrorDetails();

                sportTypes = res;

                // A successful but empty reply shows the "no live events" hint instead of a bare
                // list.
                if (res.Count > 0)
                {
                    HideHint();
                }
                else
                {
                    ShowHint(Resource.String.LiveBetsSportTypesScreen_noLiveEvents);
                }
            }

            // UpdateView reads checked ids from the adapter before SetData swaps in the new
            // dictionary.
            UpdateView();

            adapter.SetData(sportTypes);
            adapter.NotifyDataSetChanged();
        }

		void UpdateView()
		{
            sportIds = adapter.GetCheckedItemIds();

            // The fade needs the view animator introduced in Honeycomb; the Visibility line below
            // still toggles the button on older devices.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                btnGetLines.Animate().Alpha(sportIds.Count() > 0 ? 1 : 0).SetDuration(250).Start();

            btnGetLines.Visibility = sportIds.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.LiveBetsEventsListMenu, menu);

			// Kept for the base class's AdjustRefreshMenuItem and for the drawer handlers below.
			refreshMenuItem = menu.FindItem (Resource.Id.menuRefresh);

			miSelectAll = menu.FindItem (Resource.Id.menuSelectAll);
			miSelectNone = menu.FindItem (Resource.Id.menuSelectNone);

			AdjustRefreshMenuItem();

			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId) {
			case Resource.Id.menuSelectAll: // select all
				Core.Logging.Log (@"SelectAll selected");

				adapter.SelectAllItems ();
				adapter.NotifyDataSetChanged ();

				UpdateView ();
				return true;

			case Resource.Id.menuSelectNone: // select none
				Core.Logging.Log (@"SelectNone selected");

				adapter.DeselectAllItems ();
				adapter.NotifyDataSetChanged ();

				UpdateView ();
				return true;
			case Resource.Id.menuRefresh:
				Core.Logging.Log (@"Refresh selected");

				RunOnUiThread (async () => {
					await refreshSportTypes ();
				});
				return true;
			case Resource.Id.menuShowAll:
                // "Show all" only shows a toast here.
                Toast.MakeText(this, Resource.String.undone, ToastLength.Long).Show();
                return true;
			default:
				return base.OnOptionsItemSelected (item);
			}
		}

		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);

			// Hides the action items while the drawer is open; the fields are set in
			// OnCreateOptionsMenu, which must have run first.
			refreshMenuItem.SetVisible(false);
			miSelectAll.SetVisible(false);
			miSelectNone.SetVisible(false);
		}

		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);

			refreshMenuItem.SetVisible(true);
			miSelectAll.SetVisible(true);
			miSelectNone.SetVisible(true);
		}

		void btnGetLines_Click(object sender, EventArgs e)
		{
			Intent livebets_events_activity = new Intent(this, typeof(LiveBetsEventsListScreen));

			// Sends the ids captured by the last UpdateView or refresh.
			livebets_events_activity.PutExtra(ExtraKeys.SportIdArray, sportIds);

			StartActivity (livebets_events_activity);
			OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
		}

		void sportsListView_ItemClick(object sender, ListView.ItemClickEventArgs e)
		{
			Intent livebets_events_activity = new Intent(this, typeof(LiveBetsEventsListScreen));
            // A row tap opens the events for that single sport, using the adapter's item id as the
            // sport id.
            long[] args = new long[] { e.Id };

			livebets_events_activity.PutExtra(ExtraKeys.SportIdArray, args);
			StartActivity(livebets_events_activity);

			OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
		}

		void adapter_ItemSelected(object sender)
		{
			UpdateView();
		}

		void checkForDataUpdates(object sender, ElapsedEventArgs e)
		{
			// Elapsed fires on a timer thread, so the counter and views are changed on the UI
			// thread.
			RunOnUiThread( async () => {
				// The counter advances even while hidden; only the progress display and refresh
				// wait for visibility.
				autorefreshProgress += 1;

                if (!isVisible)
                    return;

                // Scales progress to 0..10000: with an interval of 30 and progress 15 this is
                // 10000 * 15 / 30 = 5000, halfway.
                SetSupportProgress(10000 * autorefreshProgress / dataAutorefreshInterval);

                // The refresh fires on the tick after progress passes the interval, so with 30 it
                // happens on tick 31, then counting restarts from 0.
                if (autorefreshProgress <= dataAutorefreshInterval)
                    return;

                autorefreshProgress = 0;

				Core.Logging.Log(@"checkForDataUpdates");

                await refreshSportTypes();
            }
			);
		}
	}
}
