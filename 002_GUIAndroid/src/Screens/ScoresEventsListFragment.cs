/*
 * Shows one day's scores as an expandable list of championships, with day-by-day navigation, a
 * filter by sport type and a remembered set of collapsed groups. A date change, a resume or a
 * refresh calls refreshScores, which fetches the day's payload through ScoresManager and hands it
 * to OnScoresReceived. That method flattens every sport's championships into allChampionships, and
 * FilterEvents narrows them into filteredChampionships for the adapter. The selected date is kept
 * both in a field and, binary-serialized, in the fragment Arguments, so a rebuilt fragment reopens
 * on the same day. The host activity must implement both filter interfaces or attaching fails.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using Core.BL;
using System;
using SupportV7Toolbar = Android.Support.V7.Widget.Toolbar;
using PopupMenu = Android.Support.V7.Widget.PopupMenu;
using Android.Views;
using Android.Util;
using System.Linq;
using Core.DL;
using Android.Graphics;
using Android.Support.V4.App;
using System.Threading.Tasks;
using System.Threading;
using Core.BL.Managers;
using System.Globalization;
using Core;
using Android.Preferences;

namespace GUIAndroid.Screens
{
	[Activity (Label = "", ConfigurationChanges=ConfigChanges.Orientation |
		ConfigChanges.KeyboardHidden |
		ConfigChanges.ScreenSize)]
	public class ScoresEventsListFragment : RefreshableFragment
	{
		const string CACHE_DATE_KEY = "score_date";
		/// <summary>
		/// The persistent cache key of the day's scores, kept per date.
		/// </summary>
		const string KEY_OFFLINE_SCORES = "OFFLINE_SCORES";
		/// <summary>
		/// When true, OnCreateView keeps the existing dictionaries and OnResume reuses any loaded
		/// scores instead of fetching again; OnResume resets it to false, so it covers one resume
		/// only.
		/// </summary>
		public bool DoNotRefetchData = false;
		const long NEXT_PREV_DAY_DELAY = 300L;

		/// <summary>
		/// Set only on a successful fetch and cleared after a cache load; persistScoresOnBackground
		/// writes to the persistent cache only while it holds a value.
		/// </summary>
		Dictionary<long /*SportId*/, SportType> allScores = new Dictionary<long, SportType>();
		DateTime? loadScoresOnBackgroundForDate = null;
		Dictionary<long /*ChampionshipId*/, Championship> allChampionships = new Dictionary<long, Championship>();
		Dictionary<long /*ChampionshipId*/, Championship> filteredChampionships = new Dictionary<long, Championship> ();
		SportTypePayloadCompletedEventArgs SportTypePayload;
		/// <summary>
		/// Holds championship ids rather than list positions, so a group stays collapsed after the
		/// filter or the data changes its position.
		/// </summary>
		List<long> collapsedGroups;
		OfflineChampionshipsExpandableListAdapter ChampionshipsListView;
		ExpandableListView ExpListView;
		IMenuItem filterMenuItem;
		IMenuItem expandAllMenuItem;
		IMenuItem collapseAllMenuItem;
		/// <summary>
		/// Null means no sport-type filter; SetFilter turns an empty array into null.
		/// </summary>
		long[] selectedSportTypes;
		/// <summary>
		/// Set to the sport ids of the last loaded scores, or to an empty array after a failed
		/// fetch.
		/// </summary>
		long[] selectedDisciplines;
		DateTime selectedDate;

	    public static ScoresEventsListFragment NewInstance(DateTime initialDate)
		{
			// Stores the date as serialized bytes because OnCreateView and setDate read and write
			// it in that form under CACHE_DATE_KEY.
			var frag = new ScoresEventsListFragment { Arguments = new Bundle () };
			frag.Arguments.PutByteArray (CACHE_DATE_KEY, Serializer.BinarySerializeObject(initialDate));
			return frag;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.live_event_select, container, false);
			HasOptionsMenu = true;

			long[] savedCollapsedGroups;
			if (savedInstanceState != null)
			{
				// A saved state takes precedence over Arguments, so the day shown before
				// recreation is restored.
				selectedDate = Serializer.BinaryDeserializeObject<DateTime> (savedInstanceState.GetByteArray (CACHE_DATE_KEY));

				// A filter already set on this instance, for example through SetFilter before the
				// view exists, wins over the saved one.
				long[] some = selectedSportTypes;
				if (some == null)
					selectedSportTypes = savedInstanceState.GetLongArray("selectedSportTypes");

				selectedDisciplines = savedInstanceState.GetLongArray ("selectedDisciplines");
				savedCollapsedGroups = savedInstanceState.GetLongArray ("collapsedGroups");
			} 
			else 
			{
				selectedDate = Serializer.BinaryDeserializeObject<DateTime> (Arguments.GetByteArray (CACHE_DATE_KEY));
				savedCollapsedGroups = Arguments.GetLongArray ("collapsedGroups");
			}

			if (savedCollapsedGroups == null)
				collapsedGroups = new List<long> ();
			else
				collapsedGroups = savedCollapsedGroups.ToList ();

			ExpListView = view.FindViewById<ExpandableListView>(Resource.Id.expandable_list_view);
			ExpListView.GroupExpand += OnGroupExpand;
			ExpListView.GroupCollapse += OnGroupCollapse;

			// Unless reuse was requested, every new view starts with empty score and championship
			// maps, so the first resume fetches again.
			if (DoNotRefetchData == false)
			{
				allScores = new Dictionary<long, SportType>();
				allChampionships = new Dictionary<long, Championship>();
				filteredChampionships = new Dictionary<long, Championship>();
			}
			if (allScores == null)
				allScores = new Dictionary<long, SportType>();

			if (allChampionships == null)
				allChampionships = new Dictionary<long, Championship>();

			if (filteredChampionships == null)
				filteredChampionships = new Dictionary<long, Championship>();
			
			// The adapter starts on the current filteredChampionships; FilterEvents later hands it
			// each rebuilt dictionary through SetData.
			ChampionshipsListView = new OfflineChampionshipsExpandableListAdapter (Activity, filteredChampionships);
			SportTypePayload = new SportTypePayloadCompletedEventArgs (null, 0L, null);
			ExpListView.SetAdapter (ChampionshipsListView);
			ExpListView.SetRecyclerListener (new ChampionshipsExpandableListAdapter.RecyclerListener());
			var dateTitleBtn = view.FindViewById<Button>(Resource.Id.dateTitle);
			dateTitleBtn.Click += DateTitle_Click;
            var prevDayBtn = view.FindViewById<Button>(Resource.Id.prev_day);
			prevDayBtn.Click += PrevDayBtn_Click;
            var nextDayBtn = view.FindViewById<Button>(Resource.Id.next_day);
			nextDayBtn.Click += NextDayBtn_Click;

			return view;
		}

		/// <summary>
		/// Refreshes without clearing the list, and always stops the pull-to-refresh spinner
		/// afterwards.
		/// </summary>
		protected override async void HandleRefresh (object sender, EventArgs e)
		{
			if (refresher.Clickable == false)
				await refreshScores (clearData: false);

			refresher.Refreshing = false;
		}

		/// <summary>
		/// Passes tomorrow as the latest date the date picker may offer, which matches the limit in
		/// AdjustNextDayAvailability.
		/// </summary>
		void DateTitle_Click (object sender, EventArgs e)
		{
			(Activity as IFilterableByDate).ShowFilterRequested (selectedDate, DateTime.Today.AddDays (1));
		}

		async void PrevDayBtn_Click (object sender, EventArgs e)
		{
			await getPrevDay ();
		}

		async void NextDayBtn_Click (object sender, EventArgs e)
		{
			await getNextDay ();
		}

		/// <summary>
		/// Maps the group position to a championship id by its enumeration position in
		/// filteredChampionships, the dictionary last given to the adapter.
		/// </summary>
		protected void OnGroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
		{
			collapsedGroups.Remove (filteredChampionships.ElementAt (e.GroupPosition).Key);
		}

		protected void OnGroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e)
		{
			collapsedGroups.Add (filteredChampionships.ElementAt (e.GroupPosition).Key);
		}

		/// <summary>
		/// Keeps Arguments in sync with the field, so a fragment rebuilt from its arguments reopens
		/// on this day.
		/// </summary>
		public void setDate(DateTime selectedDate)
		{
			this.selectedDate = selectedDate;
			Arguments.PutByteArray (CACHE_DATE_KEY, Serializer.BinarySerializeObject(this.selectedDate));
		}

		protected void AdjustNextDayAvailability()
		{
			var nextDayButton = View.FindViewById<Button> (Resource.Id.next_day);
			// Next stays enabled while the date is before tomorrow: on today it is enabled, and
			// once the date reaches tomorrow it is disabled.
			if (nextDayButton != null)
				nextDayButton.Enabled = selectedDate < DateTime.Today.AddDays (1);
		}

		/// <summary>
		/// The list is cleared and refetched only when the day actually changed or nothing is
		/// loaded yet; asking again for the same day with scores present refreshes in place.
		/// </summary>
		async Task GetDay(DateTime day)
		{
			try
			{
				var dateChanged = selectedDate != day;
				selectedDate = day;
				updateDateTitle();
				(Activity as SlidingMenuActivity).HideHint();
				setDate(selectedDate);
				AdjustNextDayAvailability();
				await refreshScores(dateChanged || allScores.Count < 1);
			}
			catch(Exception ex)
			{
				LogAnalyticsException (ex);
			}
		}

		protected async Task getNextDay()
		{
			var nextDate = selectedDate.AddDays (1);
			await GetDay(nextDate);
		}

		protected async Task getPrevDay()
		{
			var prevDate = selectedDate.AddDays(-1);
			await GetDay(prevDate);
		}

        private void updateDateTitle()
        {
            if (View != null)
            {
                ((TextView) View.FindViewById<Button>(Resource.Id.dateTitle)).Text = selectedDate.ToString ("dd/MM/yyyy", CultureInfo.CreateSpecificCulture (Resources.Configuration.Locale.Language));
            }
        }

		/// <summary>
		/// Saves the filter, the sport ids, the date and the collapsed championship ids, which
		/// OnCreateView restores.
		/// </summary>
		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			outState.PutLongArray ("selectedSportTypes", selectedSportTypes);
			outState.PutLongArray ("selectedDisciplines", selectedDisciplines);
			outState.PutByteArray(CACHE_DATE_KEY, Serializer.BinarySerializeObject(selectedDate));
			if (collapsedGroups != null)
				outState.PutLongArray("collapsedGroups", collapsedGroups.ToArray ());
		}

        public override async void OnResume()
        {
            base.OnResume();

            updateDateTitle();
            AdjustNextDayAvailability();
            SetAnalyticsScreen("ScoresEventsList");

            // A fetch runs unless reuse was requested and scores are present; the list is cleared
            // first only when it is empty. Otherwise the kept data is only filtered again.
            if (DoNotRefetchData == false || allScores.Count < 1)
            {
                ShowLoading();
                await refreshScores(allScores.Count < 1);
            }
            else
            {
                HideLoading();
                FilterEvents(showHint: true);
            }

            DoNotRefetchData = false;
        }

        public override void OnStop()
        {
            base.OnStop();
        }

		/// <summary>
		/// Writes allScores to the persistent cache under KEY_OFFLINE_SCORES and the current
		/// selectedDate; errors are logged and swallowed.
		/// </summary>
		private async Task persistScoresOnBackground()
		{
			try
			{
				if (loadScoresOnBackgroundForDate.HasValue)
					await CachingManager.PutPersistentData<Dictionary<long /*SportId*/, SportType>>(allScores, KEY_OFFLINE_SCORES, selectedDate);
			}
			catch (Exception ex)
			{
				LogAnalyticsException (ex);
			}
		}
		
		/// <summary>
		/// Reloads allScores for selectedDate from the persistent cache, falling back to an empty
		/// map when nothing is stored or the read throws, then rebuilds the championship index and
		/// the sport ids from it. It does not call FilterEvents, so the list only changes on the
		/// next filtering.
		/// </summary>
		private async Task loadEventsScoresOnBackground()
		{
			try
			{
                var scores = await CachingManager.GetPersistentData<Dictionary<long /*SportId*/, SportType>>(KEY_OFFLINE_SCORES, selectedDate);
                allScores = scores == null ? new Dictionary<long, SportType>() : scores;
			}
			catch (Exception ex) 
			{
				allScores = new Dictionary<long, SportType>();
				LogAnalyticsException (ex);
			}
            allChampionships = new Dictionary<long, Championship>();
            selectedDisciplines = allScores.Keys.ToArray();
            foreach (var sport in allScores.Values)
            {
                foreach (var champ in sport.Championships.Values)
                {
                    // Championship ids must be unique across all sports, because Dictionary.Add
                    // throws on a duplicate key.
                    allChampionships.Add(champ.Id, champ);
                }
            }

			loadScoresOnBackgroundForDate = null;
		}

		protected void LockFilterItem(bool doLock)
		{
			if (filterMenuItem != null)
				filterMenuItem.SetEnabled (!doLock && allScores.Count > 0);
		}

		public async Task refreshScores(bool clearData = false)
		{
			try
			{
				// When ClearAsyncOperations returns true, no new fetch is started.
				if (ClearAsyncOperations())
					return;

				// Each fetch registers its own token source in ctsList, so it can be told apart
				// from a superseded one.
				CancellationTokenSource cts = new CancellationTokenSource();
				ctsList.Add(cts);
				CancellationToken ct = cts.Token;

				AdjustRefreshMenuItem ();
				LockFilterItem (true);

				try 
				{
					if (clearData)
					{
						ShowLoading ();
						ChampionshipsListView.SetData (new Dictionary<long, Championship> ());
						ChampionshipsListView.NotifyDataSetChanged ();
					}

					var payload = await ScoresManager.GetScoresTask (ct, selectedDate, 0L, LanguageMapper.CurrentLanguage);
					// The fragment may have been detached while awaiting; then the result is
					// dropped and nothing touches the UI.
					if (Activity == null)
						return;

					if (!ct.IsCancellationRequested)
						ctsList.Remove (cts);
					
					HideLoading ();
					AdjustRefreshMenuItem ();
					// A cancelled fetch still hides the loading indicator but never replaces the
					// shown data.
					if (!ct.IsCancellationRequested)
						OnScoresReceived (payload.NewOrModifiedItems, payload.Error);
					
					refresher.Refreshing = false;

					LockFilterItem (false);
					LockRefreshItem (true);
					// The refresh item stays locked for 3 seconds after each fetch; the finally
					// block unlocks it, unless the fragment is detached.
					await Task.Delay (3000);
				}
				finally
				{
					if (Activity != null)
						LockRefreshItem (false);
				}

				cts = null;
				ct = default(CancellationToken);
			}
			catch (Exception ex)
			{
				LogAnalyticsException (ex);
			}
		}

		public void OnScoresReceived(Dictionary<long /*SportId*/, SportType> res, CallError error)
		{
			if (Activity == null)
				return;

			// Cleared first, so an error leaves an empty list and the no-championship hint.
			allChampionships.Clear ();
			if (error != null)
			{
				FilterEvents (showHint: true);
				selectedDisciplines = new long[0];
				(Activity as SlidingMenuActivity).ShowHint (Resource.String.no_filtered_championship_available);
				// An API error with code 1 stops at the no-championship hint; any other error also
				// shows the connection hint and error details, with a retry that refreshes without
				// clearing.
				if (error.Code == 1L && error.ErrorType == CallError.ErrorTypes.API)
					return;

				(Activity as SlidingMenuActivity).ShowHint (Resource.String.connection_error);
				(Activity as SlidingMenuActivity).ShowErrorDetails (Resource.String.connection_error, error, async () => await refreshScores (clearData: false));
				return;
			}

			loadScoresOnBackgroundForDate = selectedDate;
			(Activity as SlidingMenuActivity).HideErrorDetails ();
			selectedDisciplines = res.Keys.ToArray ();
			allScores = res;
			(Activity as SlidingMenuActivity).HideHint ();
			foreach (var sport in res.Values)
			{
				foreach (var champ in sport.Championships.Values)
				{
					allChampionships.Add (champ.Id, champ);
				}
			}

			FilterEvents (showHint: true);
		}

		public void FilterEvents(bool showHint = true)
		{
			// Keeps only championships whose parent sport id is selected, e.g. with
			// selectedSportTypes {1}, a championship under sport 1 stays and one under sport 2 is
			// dropped.
			if (selectedSportTypes != null)
				filteredChampionships = allChampionships.Values.Where(c => selectedSportTypes.Contains(c.Parent.Id)).ToDictionary(c=>c.Id);
			else
				filteredChampionships = allChampionships.ToDictionary(p=>p.Key, p=>p.Value);

			AdjustFilterIcon ();

			// With nothing to show, the hint tells an empty day apart from a day whose
			// championships are all filtered out.
			if (filteredChampionships.Count == 0 && showHint)
			{
				if (allChampionships.Count == 0)
					(Activity as SlidingMenuActivity).ShowHint(Resource.String.no_filtered_championship_available);
				else
					(Activity as SlidingMenuActivity).ShowHint(Resource.String.no_filtered_championship_hint);
			}
			else
				(Activity as SlidingMenuActivity).HideHint ();

			ChampionshipsListView.SetData (filteredChampionships);
			ChampionshipsListView.NotifyDataSetChanged ();
			// Groups are expanded by default; only ids recorded in collapsedGroups are left
			// collapsed.
			for (var i = 0; i < ChampionshipsListView.GroupCount; i++)
			{
				if (collapsedGroups.Contains (filteredChampionships.ElementAt (i).Key))
					continue;
				ExpListView.ExpandGroup(i);
			}
		}

		public void SetFilter(long[] selectedSportTypes)
		{
			// An empty selection is stored as null, which FilterEvents and AdjustFilterIcon treat
			// as no filter.
			if (selectedSportTypes != null && selectedSportTypes.Count () < 1)
				selectedSportTypes = null;

			this.selectedSportTypes = selectedSportTypes;
			// Empties the current filtered set without rebuilding it; ApplyFilter follows with
			// FilterEvents to fill it again.
			filteredChampionships.Clear ();

			if (ChampionshipsListView != null)
			{
				ChampionshipsListView.NotifyDataSetChanged ();
			}
		}
		
		public void ApplyFilter(long[] selectedSportTypes)
		{
			SetFilter (selectedSportTypes);
            FilterEvents(showHint: true);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{ 
			switch (item.ItemId)
			{
			case Resource.Id.filter:
			
				(Activity as IFilterableBySportTypes).ShowFilterRequested (allScores.Values.ToArray (), selectedSportTypes);
				return true;
				
			case Resource.Id.refresh:
				
				// Runs on the UI thread because refreshScores updates views and menu items.
				Activity.RunOnUiThread (async () => {
					await refreshScores (clearData: false);
				});
                return true;

            case Resource.Id.expandAll:
				// Each ExpandGroup raises GroupExpand, so OnGroupExpand also removes every shown
				// id from collapsedGroups.
				for (var i = 0; i < ChampionshipsListView.GroupCount; i++)
				{
					ExpListView.ExpandGroup(i);
				}
				return true;

			case Resource.Id.collapseAll:
				// Each CollapseGroup raises GroupCollapse, so every shown championship id is added
				// to collapsedGroups.
				for (var i = 0; i < ChampionshipsListView.GroupCount; i++)
				{
					ExpListView.CollapseGroup (i);
				}
				return true;
			}

			return base.OnOptionsItemSelected (item); 
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.menu_OfflineEventsSelection, menu);
			(Activity as CommonFragmentScreen).DrawerOpened = (() => {
				refreshMenuItem.SetVisible(false);
				filterMenuItem.SetVisible(false);
			});
			(Activity as CommonFragmentScreen).DrawerClosed = (() => {
				refreshMenuItem.SetVisible(true);
				filterMenuItem.SetVisible(true);
			});

			base.OnCreateOptionsMenu (menu, inflater);

			filterMenuItem = menu.FindItem (Resource.Id.filter);
			// The filter stays disabled until some scores are loaded.
			filterMenuItem.SetEnabled (allScores.Count > 0);
			refreshMenuItem = menu.FindItem (Resource.Id.refresh);
			expandAllMenuItem = menu.FindItem (Resource.Id.expandAll);
			collapseAllMenuItem = menu.FindItem (Resource.Id.collapseAll);

			AdjustRefreshMenuItem ();
			AdjustFilterIcon ();
		}

		private void AdjustFilterIcon()
		{
			if (filterMenuItem == null)
				return;

			// The highlighted icon signals that a sport-type filter is active.
			if (selectedSportTypes != null)
				filterMenuItem.SetIcon (Resource.Drawable.ic_filter_selected);
			else
				filterMenuItem.SetIcon (Resource.Drawable.ic_filter);
		}

        #region States Sync
        public override void OnAttach(Context context)
        {
            // Attaching throws unless the activity implements both IFilterableByDate and
            // IFilterableBySportTypes, which the date-title click and the filter menu item cast
            // to.
            if (!(context is IFilterableByDate))
                throw new NotImplementedException("Activity should implement " + typeof(IFilterableByDate).Name);

            if(!(context is IFilterableBySportTypes))
                throw new NotImplementedException("Activity should implement " + typeof(IFilterableBySportTypes).Name);

            base.OnAttach(context);
        }
        #endregion
    }
}
