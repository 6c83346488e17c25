/*
 * Shows live scores as an expandable list of championships, optionally narrowed to chosen sport
 * types. On resume it first loads sport types from the cache and filters them, then fetches
 * scores; an autorefresh timer repeats the fetch. refreshScores passes the last HTTP modify date,
 * merges any changes into a shared payload and hands the result to OnScoresReceived.
 * OnScoresReceived and the filter setters feed FilterEvents, which rebuilds filteredChampionships,
 * updates the adapter and re-expands groups. Collapsed championship ids and filter ids are saved
 * in the instance state so they survive recreation, and sport types are cached on stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Core.BL;
using Core.BL.Managers;
using GUIAndroid.Screens;

using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using System.Threading.Tasks;


namespace GUIAndroid.Screens
{
	[Activity (Label = "", ConfigurationChanges = (Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize))]
	public class LiveScoresEventsListFragment : AutoRefreshableFragment
	{
		#region Members

		/// <summary>
		/// Although named in milliseconds, refreshSportTypes passes this value to AddSeconds, so
		/// the cache lookup uses a cutoff 300 seconds before now.
		/// </summary>
		protected const long stateTimeoutMilliseconds = 300; // 5 minutes
		const string prevFilterIdsKey = "LiveScoresPrevFilterIds";
		/// <summary>
		/// Set only when scores arrive from the server and cleared after a cache load, so
		/// saveSportTypes writes only server data to the cache.
		/// </summary>
		DateTime? sportTypePayloadLastModified = null;
		SportTypePayloadCompletedEventArgs sportTypePayload = null; // Can be null
		protected Dictionary<long, SportType> sportTypes = new Dictionary<long, SportType>();
		protected Dictionary<long, Championship> filteredChampionships = new Dictionary<long, Championship>();
		/// <summary>
		/// Despite the name, this holds the ids of championships the user collapsed:
		/// OnGroupCollapse adds and OnGroupExpand removes. FilterEvents expands every group whose
		/// id is not listed.
		/// </summary>
		protected List<long> expandedChampionshipsIds;
		protected LiveScoresExpandableListAdapter adapter;
		protected ExpandableListView scoresExpList;
		protected IMenuItem menuFilter;
		protected IMenuItem menuExpandAll;
		protected IMenuItem menuCollapseAll;
        /// <summary>
        /// Null means no filter, so all sports are shown; SetFilter and ApplyFilter turn an empty
        /// selection into null.
        /// </summary>
        long[] filterIds;
        long[] prevFilterIds;
		#endregion


		#region Initialization

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            HasOptionsMenu = true;

			// Load fragment UI from XML
			return inflater.Inflate(Resource.Layout.LiveScoresEventsListFragment, container, false);
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);

			// Filter ids
			if (savedInstanceState != null)
			{
                // The saved filter is used only when no filter was already set, so a filter passed
                // in by SetFilter before the view existed is kept.
                if (filterIds == null)
                    filterIds = savedInstanceState.GetLongArray (Resources.GetText (Resource.String.LiveScoresFilterIds_key));

                prevFilterIds = savedInstanceState.GetLongArray (prevFilterIdsKey);

                if (savedInstanceState.GetLongArray (Resources.GetText (Resource.String.LiveScoresEventsListExpandedChampionshipsIds_key)) == null)
                    expandedChampionshipsIds = new List<long> ();
                else
                    expandedChampionshipsIds = savedInstanceState.GetLongArray (Resources.GetText (Resource.String.LiveScoresEventsListExpandedChampionshipsIds_key)).ToList ();
			}
			else
			{
				expandedChampionshipsIds = new List<long> ();
			}

			// Get reference to controls
			scoresExpList = view.FindViewById <ExpandableListView> (Resource.Id.liveScoresEventsListView);
			scoresExpList.GroupExpand += OnGroupExpand;
			scoresExpList.GroupCollapse += OnGroupCollapse;
			adapter = new LiveScoresExpandableListAdapter (Activity, filteredChampionships);
			scoresExpList.SetRecyclerListener (new ChampionshipsExpandableListAdapter.RecyclerListener ());
			scoresExpList.SetAdapter (adapter);

			// SportTypePayloadCompletedEventArgs
			sportTypePayload = new SportTypePayloadCompletedEventArgs (null, 0, null);

			// Set pull-to-refresh progress colors
			refresher.SetProgressBackgroundColorSchemeColor (GetColorFromAttribute (Resource.Attribute.colorAccent));
			refresher.SetColorSchemeColors (GetColorFromAttribute (Resource.Attribute.colorPrimary));

			// Data auto-refresh
			dataAutorefreshInterval = int.Parse(Android.Preferences.PreferenceManager.GetDefaultSharedPreferences (Context).GetString("autoRefreshLiveScores", "10"));
			(Activity as SlidingMenuActivity).SetSupportProgress (autorefreshProgress);
			StartAutorefreshCountdown ();
		}

		protected async override void HandleRefresh(object sender, EventArgs e)
		{
			// A refresh runs here only while the refresher is not clickable; the spinner is
			// stopped either way.
			if (!refresher.Clickable)
				await refreshScores ();

			refresher.Refreshing = false;
		}

		protected void OnGroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
		{
			// Forget that the championship was collapsed (for restore on orientation changed)
			var championship = filteredChampionships.ElementAt (e.GroupPosition);
			// Groups are mapped to championships by position in filteredChampionships, the same
			// dictionary the adapter was last given.
			expandedChampionshipsIds.Remove (championship.Key);
		}

		protected void OnGroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e)
		{
			// Remember that the championship was collapsed (for restore on orientation changed)
			var championship = filteredChampionships.ElementAt (e.GroupPosition);
			expandedChampionshipsIds.Add (championship.Key);
		}

		protected override void OnAutorefresh(object sender, System.Timers.ElapsedEventArgs args)
		{
			// OnAutorefresh is raised in a background thread, have to update progress and call RefreshScores in UI thread
			Activity.RunOnUiThread (async () =>
				{
					// One tick is added per timer event. The progress bar is scaled to 0–10000:
					// with an interval of 10 and 5 ticks it shows 5000. When the count passes the
					// interval, at 11, it resets to 0 and the scores are refetched.
					autorefreshProgress++;
					if (Activity != null)
					{
						(Activity as SlidingMenuActivity).SetSupportProgress (10000 * autorefreshProgress / dataAutorefreshInterval);
						if (autorefreshProgress > dataAutorefreshInterval)
						{
							autorefreshProgress = 0;
							await refreshScores ();
						}
					}
				});
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			// Save the IDs for the filtered sport types
			outState.PutLongArray (Resources.GetText (Resource.String.LiveScoresFilterIds_key), filterIds);
			outState.PutLongArray (prevFilterIdsKey, prevFilterIds);

			if (expandedChampionshipsIds != null)
			{
				outState.PutLongArray (Resources.GetText (Resource.String.LiveScoresEventsListExpandedChampionshipsIds_key), expandedChampionshipsIds.ToArray ());
			}
		}

		async public override void OnResume ()
		{
			base.OnResume ();

			// Track google analytics screen
			SetAnalyticsScreen (Resources.GetText (Resource.String.LiveScoresFragment_googleAnalytics_screenName));

			await refreshSportTypes ();
			if (sportTypes.Count > 0)
				FilterEvents ();

			ShowLoading ();
			await refreshScores ();
		}

		async public override void OnStop ()
		{
			base.OnStop ();

			// Cache the sport types before going to some other fragment
			await saveSportTypes ();
		}
            
		#endregion


		#region Data fetching

		async private Task saveSportTypes ()
		{
			try
			{
				// Nothing is cached until scores have come from the server since the last cache
				// load.
				if (sportTypePayloadLastModified.HasValue)
				{
					await Core.BL.Managers.CachingManager.PutData <Dictionary<long, SportType>> (sportTypes, Resources.GetText (Resource.String.LiveScoresFragment_sportTypesCacheKey), sportTypePayloadLastModified.Value);
				}
			}
			catch (Exception exc)
			{
				LogAnalyticsException (exc);
			}
		}

		async private Task refreshSportTypes ()
		{
			try
			{
				// A missing or failed cache read leaves an empty dictionary, which makes OnResume
				// skip filtering and keeps the filter item disabled.
				var cachedSportTypes = await Core.BL.Managers.CachingManager.GetData <Dictionary<long, SportType>> (Resources.GetText (Resource.String.LiveScoresFragment_sportTypesCacheKey), DateTime.UtcNow.AddSeconds (-stateTimeoutMilliseconds));
				sportTypes = cachedSportTypes ?? new Dictionary<long, SportType> ();
			}
			catch (Exception exc)
			{
				sportTypes = new Dictionary<long, SportType> ();
				LogAnalyticsException (exc);
			}
			sportTypePayloadLastModified = null;
		}


		async public Task refreshScores ()
		{
			CancellationTokenSource cts = null;
			CancellationToken ct;
			try
			{
				// Nothing runs when ClearAsyncOperations returns true, that is when it has just
				// cancelled a pending request. The new token source is tracked in ctsList so later
				// calls can cancel it.
				if (!ClearAsyncOperations ())
				{
					cts = new CancellationTokenSource ();
					// Kept in ctsList so that a later ClearAsyncOperations call can cancel this
					// request.
					ctsList.Add(cts);
					ct = cts.Token;

					// Stop the refresh countdown
					StopAutorefreshCountdown ();

					AdjustRefreshMenuItem ();

					// Lock UI
					LockFilterItem (true);

					Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs scoresRes = null;
					try
					{
						scoresRes = await Core.BL.Managers.ScoresManager.GetLiveScoresTaskAsync (ct, sportTypePayload.HttpModifyDate, Core.DL.LanguageMapper.CurrentLanguage);

						// If the fragment was detached during the await, it returns without
						// touching the UI. The finally block still runs but skips unlocking
						// because Activity is null.
						if (Activity == null)
							return; // Not attached to Activity

						HideLoading ();

						// Remove CancellationTokenSource from the ctsList list if wasn't canceled
						if (ct.IsCancellationRequested == false)
						{
							// A cancelled source is left in ctsList for ClearAsyncOperations to
							// handle.
							ctsList.Remove (cts);
						}

						// Restore UI
						AdjustRefreshMenuItem ();
						if (ct.IsCancellationRequested == false)
						{
							if (scoresRes.Error == null)
							{
								sportTypePayload.HttpModifyDate = scoresRes.HttpModifyDate;
								// Changes are merged only when something changed: for example, 2
								// modified items and 0 deleted ids give 2, so they are applied; 0
								// and 0 leave the list as it is, and only the modify date
								// advances.
								if (scoresRes.NewOrModifiedItems.Count + scoresRes.DeletedEventsIds.Count > 0)
								{
									await sportTypePayload.ApplyChanges (scoresRes, false);
									// The merged payload's full item set is passed on, not just
									// this response's changes.
									OnScoresReceived (sportTypePayload.NewOrModifiedItems, scoresRes.Error);
								}
								StartAutorefreshCountdown ();
							}
							else
							{
								// On a server error the countdown is not restarted; the retry
								// action in the error details triggers the next fetch.
								OnScoresReceived (null, scoresRes.Error);
							}
						}
						else
						{
							// Start the autorefresh countdown even if request was canceled
							StartAutorefreshCountdown ();
						}
						refresher.Refreshing = false;

						// Keep refreshing locked for a while, unlock filtering
						LockRefreshItem (true);
						LockFilterItem (false);

						// This delay keeps the refresh item locked for some time
						await Task.Delay (3000);
						scoresRes = null;
					}
					finally
					{
						if (Activity != null) // Safety check
						{
							// Unlock refreshing
							LockRefreshItem (false);
						}
					}
					cts = null;
					ct = new CancellationToken ();
				}
			}
			catch (Exception exc)
			{
				LogAnalyticsException (exc);
			}
		}

		public void OnScoresReceived (Dictionary<long, SportType> res, Core.DL.CallError error)
		{
			if (Activity == null)
				return; // Not attached to Activity

			if (error != null)
			{
				// An error clears all data, so the list, the filter dialog source and the cached
				// state all become empty.
				sportTypes = new Dictionary<long, SportType> ();
                (Activity as SlidingMenuActivity).ShowErrorDetails (Resource.String.LiveScores_loadingDataFromServerError, error, async () =>
                    {
                        // Retry from the error details runs the same fetch again.
                        await refreshScores ();
                    });
				adapter.SetData (new Dictionary<long, Championship> ());
				adapter.NotifyDataSetChanged ();
				(Activity as SlidingMenuActivity).ShowHint (Resource.String.connectionError);
				return;
			}
			else
				(Activity as SlidingMenuActivity).HideErrorDetails ();

			// Keep the received sport type ids
			prevFilterIds = res.Keys.ToArray();

			// Build "sportTypes" list
			sportTypes = res;

			// Marks the data as server-fresh so saveSportTypes will cache it on stop.
			sportTypePayloadLastModified = new DateTime? (DateTime.UtcNow);

			// Filter sportTypes
			FilterEvents ();
		}

		#endregion


		#region Misc

		public void FilterEvents ()
		{
			// No filter => ALL SPORTS
			if (filterIds == null)
			{
				// ToDictionary throws if the same championship id appears under two sport types;
				// refreshScores catches and logs such exceptions.
				filteredChampionships = sportTypes.Values.SelectMany (st => st.Championships.Values).ToDictionary (c => c.Id);
			}
			else
				// => ONLY FILTERED SPORTS
			{
				// A championship is kept when its parent sport type id is in filterIds.
				filteredChampionships = sportTypes.Values.SelectMany (st => st.Championships.Values).Where (c => filterIds.Contains (c.Parent.Id)).ToDictionary (c => c.Id);
			}

			UpdateFilterIcon ();

			// No results
			if (filteredChampionships.Count == 0)
			{
				// With no sport types at all the empty list is reported as a connection problem,
				// otherwise as an empty result for the current filter.
				if (sportTypes.Count == 0)
				{
					(Activity as SlidingMenuActivity).ShowHint (Resource.String.connectionError);
				}
				else
				{
					(Activity as SlidingMenuActivity).ShowHint (Resource.String.LiveScores_listIsEmpty);
				}
			}
			else
			{
				(Activity as SlidingMenuActivity).HideHint ();
			}
				
			// The adapter gets the newly built dictionary, because FilterEvents replaces
			// filteredChampionships instead of changing it.
			adapter.SetData (filteredChampionships);
			adapter.NotifyDataSetChanged ();

			// Expand championships the user did not collapse
			for (int i = 0; i < adapter.GroupCount; i++)
			{
				// Groups are expanded unless the user collapsed them, so new championships appear
				// expanded by default.
				if (expandedChampionshipsIds.Contains (filteredChampionships.ElementAt (i).Key) == false)
				{
					scoresExpList.ExpandGroup (i);
				}
			}
		}
            
		public void SetFilter (long[] selectedIds)
		{
            // An empty selection becomes null, which FilterEvents treats as all sports.
            if (selectedIds != null && selectedIds.Count() < 1)
                selectedIds = null;

            filterIds = selectedIds;

			// Clear adapter's data, it will be refreshed in the autorefresh event
            filteredChampionships.Clear ();
			if (adapter != null)
			{
                adapter.NotifyDataSetChanged();
			}
		}

        /// <summary>
        /// Unlike SetFilter, this rebuilds the list at once from the sport types already loaded.
        /// </summary>
        public void ApplyFilter(long[] selectedIds)
        {
            if (selectedIds != null && selectedIds.Count() < 1)
                selectedIds = null;
            
            filterIds = selectedIds;
            FilterEvents();
        }

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menuFilter:
                    (Activity as IFilterableBySportTypes).ShowFilterRequested (sportTypes.Values.ToArray(), filterIds);
					return true;

				case Resource.Id.menuRefresh:
					// Run on the UI thread because refreshScores updates menu items and views.
					Activity.RunOnUiThread (async () =>
						{
							await refreshScores ();
						});
					return true;

				case Resource.Id.menuExpandAll:
					// Expanding raises OnGroupExpand for each group, which removes its id from the
					// collapsed list.
					for (int i = 0; i < adapter.GroupCount; i++)
					{
						scoresExpList.ExpandGroup (i);
					}
					return true;

				case Resource.Id.menuCollapseAll:
					for (int i = 0; i < adapter.GroupCount; i++)
					{
						scoresExpList.CollapseGroup (i);
					}
					return true;
			}

			return base.OnOptionsItemSelected (item);
		}


		public override void OnCreateOptionsMenu (IMenu menu, Android.Views.MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.LiveScoresFragment, menu);

			menuFilter = menu.FindItem (Resource.Id.menuFilter);

			// Filter item stays disabled until sport types are loaded
			menuFilter.SetEnabled (false);

			refreshMenuItem = menu.FindItem (Resource.Id.menuRefresh);
			menuExpandAll = menu.FindItem (Resource.Id.menuExpandAll);
			menuCollapseAll = menu.FindItem (Resource.Id.menuCollapseAll);

			UpdateFilterIcon ();

			// Fix that hides refresh button in SlidingMenu
			AdjustRefreshMenuItem ();

			(Activity as CommonFragmentScreen).DrawerOpened = handleDrawerOpened;
			(Activity as CommonFragmentScreen).DrawerClosed = handleDrawerClosed;

			base.OnCreateOptionsMenu (menu, inflater);
		}


		protected void LockFilterItem (bool doLock)
		{
			if (menuFilter != null)
				menuFilter.SetEnabled (!doLock && sportTypes.Count > 0);
		}

		void UpdateFilterIcon ()
		{
			if (menuFilter == null)
				return;

			// The active icon shows whenever a filter is set, even if it matches nothing.
			if (filterIds != null)
				menuFilter.SetIcon (Resource.Drawable.ic_action_filter_active);
			else
				menuFilter.SetIcon (Resource.Drawable.ic_action_filter);
		}

		#endregion

        void handleDrawerOpened()
        {
            // Hide the refresh and filter icons
            refreshMenuItem.SetVisible(false);
            menuFilter.SetVisible(false);
        }

        void handleDrawerClosed()
        {
            //  Show the refresh and filter icons
            refreshMenuItem.SetVisible(true);
            menuFilter.SetVisible(true);
        }
	}
}
