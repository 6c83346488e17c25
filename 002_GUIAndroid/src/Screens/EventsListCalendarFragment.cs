/*
 * Shows upcoming sport events grouped by calendar day in an expandable list, with an optional
 * sport-type filter. OnResume either reapplies the filter to events already in memory, or shows
 * cached sport types first and then fetches fresh ones through BetsManager. OnEventsReceived
 * rebuilds the day map and sets pendingCacheTimestamp, so SaveCache in OnStop writes the new data
 * back to CachingManager. ApplyEventsFilter always hands the adapter a copy built from
 * eventsByDate. Selected and available sport-type ids survive recreation through the saved
 * instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core;
using GUIAndroid.Adapters;
using MonoDroid.TimesSquare;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class EventsListCalendarFragment : RefreshableFragment
	{
		/// <summary>
		/// LoadCache passes the current UTC time minus this many seconds as the cutoff to
		/// CachingManager.GetData.
		/// </summary>
		const long CacheLifetimeSeconds = 300L;

		/// <summary>
		/// The complete, unfiltered day map; ApplyEventsFilter derives the displayed data from it.
		/// </summary>
		Dictionary<DateTime, List<SportEvent>> eventsByDate;
		/// <summary>
		/// Null means no filter; SetFilter turns an empty array into null.
		/// </summary>
		long[] selectedSportTypeIds;
		long[] availableSportTypeIds;
		Dictionary<long, SportType> sportTypes;
		/// <summary>
		/// Has a value only after fresh data arrives, so data read back from the cache is not
		/// rewritten by SaveCache.
		/// </summary>
		DateTime? pendingCacheTimestamp;
		IMenuItem filterMenuItem;
		CalendarEventsListAdapter calendarAdapter;
		ExpandableListView eventsListView;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;
			View view = inflater.Inflate (Resource.Layout.screen_events_list_calendar, container, false);

			// restore selected ids
			if (savedInstanceState != null) {
				// A selection already held in the field takes precedence over the saved one.
				if (this.selectedSportTypeIds == null) {
					selectedSportTypeIds = savedInstanceState.GetLongArray (global::b.a (15541));
				}
				availableSportTypeIds = savedInstanceState.GetLongArray (global::b.a (15293));
			}

			// init fragment
			if (eventsByDate == null) {
				eventsByDate = new Dictionary<DateTime, List<SportEvent>> ();
			}
			// The adapter starts with the full map; ApplyEventsFilter later replaces its data
			// through SetData.
			calendarAdapter = new CalendarEventsListAdapter (base.Activity, eventsByDate);

			eventsListView = view.FindViewById<ExpandableListView> (Resource.Id.lalFragmentExpViewList);
			eventsListView.SetAdapter (calendarAdapter);

			calendarAdapter.EventClicked = OnEventClicked;

			return view;
		}

		protected void OnEventClicked(SportEvent Event)
		{
			Intent intent = new Intent (Activity, typeof(BetsEventValuesScreen));
			// The event travels as a binary-serialized extra.
			intent.PutExtra (global::b.a (15789), Serializer.BinarySerializeObject (Event));
			Activity.StartActivity (intent);
			Activity.OverridePendingTransition (Resource.Animation.zoom_forward_in, Resource.Animation.zoom_forward_out);
		}

		public void SetFilter (long[] selectedIds)
		{
			// Example: new long[0] becomes null, so an empty selection behaves exactly like no
			// filter.
			if (selectedIds != null && selectedIds.Count () < 1) {
				selectedIds = null;
			}
			selectedSportTypeIds = selectedIds;
		}

		public void ApplyFilter (long[] selectedIds)
		{
			SetFilter (selectedIds);
			ApplyEventsFilter ();
			if (filterMenuItem != null) {
				// The filter action stays disabled while no sport types are loaded.
				filterMenuItem.SetEnabled (sportTypes.Count > 0);
			}
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			outState.PutLongArray (global::b.a (15541), selectedSportTypeIds);
			outState.PutLongArray (global::b.a (15293), availableSportTypeIds);
		}

		async Task SaveCache ()
		{
			try {
				// The timestamp is cleared only after a successful write, so a failed write is
				// retried on the next stop.
				if (pendingCacheTimestamp.HasValue) {
					await CachingManager.PutData<Dictionary<long, SportType>> (sportTypes, global::b.a (15244), pendingCacheTimestamp.Value);
					pendingCacheTimestamp = null;
				}
			} catch (Exception ex) {
				LogAnalyticsException (ex);
			}
		}

		protected void LockFilterItem(bool doLock)
		{
			if (filterMenuItem != null) {
				// Unlocking re-enables the item only when sport types exist.
				filterMenuItem.SetEnabled (!doLock && sportTypes.Count > 0);
			}
		}

		async Task LoadCache ()
		{
			ShowLoading ();
			try {
				string key = global::b.a (15244);
				DateTime timestamp = DateTime.UtcNow;
				// This flattens the sport type, championship and event hierarchy into one list.
				Dictionary<long, SportType> betTypes = await CachingManager.GetData<Dictionary<long, SportType>> (key, timestamp.AddSeconds (-CacheLifetimeSeconds));
				if (betTypes != null) {
					sportTypes = betTypes;
					List<SportEvent> events = new List<SportEvent> ();
					foreach (SportType betType in sportTypes.Values) {
						foreach (Championship championShip in betType.Championships.Values) {
							foreach (SportEvent sportEvent in championShip.Events.Values) {
								events.Add (sportEvent);
							}
						}
					}
					// Days are keys in ascending order; within a day events sort by start time,
					// then the sport type's Order, then the parent's Name. Events at 09:00
					// and 18:30 on one date share one group.
					eventsByDate = events.GroupBy (a => a.BeginTime.Date).OrderBy (a => a.Key).ToDictionary (a => a.Key, a => a.OrderBy (e => e.BeginTime).ThenBy (e => (e.Parent.Parent as SportType).Order).ThenBy (e => e.Parent.Name).ToList ());
					availableSportTypeIds = sportTypes.Keys.ToArray ();
				} else {
					// A cache miss or a failure leaves empty collections, so OnResume can read
					// sportTypes.Count.
					eventsByDate = new Dictionary<DateTime, List<SportEvent>> ();
					sportTypes = new Dictionary<long, SportType> ();
				}
			} catch (Exception ex) {
				eventsByDate = new Dictionary<DateTime, List<SportEvent>> ();
				sportTypes = new Dictionary<long, SportType> ();
				LogAnalyticsException (ex);
			}
			// Data that came from the cache never needs saving back.
			pendingCacheTimestamp = null;
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.events_list_calendar, menu);
			var refreshItem = menu.FindItem (Resource.Id.action_refresh);
			refreshMenuItem = refreshItem;

			var filterItem = menu.FindItem (Resource.Id.action_filter);
			filterMenuItem = filterItem;

			// The icon shows whether a filter is in effect when the menu is rebuilt.
			if (selectedSportTypeIds != null) {
				filterItem.SetIcon (Resource.Drawable.icn_toolbar_filter_set);
			} else {
				filterItem.SetIcon (Resource.Drawable.icn_toolbar_filter);
			}

			AdjustRefreshMenuItem ();

			if (Activity != null) {
				// The host activity is cast to CommonFragmentScreen, so that it hides both toolbar
				// actions while the drawer is open.
				var act = Activity as CommonFragmentScreen;
				act.DrawerOpened = OnDrawerOpened;
				act.DrawerClosed = OnDrawerClosed;
			}

			base.OnCreateOptionsMenu (menu, inflater);
		}

		void OnDrawerOpened ()
		{
			refreshMenuItem.SetVisible (false);
			filterMenuItem.SetVisible (false);
		}

		void OnDrawerClosed ()
		{
			refreshMenuItem.SetVisible (true);
			filterMenuItem.SetVisible (true);
		}

		void ApplyEventsFilter ()
		{
			Dictionary<DateTime, List<SportEvent>> event_dict = new Dictionary<DateTime, List<SportEvent>> ();

			// Days without a matching event are dropped. Example: with a filter of {5}, a day
			// holding only sport-type-3 events disappears.
			if (selectedSportTypeIds != null) {
				filterMenuItem.SetIcon (Resource.Drawable.icn_toolbar_filter_set);
				foreach (KeyValuePair<DateTime, List<SportEvent>> day in eventsByDate) {
					List<SportEvent> dayEvents = day.Value.Where (IsEventSelected).ToList ();
					if (dayEvents.Count > 0) {
						event_dict.Add (day.Key, dayEvents);
					}
				}
				event_dict = event_dict.OrderBy (a => a.Key).ToDictionary (a => a.Key, a => a.Value);
			} else {
				filterMenuItem.SetIcon (Resource.Drawable.icn_toolbar_filter);
				// With no filter this is a new dictionary, but the lists inside it are the same
				// ones eventsByDate holds.
				event_dict = eventsByDate.ToDictionary (a => a.Key, a => a.Value);
			}

			calendarAdapter.SetData (event_dict);
			calendarAdapter.NotifyDataSetChanged ();

			// The first group is expanded only when no group is open yet, so groups the user
			// opened stay open after refiltering. An empty result expands nothing.
			bool expandFirst = event_dict.Count > 0;
			for (int index = 0; index < event_dict.Count; index++) {
				if (eventsListView.IsGroupExpanded (index)) {
					expandFirst = false;
					break;
				}
			}
			if (expandFirst) {
				eventsListView.ExpandGroup (0);
			}
		}

		async void RefreshFromMenu ()
		{
			await RefreshEvents ();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;
			if (id == Resource.Id.action_refresh) {
				Activity.RunOnUiThread (RefreshFromMenu);
				return true;
			} else if (id == Resource.Id.action_filter) {
				// The dialog opens only once sport types are loaded, and the host activity must
				// implement IFilterableBySportTypes.
				if (sportTypes != null && sportTypes.Count > 0) {
					var act = Activity as IFilterableBySportTypes;
					act.ShowFilterRequested (sportTypes.Values.ToArray (), selectedSportTypeIds);
				}
				return true;
			} else {
				return base.OnOptionsItemSelected(item);
			}
		}

		public override async void OnResume ()
		{
			base.OnResume ();
			SetAnalyticsScreen (global::b.a (15253));
			// When events are already in memory, only the filter is reapplied. Otherwise the
			// cached data is shown first and then refreshed from the network.
			if (eventsByDate.Count >= 1) {
				ApplyEventsFilter ();
				HideLoading ();
			} else {
				await LoadCache ();
				if (sportTypes.Count > 0) {
					ApplyEventsFilter ();
				}
				await RefreshEvents ();
			}
			LockFilterItem (false);
		}

		public override async void OnStop ()
		{
			base.OnStop ();
			await SaveCache ();
		}

		private bool IsEventSelected(SportEvent sportEvent)
		{
			// Parent.Parent is the event's sport type (event, then championship, then sport type).
			// This is called only while a filter is set.
			return selectedSportTypeIds.Contains(sportEvent.Parent.Parent.Id);
		}

		public async Task RefreshEvents ()
		{
			try {
				// When ClearAsyncOperations reports true, no new request is started.
				if (ClearAsyncOperations ()) {
					return;
				}
				CancellationTokenSource cts = new CancellationTokenSource ();
				CancellationToken token = cts.Token;
				// The request's token source is registered in ctsList and removed only if it was
				// not cancelled.
				ctsList.Add (cts);
				AdjustRefreshMenuItem ();
				LockFilterItem (true);
				try {
					ShowLoading ();
					var result = await BetsManager.GetFutureLiveEventsTaskAsync (token, true, DateTime.Now, LanguageMapper.CurrentLanguage);
					// If the fragment was detached during the await, it stops before touching the
					// UI.
					if (Activity == null) {
						return;
					}
					HideLoading ();
					if (!token.IsCancellationRequested) {
						ctsList.Remove (cts);
					}
					AdjustRefreshMenuItem ();
					if (!token.IsCancellationRequested) {
						OnEventsReceived (result.Reply, result.Error);
					}
					refresher.Refreshing = false;
					// After each completed request the refresh item stays locked for 3 seconds,
					// then finally unlocks it if the fragment is still attached.
					LockRefreshItem (true);
					LockFilterItem (false);
					await Task.Delay (3000);
				} finally {
					if (Activity != null) {
						LockRefreshItem (false);
					}
				}
			} catch (Exception ex) {
				LogAnalyticsException (ex);
			}
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			if (!(refresher as View).Clickable) {
				await RefreshEvents ();
			}
			refresher.Refreshing = false;
		}

		public void OnEventsReceived(Dictionary<long, SportType> res, CallError error)
		{
			if (Activity != null) {
				if (error != null) {
					((Activity as SlidingMenuActivity)).ShowErrorDetails (Resource.String.cl_retry_axception, error, async delegate {
						await RefreshEvents ();
					});
					return;
				} else {
					((Activity as SlidingMenuActivity)).HideErrorDetails ();
				}

				sportTypes = res;
				eventsByDate = new Dictionary<DateTime, List<SportEvent>> ();
				// Marks the new data for SaveCache to persist on the next stop.
				pendingCacheTimestamp = DateTime.UtcNow;
				var bets = res.Values;
				var eeve = bets.SelectMany(a => a.Championships.Values).SelectMany(a => a.Events.Values).ToList();
				availableSportTypeIds = res.Keys.ToArray();
				// The same grouping as LoadCache: days as ascending keys, each day's events
				// ordered by start time, sport-type Order and then championship name.
				eventsByDate = eeve.GroupBy (a => a.BeginTime.Date).OrderBy (a => a.Key).ToDictionary (a => a.Key, a => a.OrderBy (e => e.BeginTime).ThenBy (e => (e.Parent.Parent as SportType).Order).ThenBy (e => e.Parent.Name).ToList ());

				ApplyEventsFilter ();
			}
		}
	}
}
