/*
 * Shows a filterable, expandable list of championships grouped by sport type, lets the user check
 * some of them, and hands the chosen ids to the hosting activity. On resume it reuses data already
 * in memory, or loads a cached copy and then always fetches fresh data from BetsManager. Each
 * result passes through OnChampionshipsReceived, which keeps only the requested sport types and
 * picks a default filter, and then through DisplayFilteredData, which builds _displayData for the
 * adapter. Two toggle buttons and a date filter position decide which championships reach the
 * list. Collapsed group ids, the checked ids and the toggle states are saved in the instance
 * bundle and restored in OnViewCreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Support.V4.App;
using Android.Content.Res;

using Core.BL;
using Core.BL.Managers;

using GUIAndroid;
using GUIAndroid.Adapters;
using Core.DL;

namespace GUIAndroid.Screens
{
	public class ChampionshipsFragment : RefreshableFragment 
	{
		/// <summary>
		/// Holds the requested sport type ids in Arguments, and also in the saved state so they can
		/// be written back into Arguments on restore.
		/// </summary>
		const string SPORT_TYPES_KEY = "SPORT_IDS";
		const string COLLAPSED_GROUPS_KEY = "COLLAPSED_GROUPS";
		const string SELECTED_CHAMPIONSHIPS_KEY = "SELECTED_CHAMPS";

		Button _selectButton;
		ExpandableListView _listView;
		ImageButton _refreshButton;
		ImageButton _moreButton;
		/// <summary>
		/// Becomes true once the user taps either toggle, which stops OnChampionshipsReceived from
		/// choosing a default toggle.
		/// </summary>
		bool _isMoreFiltersShowing;
		/// <summary>
		/// Index into the date filter array, read from local settings in OnResume; 0 or any
		/// unmatched value means no date limit.
		/// </summary>
		int _selectedDateFilterPosition;
		/// <summary>
		/// Checked championship ids passed to the activity by the select button; refreshed from the
		/// adapter whenever the action buttons are updated.
		/// </summary>
		long[] _selectedIds;
		const long _cachingTimeout = 60*10;		//  10 minutes for dropping cache

		/// <summary>
		/// Full fetched or cached data keyed by sport type id; _displayData is the filtered copy
		/// that is given to the adapter.
		/// </summary>
		Dictionary<long, SportType> _apiData;
		Dictionary<long, SportType> _displayData;
		DateTime? _cacheTime;

		IMenuItem _menuDateFilterItem;

		IMenuItem _menuExpandAllItem;
		IMenuItem _menuShowAllItem;
		IMenuItem _menuCollapseAllItem;
		IMenuItem _menuHideAllItem;

		SportTypesExpandableListAdapter _adapter;
		/// <summary>
		/// Ids, not positions, of collapsed groups, so collapse state survives filtering that
		/// shifts group positions.
		/// </summary>
		List<long> _collapsedGroups;

		/// <summary>
		/// A null sportTypesId leaves the key unset, so SportTypeIds returns an empty array and
		/// refreshChampionships stops without fetching.
		/// </summary>
		public static ChampionshipsFragment NewInstance(long[] sportTypesId)
		{
			var frag = new ChampionshipsFragment () {
				Arguments = new Bundle ()
			};

			// An empty collapsed-groups array is always stored so that OnViewCreated can call
			// ToList on it without a saved state.
			frag.Arguments.PutLongArray(COLLAPSED_GROUPS_KEY, new long[]{});

			if (sportTypesId != null)
			{
				frag.Arguments.PutLongArray (SPORT_TYPES_KEY, sportTypesId);
			}

			return frag;
		}
			
		public long[] SportTypeIds
		{
			get
			{
				long[] types = Arguments.GetLongArray (SPORT_TYPES_KEY);
				// Falls back to an empty array, so callers can count or intersect without null
				// checks.
				return types ?? new long[]{};
			}
		}

        /// <summary>
        /// Called when the fragment is first created.
        /// </summary>
        /// <param name="savedInstanceState"></param>
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// Required for OnCreateOptionsMenu to be called, which is where the menu item fields
			// are filled.
			HasOptionsMenu = true;
            // Collections are created here, once per fragment instance, so data loaded earlier
            // survives a view being rebuilt.
            _collapsedGroups = new List<long>();
            _apiData = new Dictionary<long, SportType>();
            _displayData = new Dictionary<long, SportType>();
		}
			
		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
            outState.PutBoolean("moreFiltersVisible", this._isMoreFiltersShowing);
            if (this._selectedIds != null)
            {
                outState.PutLongArray(SELECTED_CHAMPIONSHIPS_KEY, this._selectedIds);
            }
            // Reads the toggle buttons, so this depends on OnViewCreated having run; the keys must
            // match the ones read back in OnViewCreated.
            outState.PutBoolean("REFRESH", this._refreshButton.Selected);
            outState.PutBoolean("MORE_FILTERS", this._moreButton.Selected);
            outState.PutLongArray(SPORT_TYPES_KEY, this.SportTypeIds);
            // Always written, which lets OnViewCreated call ToList on the restored array.
            outState.PutLongArray(COLLAPSED_GROUPS_KEY, this._collapsedGroups.ToArray());
		}

		/// <summary>
		/// Returns an array of SportTypesIds that hold any of the given championships
		/// </summary>
		/// <returns>The ids.</returns>
		/// <param name="championships_ids">Championships identifiers.</param>
		public long[] GetSportIds(long[] championships_ids)
		{
			// Keeps each sport type with at least one championship whose Id is in the argument;
			// for example ids {5} with sport A holding championship 5 and sport B not holding it
			// returns only A's id.
			return _apiData.Values.Where(a => a.Championships.Values.Where (ch => championships_ids.Contains(ch.Id)).Count() > 0 ).Select(sp => sp.Id).ToArray ();
		}

		public override void OnStop ()
		{
			base.OnStop ();
		}

        /// <summary>
        /// Called when the ui is ready to inflate.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            return inflater.Inflate(Resource.Layout.ChampionshipSelectionLayout, container, false);
		}

        /// <summary>
        /// Handles the pull-to-refresh.
        /// </summary>
        /// <param name="sender">The object which invokes the event.</param>
        /// <param name="e">The event arguments.</param>
		protected async override void HandleRefresh(object sender, EventArgs e)
        {
            // A fetch runs only when the refresher is not clickable; the spinner is stopped in
            // either case.
            var refresherState = refresher.Clickable;
            if (!refresherState)
            {
                await refreshChampionships();
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Called when the fragment is initially creating its view.
        /// </summary>
        /// <param name="view">The root view where the fragment on load is inflating to.</param>
        /// <param name="savedInstanceState">Any state the view or fragment had preserved before being destroyed due to lifecycle event.</param>
		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			_selectButton = view.FindViewById<Button>(Resource.Id.selectButton);
			_selectButton.Click += HandleSelectButtonClick;
			_listView = view.FindViewById<ExpandableListView>(Resource.Id.championshipListview);
            // With focus disabled on items, the child click event still fires when a row is
            // tapped.
            _listView.ItemsCanFocus = false;
			_listView.GroupCollapse += HandleListViewGroupCollapsed;
			_listView.GroupExpand += HandleListViewGroupExpanded;
			_listView.ChildClick += HandleListViewChildClick;
			_listView.SetRecyclerListener(new SportTypesExpandableListAdapter.RecyclerListener());

            // Starts with an empty dictionary; DisplayFilteredData supplies real data later
            // through SetData.
            _adapter = new SportTypesExpandableListAdapter(this.Activity, new Dictionary<long, SportType>());
			_adapter.ItemsSelectionChanged += HandleCheckedItemsSelectionChanged;
            _listView.SetAdapter(_adapter);
			// Runs before the toggle buttons are looked up, which is fine because it only uses
			// _adapter and _selectButton.
			UpdateActionButtons();

            _refreshButton = view.FindViewById<ImageButton>(Resource.Id.refreshButton);
			_moreButton = view.FindViewById<ImageButton>(Resource.Id.moreButton);

            if (savedInstanceState != null)
            {
                this._isMoreFiltersShowing = savedInstanceState.GetBoolean("moreFiltersVisible", false);
                this._moreButton.Selected = savedInstanceState.GetBoolean("MORE_FILTERS", false);
                this._refreshButton.Selected = savedInstanceState.GetBoolean("REFRESH", false);
                // The saved collapsed list and checked ids take priority over Arguments when the
                // view is being recreated.
                this._collapsedGroups = savedInstanceState.GetLongArray(COLLAPSED_GROUPS_KEY).ToList();
                this._selectedIds = savedInstanceState.GetLongArray(SELECTED_CHAMPIONSHIPS_KEY);
                // Copies the sport type ids back into Arguments, because SportTypeIds reads only
                // from Arguments.
                this.Arguments.PutLongArray(SPORT_TYPES_KEY, savedInstanceState.GetLongArray(SPORT_TYPES_KEY));
            }
            else
            {
                if (this.Arguments != null)
                {
                    this._isMoreFiltersShowing = this.Arguments.GetBoolean("moreFiltersVisible", false);
                    this._moreButton.Selected = this.Arguments.GetBoolean("MORE_FILTERS", false);
                    this._refreshButton.Selected = this.Arguments.GetBoolean("REFRESH", false);
                    this._collapsedGroups = this.Arguments.GetLongArray(COLLAPSED_GROUPS_KEY).ToList(); 
                }
                else
                {
                    this._isMoreFiltersShowing = false;
                    this._moreButton.Selected = false;
                    this._refreshButton.Selected = false;
                }
            }

            // Guarantees a non-null array for the select button and for the next save.
            if (_selectedIds == null)
            {
                _selectedIds = new long[]{};
            }

            var showAllButton = view.FindViewById<LinearLayout>(Resource.Id.showAllButton);
            // The layout buttons start from the state of the image buttons, which are the values
            // DisplayFilteredData actually reads.
            showAllButton.Selected = this._refreshButton.Selected;
            showAllButton.Click += ShowAllButtonClick;

            var liveNowButton = view.FindViewById<LinearLayout>(Resource.Id.liveNowButton);
            liveNowButton.Selected = this._moreButton.Selected;
            liveNowButton.Click += LiveNowButtonClick;
		}

        /// <summary>
        /// Flips the show-all layout, copies its state to _refreshButton and re-filters; marking
        /// the filters as user-chosen stops automatic defaults later.
        /// </summary>
        void ShowAllButtonClick(object a, EventArgs v)
        {
            _isMoreFiltersShowing = true;
            (a as LinearLayout).Selected = !(a as LinearLayout).Selected;
            this.UpdateShowAllButtonStates(a as LinearLayout);
            DisplayFilteredData();
        }

        void UpdateShowAllButtonStates(LinearLayout layout)
        {
            _refreshButton.Selected = layout.Selected;
        }

        /// <summary>
        /// Same flow as the show-all toggle, but it drives _moreButton, which selects long-term
        /// championships.
        /// </summary>
        void LiveNowButtonClick(object a, EventArgs v)
        {
            _isMoreFiltersShowing = true;
            (a as LinearLayout).Selected = !(a as LinearLayout).Selected;
            this.UpdateLiveButtonStates(a as LinearLayout);
            DisplayFilteredData();
        }

        void UpdateLiveButtonStates(LinearLayout layout)
        {
            _moreButton.Selected = layout.Selected;
        }

        void HandleSelectButtonClick(object sender, EventArgs e)
        {
            (Activity as IChampionshipSelectionListener).ChampionshipSelected(_selectedIds);
        }

        /// <summary>
        /// Called when the fragment pops in.
        /// </summary>
		async public override void OnResume ()
		{
			base.OnResume();
            SetAnalyticsScreen("/Сhampionships");

            // A missing setting reads as 0, which is no date limit.
            _selectedDateFilterPosition = (int)SettingsManager.localSettings.GetLong(GlobalConstants.CHAMPONSHIPS_SELECTED_DATE_FILTER, 0);

            // Data already in memory is shown again without any fetch or cache lookup.
            if (this._apiData.Count >= 1)
            {
                this.OnChampionshipsReceived(this._apiData, null);
                HideLoading();
                return;
            }

            await refreshCachedData();

            // Cached data is shown at once only when it covers every requested sport type; for ids
            // {1,2} and cached keys {1,3} the intersection has one element, not two, so the cache
            // is not shown and only the fetch below fills the list.
            if (SportTypeIds.Intersect(_apiData.Keys).Count() == SportTypeIds.Count() && this._apiData.Count > 0)
			{
                this.OnChampionshipsReceived(this._apiData, null);
			}
			await refreshChampionships();
		}
		
        /// <summary>
        /// Fetches the chamionships.
        /// </summary>
        /// <returns>A task</returns>
		public async Task refreshChampionships()
		{
			CancellationTokenSource cts = null;
			CancellationToken ct = new CancellationToken();
			try
			{
				// Keeps the current check state only if something is checked, so a reload does not
				// wipe an earlier selection with an empty one.
				long[] listItems = _adapter.GetCheckedItemIds();
				if(listItems.Count() > 0)
				{ _selectedIds = listItems; }

				// When ClearAsyncOperations returns true the refresh stops here.
				if (ClearAsyncOperations())
				{
					return;
				}

				if (SportTypeIds.Count() < 1)
				{
					HideLoading();
					return;
				}
				
				cts = new CancellationTokenSource();
				ct = cts.Token;
				// Registered in the shared ctsList so that other code can reach this request's
				// token.
				ctsList.Add(cts);
				AdjustRefreshMenuItem();

				try
				{
					ShowLoading()
					;
					var res = await BetsManager.GetOfflineChampionshipsTaskAsync(ct, SportTypeIds, LanguageMapper.CurrentLanguage);
					
					HideLoading();
					// The source is removed from the list only when this request was not
					// cancelled.
					if (!ct.IsCancellationRequested)
					{
						ctsList.Remove(cts);
					}
					AdjustRefreshMenuItem();
					
					// Only a reply without an error replaces _apiData and stamps the cache time;
					// the error case still goes to OnChampionshipsReceived so that the retry UI is
					// shown.
					if(res.Error == null)
					{
						_apiData = res.Reply;
						_cacheTime = DateTime.UtcNow;
					}
					
					if (!ct.IsCancellationRequested)
					{
						OnChampionshipsReceived(res.Reply, res.Error);
					}
					refresher.Refreshing = false;
					// The refresh item stays locked for three seconds after a load and is unlocked
					// in finally only if the fragment is still attached.
					LockRefreshItem(true);
					await Task.Delay(3000);
				}
				finally
				{
					if (Activity != null)
					{
						LockRefreshItem(false);
					}
				}
				cts = null;
                ct = default(CancellationToken);
			}
			catch(Exception ex)
			{
				// Every failure is logged and swallowed, so awaiting callers never see an
				// exception.
				LogAnalyticsException(ex);
			}
		}

		public void OnChampionshipsReceived(Dictionary<long, SportType> res, CallError error)
		{ 
			// The working data is emptied first, so on error or detach nothing stale remains, and
			// an error result leaves the NoEvents hint.
			_apiData = new Dictionary<long, SportType>();

			if (Activity == null)
				return;

			SlidingMenuActivity activity = Activity as SlidingMenuActivity;

			if (error != null)
			{
				// The retry action runs a full refreshChampionships again.
				activity.ShowErrorDetails(Resource.String.OfflineUpdateEventListRetryMessage, error, async delegate {
					await refreshChampionships();
				});
				DisplayFilteredData();
				return;
				
			}
			else
			{
				activity.HideErrorDetails();	
			}

            // Keeps only the sport types that this fragment was asked for, re-keyed by Id.
            _apiData = res.Values.Where(a => this.SportTypeIds.Contains(a.Id)).ToDictionary(a => a.Id);

            if(_apiData.Count > 0)
            {
                // Non-long-term championships are counted as events and long-term ones as
                // championships; these totals fill the two counters.
                long eventsCount = _apiData.Values.Sum(aa => aa.Championships.Values.Where(a => !a.IsLongTerm).Count());
                long longTermChampionshipsCount = _apiData.Values.Sum(aa => aa.Championships.Values.Where(a => a.IsLongTerm).Count());

                TextView champsTV = View.FindViewById<TextView>(Resource.Id.numberOfChampionshipsTextView);
                TextView eventsTV = View.FindViewById<TextView>(Resource.Id.numberOfEventsTextView);

                eventsTV.Text = eventsCount.ToString();
                champsTV.Text = longTermChampionshipsCount.ToString();

                // Until the user taps a toggle, a default is chosen: show-all if any non-long-term
                // championship exists, otherwise live-now if only long-term ones exist. For
                // example 0 events and 3 long-term selects live-now.
                if (!_isMoreFiltersShowing)
                {
                    if (eventsCount > 0)
                    {
                        var view1 = View.FindViewById<LinearLayout>(Resource.Id.showAllButton);
                        view1.Selected = true;

                        this.UpdateShowAllButtonStates(view1);
                    }
                    else if (longTermChampionshipsCount > 0)
                    {
                        var view2 = View.FindViewById<LinearLayout>(Resource.Id.liveNowButton);
                        view2.Selected = true;

                        this.UpdateLiveButtonStates(view2);
                    }
                }
            }

			DisplayFilteredData();
		}

        /// <summary>
        /// Rebuilds _displayData from _apiData using the two toggles and the date window, then
        /// pushes it to the adapter and restores the expand state.
        /// </summary>
        private void DisplayFilteredData()
        {
            DateTime dt = DateTime.Now;

            Func<Championship, bool> f = null;

            // Turns the position into a cutoff time; for example position 3 gives now plus 4
            // hours, and only championships whose closest event is earlier than that are kept.
            switch (_selectedDateFilterPosition)
            {
                case 1:
                    dt = dt.AddHours(1);
                    _adapter.PeriodFilterKey = GlobalConstants.LessThanHour;
                    break;
                
                case 2:
                    dt = dt.AddHours(2);
                    _adapter.PeriodFilterKey = GlobalConstants.LessThanTwoHours;						
                    break;
                
                case 3:
                    dt = dt.AddHours(4);
                    _adapter.PeriodFilterKey = GlobalConstants.LessThanFourHours;						
                    break;
                
                case 4:
                    dt = dt.AddHours(6);
                    _adapter.PeriodFilterKey = GlobalConstants.LessThanSixHours;						
                    break;

                case 5:
                    dt = dt.AddHours(12);
                    _adapter.PeriodFilterKey = GlobalConstants.LessThanTwelweHours;
                    break;
            
                case 6:
                    dt = dt.AddDays(1);
                    _adapter.PeriodFilterKey = GlobalConstants.LessThanADay;						
                    break;
                
                case 7:
                    dt = dt.AddDays(2);
                    _adapter.PeriodFilterKey = GlobalConstants.LessThanAWeek;						
                    break;
                
                default:
                    // No cutoff; the date condition is skipped entirely below because the position
                    // is not above 0.
                    dt = DateTime.MaxValue;
                    _adapter.PeriodFilterKey = null;						
                    break;
            }

            AdjustDateFilterMenuItem();

            _displayData.Clear();
            
            // Truth table for the toggles: only _refreshButton gives non-long-term, only
            // _moreButton gives long-term, both give all, and neither gives nothing.
            if (_refreshButton.Selected && !_moreButton.Selected)
            {
                f = a => !a.IsLongTerm;
            }
            else
            if (!_refreshButton.Selected && _moreButton.Selected)
            {
                f = a => a.IsLongTerm;
            }
            else
            if (_refreshButton.Selected && _moreButton.Selected)
            {
                f = a => true;
            }
            else
            {
                f = a => false;
            }

            foreach (SportType a in this._apiData.Values)
			{
                var x = a.Championships.Values.Where(f);

				// Sport types with no championship matching the toggles are skipped before any
				// cloning.
				if (x.Count () <= 0)
                {
                    continue;
                }

                // The clone gets a new Championships dictionary, so the entry in _apiData keeps
                // its full set for later re-filtering.
                SportType sportTypeToAdd = (SportType)a.Clone ();
                
				if (this._selectedDateFilterPosition > 0)
				{
					// Championships with no ClosestEvent are dropped whenever a date filter is
					// active.
					x = x.Where (z => z.ClosestEvent.HasValue && z.ClosestEvent < dt);
				}
                
                sportTypeToAdd.Championships = x.ToDictionary(c => c.Id);
				
				// A sport type emptied by the date filter is left out of the list.
				if (sportTypeToAdd.Championships.Count > 0)
				    _displayData.Add (sportTypeToAdd.Id, sportTypeToAdd);
			}
			
			_adapter.SetData (_displayData);
			_adapter.NotifyDataSetChanged();
			
			// Every group is expanded unless its id was collapsed earlier; groups are never
			// collapsed here.
			for(int i = 0; i < _adapter.GroupCount; i++)
			{
                if(!this._collapsedGroups.Contains(_adapter.GetGroupId(i))) 
				{
					_listView.ExpandGroup (i);
				}

			}

            // NoFilteredEvents means data exists but the filters hid all of it, and NoEvents means
            // nothing was loaded.
            if (_displayData.Count < 1)
            {
                if (_apiData.Count > 0)
                {
                    ShowHint(Resource.String.NoFilteredEvents);
                }
                else
                {
                    ShowHint(Resource.String.NoEvents);
                }
            }
            else
            {
                HideHint();
            }

			// Syncs _selectedIds with the adapter after the data has changed.
			UpdateActionButtons();
		}

        private void UpdateActionButtons()
        {
            _selectedIds = _adapter.GetCheckedItemIds();

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                // The fade is only run on Honeycomb and later; Visibility below is set in every
                // case.
                _selectButton.Animate().Alpha(_selectedIds.Count() > 0 ? 1 : 0).SetDuration(250).Start();
            }

            _selectButton.Visibility = _selectedIds.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

		async private Task refreshCachedData()
		{
			try
			{
				// The key includes the class name, so each fragment type reads its own cache
				// entry.
				var key = GlobalConstants.ACTICE_SPORTS_KEY + " - " + this.GetType().Name;
				// The cutoff passed in is 600 seconds before now.
				var data = await CachingManager.GetData<Dictionary<long, SportType>>(key, DateTime.UtcNow.AddSeconds(-_cachingTimeout));
				_apiData = data == null ? new Dictionary<long, SportType>() : data;
			}
			catch(Exception ex)
			{
				_apiData = new Dictionary<long, SportType>();
				LogAnalyticsException(ex);
			}
			// Cache time is cleared after a cache load and set again only by a successful fetch.
			_cacheTime = null;
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.fragment_championships_menu, menu);
			refreshMenuItem = menu.FindItem (Resource.Id.menu_refresh);
			_menuDateFilterItem = menu.FindItem(Resource.Id.menu_date_filter);
			
			_menuShowAllItem = menu.FindItem(Resource.Id.menu_collapse_expand_checkall);
			_menuCollapseAllItem = menu.FindItem(Resource.Id.menu_collapse_all);
			_menuHideAllItem = menu.FindItem(Resource.Id.menu_hide_all);
			_menuExpandAllItem = menu.FindItem(Resource.Id.menu_expand_all);
			
			// The menu may be created after data has loaded, so the icons are synced here as well.
			AdjustRefreshMenuItem();
			AdjustDateFilterMenuItem();

			base.OnCreateOptionsMenu (menu, inflater);
		}

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_refresh:
                    // The async fetch is started on the UI thread and the menu event returns right
                    // away.
                    Activity.RunOnUiThread(async () =>
                    {
                        await refreshChampionships();
                    });
                    return true;

                case Resource.Id.menu_collapse_expand_checkall:
                    // Checking or clearing every item goes through the adapter, and then the ids
                    // and the select button are read back from it.
                    _adapter.SelectAllItems();
                    _adapter.NotifyDataSetChanged();
                    _selectedIds = _adapter.GetCheckedItemIds();
                    UpdateActionButtons();
                    return true;

                case Resource.Id.menu_date_filter:
                    ShowDateFilter();
                    return true;

                case Resource.Id.menu_expand_all:
                    // The list is cleared first; each ExpandGroup call also triggers the expand
                    // handler.
                    _collapsedGroups.Clear();
                    for (int i = 0; i < _adapter.GroupCount; i++)
                    {
                        _listView.ExpandGroup(i);
                    }
                    return true;

                case Resource.Id.menu_hide_all:
                    _adapter.DeselectAllItems();
                    _adapter.NotifyDataSetChanged();
                    _selectedIds = _adapter.GetCheckedItemIds();
                    UpdateActionButtons();
                    return true;

                case Resource.Id.menu_collapse_all:
                    // Every current group id is recorded as collapsed, so DisplayFilteredData will
                    // not expand them again.
                    _collapsedGroups.Clear();
                    for (int i = 0; i < _adapter.GroupCount; i++)
                    {
                        _collapsedGroups.Add(_adapter.GetGroupId(i));
                        _listView.CollapseGroup(i);
                    }
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

		void ShowDateFilter()
		{
			((IFilterableByBeginDate)Activity).ShowFilterRequested(Resources.GetStringArray(Resource.Array.championships_date_filters_array), _selectedDateFilterPosition);
		}

		public override void OnAttach (Android.Content.Context context)
		{
            // Both interfaces are checked before base.OnAttach; a context lacking either one
            // throws, so the casts to the activity elsewhere can assume them.
            if (!(context is IFilterableByBeginDate))
            {
                throw new NotImplementedException("Activity should implement an interface - IFilterableByBeginDate");
            }

            if (!(context is IChampionshipSelectionListener))
            {
                throw new NotImplementedException("Activity should implement an interface - IChampionshipSelectionListener");
            }

            base.OnAttach(context);
		}
			
        #region Menu items
		void AdjustDateFilterMenuItem()
		{
			// Null until the options menu has been created.
			if (_menuDateFilterItem == null)
				return;
			if(_selectedDateFilterPosition > 0)
			{
				_menuDateFilterItem.SetIcon (Resource.Drawable.icon_menu_date_filter_selected);
			}
			else
			{
				_menuDateFilterItem.SetIcon (Resource.Drawable.icon_menu_date_filter);
			}
		}

		void HandleListViewChildClick (object sender, ExpandableListView.ChildClickEventArgs e)
		{
            var form = Activity as IChampionshipSelectionListener;
            if (form != null)
            {
                // Tapping a single row reports just that championship, bypassing the checked set.
                form.ChampionshipSelected(new long[] { e.Id });
            }
		}

		void HandleCheckedItemsSelectionChanged (object sender)
		{
			UpdateActionButtons();
		}
			
        /// <summary>
        /// Handles the event when the sportList expands group
        /// </summary>
		void HandleListViewGroupExpanded (object sender, ExpandableListView.GroupExpandEventArgs e)
		{
            // Expanding a group removes every copy of its id from the collapsed list.
            var g = this._adapter.GetGroupId(e.GroupPosition);
            if (this._collapsedGroups.Contains(g))
			{
				this._collapsedGroups.RemoveAll(a => a == g);
			}
		}
		/// <summary>
		/// Handles the event when sportList collapses a group
		/// </summary>
		void HandleListViewGroupCollapsed (object sender, ExpandableListView.GroupCollapseEventArgs e)
		{
            var g = this._adapter.GetGroupId(e.GroupPosition);
            // The check keeps the collapsed list free of duplicate ids.
            if (!this._collapsedGroups.Contains(g))
			{
				this._collapsedGroups.Add(g);
			}
		}
        #endregion
    }
}
