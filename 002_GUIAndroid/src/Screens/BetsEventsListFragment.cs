/*
 * A fragment that lists offline betting events in an expandable list, with one group per
 * championship, and can limit them to events that begin within a chosen time window. NewInstance
 * stores the championship ids in Arguments, and OnCreateView restores them, with the collapsed
 * group ids, from saved state or Arguments before creating the adapter. OnResume reads the filter
 * index and either rebinds the data in memory or loads the cache and then fetches. refreshEvents
 * stores the reply in SportsFromEvents and passes it through OnEventsReceived to BindEventList,
 * which builds the filtered ChampionshipsFromEvents for the adapter. OnStop writes the data back
 * to the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;

using Core.BL;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
	public class BetsEventsListFragment : RefreshableFragment
	{
		#region Constants

		/// <summary>
		/// Bundle keys for the selected championship ids and for the collapsed group ids, used in
		/// Arguments and in saved instance state.
		/// </summary>
		const string CHAMPIONSHIP_IDS = "CHAMPIONSHIP_IDS";
		const string COLLAPSED_GROUPS = "COLLAPSED_GROUPS";
		/// <summary>
		/// A value in seconds; OnResume and LoadCachedEvents subtract it from DateTime.UtcNow to
		/// get the oldest timestamp they accept.
		/// </summary>
		const long CACHE_AGE = 600L; // 10 minutes
		const string CACHE_KEY = "BA_CHAMP_DICT";
		/// <summary>
		/// Settings key whose stored long is read in OnResume as currentFilterIndex.
		/// </summary>
		public const string CURRENT_FILTER_KEY = "BA_Current_Filter";
		const string ANALYTICS_SCREEN = "ANALYTICS_SCREEN_NAME";

		#endregion

		#region Fields

		/// <summary>
		/// The whole reply from the last successful fetch or cache load; BindEventList reads it and
		/// SaveCachedEvents writes it to the cache.
		/// </summary>
		Dictionary<long, SportType> SportsFromEvents = new Dictionary<long, SportType>();
		/// <summary>
		/// The filtered set given to the adapter; EventSelectedHandler maps list positions to it
		/// through its enumeration order.
		/// </summary>
		Dictionary<long, Championship> ChampionshipsFromEvents = new Dictionary<long, Championship>();
		/// <summary>
		/// Ids of the groups the user collapsed, kept so BindEventList does not expand them again.
		/// </summary>
		List<long> collapsedChampionshipIDs = new List<long>();

		long[] championshipIds = new long[]{};

		Dictionary<long, Championship> ChampionshipsWithEvents = new Dictionary<long, Championship>();

		/// <summary>
		/// UTC time of the last successful fetch; null after a cache load or save, which OnResume
		/// treats as unknown age.
		/// </summary>
		DateTime? lastRefresh;
		/// <summary>
		/// 0 means no time filter; values 1 to 7 pick a window in BindEventList.
		/// </summary>
		int currentFilterIndex;

		OfflineBetsChampionshipsExpandableListAdapter championshipsAdapter;

		ExpandableListView expandableList;
		IMenuItem filterMenuItem;
		IMenuItem expandAllMenuItem;
		IMenuItem collapseAllMenuItem;

		#endregion

		#region Methods

		public BetsEventsListFragment ()
		{
		}

		public static BetsEventsListFragment NewInstance (long[] championshipIds)
		{
			var fragment = new BetsEventsListFragment { Arguments = new Bundle () };

			fragment.Arguments.PutLongArray (CHAMPIONSHIP_IDS, championshipIds);

			return fragment;
		}

		#region Fragment Lifecycle Methods

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Without this flag, OnCreateOptionsMenu is not called for the fragment.
			HasOptionsMenu = true;
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.ba, menu);

			this.filterMenuItem = menu.FindItem (Resource.Id.ba_filterItem);
			this.refreshMenuItem = menu.FindItem (Resource.Id.ba_refreshItem);
			this.expandAllMenuItem = menu.FindItem (Resource.Id.ba_expandAllItem);
			this.collapseAllMenuItem = menu.FindItem (Resource.Id.ba_collapseAllItem);

			AdjustRefreshMenuItem ();
			AdjustFilterMenuItem ();

			base.OnCreateOptionsMenu (menu, inflater);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			var itemID = item.ItemId;

			switch (itemID) {
				case Resource.Id.ba_refreshItem:
					((Activity)Activity).RunOnUiThread (RefreshEvents);
					return true;
				case Resource.Id.ba_filterItem:
					ShowFilters ();
					return true;
				case Resource.Id.ba_collapseAllItem:
					// The list is cleared first so each group id is added exactly once by the
					// loop.
					collapsedChampionshipIDs.Clear ();
					for (int i = 0; i < championshipsAdapter.GroupCount; i++) 
					{
						collapsedChampionshipIDs.Add (championshipsAdapter.GetGroupId (i));
						expandableList.CollapseGroup (i);
					}
					return true;
				case Resource.Id.ba_expandAllItem:
					collapsedChampionshipIDs.Clear ();
					for (int i = 0; i < championshipsAdapter.GroupCount; i++) 
						expandableList.ExpandGroup (i);
					return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		/// <summary>
		/// Fetches only when refresher is not clickable, but the refreshing indicator is cleared in
		/// either case.
		/// </summary>
		protected override async void HandleRefresh(object sender, System.EventArgs e)
		{
			if (!this.refresher.Clickable) 
			{
				await this.refreshEvents ();
			}

			this.refresher.Refreshing = false;
		}

		public async Task refreshEvents()
		{
			try
			{
				// When ClearAsyncOperations returns true, no new fetch is started.
				if (this.ClearAsyncOperations ()) 
				{
					return;
				}

				CancellationTokenSource cts;
				CancellationToken token;

				cts = new CancellationTokenSource ();

				token = cts.Token;

				// The source is registered in the shared ctsList so other code can cancel this
				// fetch.
				ctsList.Add (cts);

				AdjustRefreshMenuItem ();

				try 
				{
					// In order to show the loading message
					ShowLoading();

					var res = await BetsManager.GetOfflineEventsByChampTaskAsync (token, championshipIds, false, LanguageMapper.CurrentLanguage);

					HideLoading();

					// A null Activity means the fragment is detached, so all UI work is skipped.
					if (Activity != null) 
					{
						if (!token.IsCancellationRequested) 
						{
							ctsList.Remove (cts);
						}

						// Only a successful reply replaces SportsFromEvents and sets lastRefresh;
						// after an error the earlier data stays in place.
						if (res.Error == null) 
						{
							SportsFromEvents = res.Reply;
							lastRefresh = DateTime.UtcNow;
						}           

						AdjustRefreshMenuItem ();

						if (!token.IsCancellationRequested) 
						{
							OnEventsReceived(res.Reply, res.Error);
						}

						this.refresher.Refreshing = false;

						// The refresh item stays locked for 3 seconds after each completed fetch,
						// and the finally block unlocks it even if an exception is thrown.
						LockRefreshItem(true);
						await Task.Delay(3000);
					}
				} 
				finally 
				{
					if(Activity != null)
					{
						LockRefreshItem(false);
					}
				}
			}
			catch (Exception ex) 
			{
				// Exceptions are logged rather than rethrown, because the callers are async void
				// methods.
				LogAnalyticsException (ex);
			}
		}

		/// <summary>
		/// On error, shows the error details with RefreshEvents as the retry action. Otherwise,
		/// rebuilds ChampionshipsWithEvents with only the selected championship ids and rebinds the
		/// list.
		/// </summary>
		public void OnEventsReceived(Dictionary<long, SportType> res, CallError error)
		{
			if (error != null) 
			{
				(Activity as SlidingMenuActivity).ShowErrorDetails (
					Resource.String.bets_filtering_error_save_config, error, RefreshEvents);

				return;
			}

			ChampionshipsWithEvents.Clear ();

			foreach (SportType sport in res.Values) 
			{
				foreach (Championship champ in sport.Championships.Values) 
				{
					if (this.championshipIds.Contains (champ.Id)) 
					{
						ChampionshipsWithEvents.Add (champ.Id, champ);
					}
				}
			}

			this.BindEventList ();
		}

		void BindEventList ()
		{
			// The window is local time now plus an offset. For example, index 3 gives now + 4
			// hours, so an event two hours ahead is kept and one five hours ahead is dropped.
			DateTime filterDate = System.DateTime.Now;

			switch (currentFilterIndex) {
			    case 1:
				    filterDate = filterDate.AddHours(1);
				    break;
			    case 2:
				    filterDate = filterDate.AddHours(2);
				    break;
			    case 3:
				    filterDate = filterDate.AddHours(4);
				    break;
			    case 4:
				    filterDate = filterDate.AddHours(6);
				    break;
			    case 5:
				    filterDate = filterDate.AddHours(12);
				    break;
			    case 6:
				    filterDate = filterDate.AddDays(1);
				    break;
			    case 7:
				    filterDate = filterDate.AddDays(2);
				    break;
			}

			AdjustFilterMenuItem ();

			ChampionshipsFromEvents.Clear ();

			foreach (SportType t in this.SportsFromEvents.Values) 
			{
				// Filtered championships get the cloned sport as Parent, so the objects held in
				// SportsFromEvents are not changed.
				SportType newT = (SportType)t.Clone();

				if (this.currentFilterIndex > 0)
				{
					// Takes championships that have at least one event before filterDate, clones
					// each one and swaps in only those events; empty results are skipped.
					foreach (Championship q in t.Championships.Values.Where(chmp => chmp.Events.Values.Where(ev => ev.BeginTime < filterDate).Count() > 0).ToDictionary(i => i.Id).Values)
					{
						Championship camp = (Championship)q.Clone();
						camp.Parent = newT;
						camp.Events = q.Events.Values.Where(ev => ev.BeginTime < filterDate).ToDictionary(i => i.Id);

						if (camp.Events.Count > 0) 
						{
							ChampionshipsFromEvents.Add(camp.Id, camp);
						}
					}
				} 
				else 
				{
					// With no filter, the original championship objects are added without cloning.
					foreach (var chmp in t.Championships) 
					{
						ChampionshipsFromEvents.Add(chmp.Key, chmp.Value);
					}
				}
			}

			championshipsAdapter.SetData (ChampionshipsFromEvents);
			championshipsAdapter.NotifyDataSetChanged ();

			// Every group is expanded after a rebind unless the user collapsed its id.
			if (ChampionshipsFromEvents.Count > 0) {
				for (int i = 0; i < championshipsAdapter.GroupCount; i++) {
					if (!collapsedChampionshipIDs.Contains (championshipsAdapter.GetGroupId (i))) {
						expandableList.ExpandGroup (i);
					}
				}
			}

			// The hint tells apart having no data at all from having data with no events in the
			// window.
			if (ChampionshipsFromEvents.Count < 1) {
				if (SportsFromEvents.Count > 0) {
					ShowHint (Resource.String.lsel_search_no_events);
				} else {
					ShowHint (Resource.String.lbts_error_getting_betting_offers);
				}
			} else {
				HideHint ();
			}
		}

		void AdjustFilterMenuItem ()
		{
			var menuItem = this.filterMenuItem;

			if (menuItem == null) return;

			if (this.currentFilterIndex > 0) 
			{
				menuItem.SetIcon (Resource.Drawable.white_filter);
			} 
			else 
			{
				menuItem.SetIcon (Resource.Drawable.white_filter_off);
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.bets_events_list_fragment, container, false);

			long[] list = null;

			// Saved state takes priority over Arguments, so a recreated fragment keeps its ids and
			// its collapsed groups.
			if (savedInstanceState != null) {
				this.championshipIds = savedInstanceState.GetLongArray (CHAMPIONSHIP_IDS);

				list = savedInstanceState.GetLongArray (COLLAPSED_GROUPS);
			} 
			else 
			{
				this.championshipIds = Arguments.GetLongArray (CHAMPIONSHIP_IDS);
			}

			if (list != null) 
			{
				collapsedChampionshipIDs = list.ToList ();
			} 
			else 
			{
				collapsedChampionshipIDs = new List<long>();
			}

			// The adapter starts with ChampionshipsWithEvents; BindEventList later replaces its
			// data with ChampionshipsFromEvents through SetData.
			this.championshipsAdapter = new OfflineBetsChampionshipsExpandableListAdapter(Activity, this.ChampionshipsWithEvents);

			this.expandableList = view.FindViewById<ExpandableListView>(Resource.Id.bets_expandable_championships);

			this.expandableList.SetRecyclerListener(new ChampionshipsExpandableListAdapter.RecyclerListener());

			this.expandableList.ChildClick += EventSelectedHandler;
			this.expandableList.GroupCollapse += OnGroupCollapse;
			this.expandableList.GroupExpand += OnGroupExpand;
			this.expandableList.SetAdapter (this.championshipsAdapter);

			return view;
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			outState.PutLongArray (CHAMPIONSHIP_IDS, this.championshipIds);
			// Collapsed ids are saved so they survive recreation of the fragment.
			outState.PutLongArray (COLLAPSED_GROUPS, this.collapsedChampionshipIDs.ToArray ());
		}

		public override async void OnResume ()
		{
			base.OnResume ();

			this.SetAnalyticsScreen (ANALYTICS_SCREEN);

			this.currentFilterIndex = (int)SettingsManager.localSettings.GetLong (CURRENT_FILTER_KEY, 0L);

			// Cached data is reloaded and then fetched fresh when nothing is held in memory or the
			// last successful fetch is older than CACHE_AGE. For example, a fetch at 12:00:00 UTC
			// means a resume at 12:10:01 reloads. When lastRefresh is null (SaveCachedEvents
			// clears it on stop, and cached data has none) the age is unknown, so it reloads too.
			if (this.SportsFromEvents.Count < 1 || !this.lastRefresh.HasValue || this.lastRefresh.Value < DateTime.UtcNow.AddSeconds (-(double)CACHE_AGE))
			{
				await this.LoadCachedEvents ();

				// Cached data is shown at once only if it contains a selected championship; a
				// fresh fetch follows in every case.
				if (this.SportsFromEvents.Count > 0)
				{
					bool hasSelectedChampionships = this.SportsFromEvents.Values
						.SelectMany (sport => sport.Championships.Values)
						.Any (champ => this.championshipIds.Contains (champ.Id));

					if (hasSelectedChampionships)
					{
						this.OnEventsReceived (this.SportsFromEvents, null);
					}
				}

				await this.refreshEvents ();
			}
			else
			{
				// The data in memory is recent enough, so the list is rebound without a network
				// call.
				this.OnEventsReceived (this.SportsFromEvents, null);
				this.HideLoading ();
			}
		}

		public override void OnPause ()
		{
			base.OnPause ();
		}

		public override async void OnStop ()
		{
			base.OnStop ();

			// Saves the current data so a later OnResume can show it before the fetch finishes.
			await this.SaveCachedEvents ();
		}

		public override void OnAttach (Context context)
		{
			base.OnAttach (context);

			// EventSelectedHandler and ShowFilters cast Activity to these interfaces, so attaching
			// fails early if the host lacks either one.
			if (!(context is IFilterableByBeginDate))
				throw new NotImplementedException("Context does not implments to IFilterableByBeginDate");

			if (!(context is IEventSelectionListener))
				throw new NotImplementedException("Context does not implments to IEventSelectionListener");
		}

		#endregion

		#region Championship List Methods

		void EventSelectedHandler (object sender, ExpandableListView.ChildClickEventArgs e)
		{
			try {
				// Group and child positions are resolved with ElementAt on dictionary order, which
				// relies on the adapter listing groups and events in the same order.
				var group = this.ChampionshipsFromEvents.ElementAt (e.GroupPosition);
				var champ = group.Value;
				var @event = champ.Events.ElementAt (e.ChildPosition);
				SportEvent sel = @event.Value;

				(Activity as IEventSelectionListener).EventSelected (sel);
			} catch (Exception ex) {
				LogAnalyticsException (ex);
			}
		}

		void OnGroupCollapse (object sender, ExpandableListView.GroupCollapseEventArgs e)
		{
			var groupID = championshipsAdapter.GetGroupId (e.GroupPosition);

			// If the titles does not contain the group ID then i add it
			if (!this.collapsedChampionshipIDs.Contains (groupID)) 
			{
				this.collapsedChampionshipIDs.Add (groupID);
			}
		}

		void OnGroupExpand (object sender, ExpandableListView.GroupExpandEventArgs e)
		{
			var groupID = championshipsAdapter.GetGroupId (e.GroupPosition);

			// If the titles contains the group ID then i eliminate it
			if (this.collapsedChampionshipIDs.Contains (groupID)) 
			{
				// RemoveAll also removes any duplicate entries of the id.
				collapsedChampionshipIDs.RemoveAll (id => id == groupID);
			}
		}

		#endregion

		void ShowFilters ()
		{
			(Activity as IFilterableByBeginDate).ShowFilterRequested(Resources.GetStringArray(Resource.Array.BetsFilterByDateEntries), currentFilterIndex);
		}

		async void RefreshEvents()
		{
			await this.refreshEvents();
		}

		async Task SaveCachedEvents()
		{
			try
			{
				// The cache is written only after a successful fetch since the last load or save,
				// and it is stamped with that fetch time. Clearing lastRefresh afterwards makes
				// the next OnResume load again.
				if (this.lastRefresh.HasValue)
				{
					await CachingManager.PutData<Dictionary<long, SportType>>(this.SportsFromEvents, CACHE_KEY, this.lastRefresh.Value);
				}

				this.lastRefresh = null;
			}
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}

		async Task LoadCachedEvents()
		{
			try
			{
				DateTime timeToDeprecateCache = DateTime.UtcNow;
				// The cache key is passed with a cutoff of now minus CACHE_AGE seconds; a null
				// result or an exception leaves SportsFromEvents as an empty dictionary.
				var result = await CachingManager.GetData<Dictionary<long, SportType>>(CACHE_KEY, timeToDeprecateCache.AddSeconds(-(double)CACHE_AGE));

				if (result != null)
				{
					this.SportsFromEvents = result;
				}
				else
				{
					this.SportsFromEvents = new Dictionary<long, SportType>();
				}
			}
			catch (Exception ex)
			{
				this.SportsFromEvents = new Dictionary<long, SportType>();
				LogAnalyticsException(ex);
			}

			// Loaded data has no known fetch time, so lastRefresh stays null until the next
			// successful fetch.
			this.lastRefresh = null;
		}

		#endregion
	}
}
