/*
 * Shows the sport types the user can pick from, first from a cached copy if it is recent enough
 * and then from a fresh BetsManager request, and narrows the list by how soon each type's closest
 * event starts. Control runs from OnResume through loadSettingsAsync and refreshSportTypes into
 * OnSportTypesReceived, and each path ends in refreshEvents, which rebuilds _filteredSportTypes
 * and pushes it to the adapter. _sportTypes holds the full set, checkedSportTypeIds mirrors the
 * adapter's checks, and refreshBegan marks data that OnStop should write back to the cache. The
 * host activity must implement IFilterableByBeginDate and ISportSelectionListener, and OnAttach
 * enforces this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using Core.BL;
using Core.DL;
using Core.BL.Managers;

using ActionBar = Android.Support.V7.App.ActionBar;
using System.Threading;

namespace GUIAndroid.Screens
{
    public class SportTypesFragment : RefreshableFragment
    {
        const long numberOfSecondsForCaching = 10 * 60; //sport types cached within these seconds are taken from the cache
        /// <summary>
        /// Ids the user has checked; kept as a non-null array so adjustApplyButton can read Length
        /// at any time.
        /// </summary>
        private long[] checkedSportTypeIds;
        /// <summary>
        /// Full set from the cache or the server, keyed by sport type id.
        /// </summary>
        private Dictionary<long, SportType> _sportTypes;
        private Dictionary<long, SportType> _filteredSportTypes;
        /// <summary>
        /// UTC time of the last successful fetch; null when there is nothing new for
        /// updateSettingsAsync to cache.
        /// </summary>
        private DateTime? refreshBegan;
        /// <summary>
        /// Time filter index: 0 means no filter and 1 to 7 select a window in refreshEvents.
        /// </summary>
        private int currentFilter = 0;

        Android.Widget.Button applyButton;

        IMenuItem filterMenuItem, selectAllMenuItem, deselectAllMenuItem;

        ListView list;
        SportTypesAdapter adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this the framework never calls OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;

            if (savedInstanceState != null)
            {
                checkedSportTypeIds = savedInstanceState.GetLongArray("checkedSportTypeIds");

                currentFilter = savedInstanceState.GetInt("currentFilter");
            }
            else
            {
                // Starts with an empty selection when not restoring, so the apply button stays
                // hidden.
                checkedSportTypeIds = new long[] { };
            }

            _filteredSportTypes = new Dictionary<long, SportType>();
            _sportTypes = new Dictionary<long, SportType>();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutLongArray("checkedSportTypeIds", checkedSportTypeIds);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.sporttypes, container, false);

            list = (ListView)view.FindViewById(Resource.Id.sportTypesListView);
            list.ItemsCanFocus = false;

            list.ItemClick += list_ItemClick;
            applyButton = (Android.Widget.Button)view.FindViewById(Resource.Id.sportTypesApplyButton);
            applyButton.Click += applyButton_Click;

            // The adapter starts with the still empty filtered dictionary; refreshEvents later
            // replaces its data.
            adapter = new SportTypesAdapter(Activity, _filteredSportTypes);
            adapter.ItemsSelectionChanged += adapter_ItemsSelectionChanged;
            list.Adapter = adapter;
            list.SetRecyclerListener(new SportTypesAdapter.RecyclerListener());
            adapter.SetCheckedItemIds(checkedSportTypeIds);

            // Hidden at first, then adjustApplyButton shows it again if restored checks exist.
            applyButton.Visibility = ViewStates.Gone;
            adjustApplyButton();

            return view;
        }

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            if (!refresher.Clickable)
            {
                await refreshSportTypes();
            }
            // Refreshing is cleared whether or not a reload ran, so the pull indicator always
            // stops.
            refresher.Refreshing = false;
        }

        public override async void OnResume()
        {
            base.OnResume();

            SetAnalyticsScreen("TicketDetails");
            // The stored filter index replaces any value restored in OnCreate.
            this.currentFilter = (int)SettingsManager.localSettings.GetLong("SportTypesFragment.timeFilter", 0);

            // Data is still in memory when the fragment resumes without being recreated, so it is
            // only re-filtered; otherwise the cache is read first so a list can show at once, and
            // a server fetch follows.
            if (_sportTypes.Count >= 1)
            {
                refreshEvents();
                HideLoading();
            }
            else
            {
                await loadSettingsAsync();
                if (_sportTypes.Count > 0)
                {
                    refreshEvents();
                    adjustApplyButton();
                }
                await refreshSportTypes();
            }
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override async void OnStop()
        {
            base.OnStop();
            // The filter index is saved before the await, so it is stored even if the cache write
            // is slow or fails.
            SettingsManager.localSettings.PutValue("SportTypesFragment.timeFilter", this.currentFilter).Commit();
            await updateSettingsAsync();
        }

        private async Task loadSettingsAsync()
        {
            try
            {
                const string key = "SportTypesFragment.SportTypes";
                // The cutoff is UtcNow minus numberOfSecondsForCaching (600 s); a null result is
                // treated as an empty set.
                var sportTypes = await CachingManager.GetData<Dictionary<long, Core.BL.SportType>>(key, DateTime.UtcNow.AddSeconds(-numberOfSecondsForCaching));
                this._sportTypes = sportTypes ?? new Dictionary<long, SportType>();
            }
            catch (Exception e)
            {
                this._sportTypes = new Dictionary<long, SportType>();
                LogAnalyticsException(e);
            }
            // Cleared so updateSettingsAsync does not write cached data back under a new
            // timestamp.
            refreshBegan = null;
        }

        private async Task updateSettingsAsync()
        {
            try
            {
                // Only data received by OnSportTypesReceived is stored, and its timestamp is the
                // fetch time, so the cache age counts from the fetch and not from when the
                // fragment stopped.
                if (this.refreshBegan != null)
                {
                    var key = "SportTypesFragment.SportTypes";
                    await CachingManager.PutData(this._sportTypes, key, refreshBegan.Value);
                }

                // Reset so a later stop without a new fetch does not rewrite the same data.
                this.refreshBegan = null;
            }
            catch (Exception e)
            {
                LogAnalyticsException(e);
            }
        }

        public async Task refreshSportTypes()
        {
            CancellationTokenSource cts = null;
            try
            {
                // When this returns true, no new request is started.
                if (ClearAsyncOperations())
                {
                    return;
                }
                // The source is registered in ctsList so it can be cancelled from outside while
                // the request is in flight.
                cts = new CancellationTokenSource();
                ctsList.Add(cts);
                AdjustRefreshMenuItem();

                try
                {
                    ShowLoading();
                    var offlineSports = await BetsManager.GetOfflineSportsTaskAsync(cts.Token, LanguageMapper.CurrentLanguage);
                    HideLoading();
                    // The fragment was detached during the await; nothing may touch the UI, and
                    // the finally block also skips unlocking.
                    if (this.Activity == null) 
                    {
                        return;
                    }
                    
                    // A cancelled source is left in ctsList; only a completed request removes its
                    // own entry.
                    if(!cts.Token.IsCancellationRequested)
                    {
                        ctsList.Remove(cts);
                    }
                    AdjustRefreshMenuItem();

                    // A cancelled request's reply is dropped so it cannot overwrite newer data.
                    if(!cts.Token.IsCancellationRequested)
                    {
                        OnSportTypesReceived(offlineSports.Reply, offlineSports.Error);
                    }
                    refresher.Refreshing = false;

                    // lock button for 3 seconds
                    LockRefreshItem(true);
                    // The finally block unlocks the item after this delay, but only if the
                    // fragment is still attached.
                    await Task.Delay(3000);
                }
                finally
                {
                    if (this.Activity != null)
                    {
                        LockRefreshItem(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from the fetch itself, is only logged.
                LogAnalyticsException(e);
            }
        }

        #region Normal functions

        private void adjustApplyButton()
        {
            // The fade runs only on Honeycomb or later, while the visibility below is set on every
            // version.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                applyButton.Animate().Alpha(checkedSportTypeIds.Length > 0 ? 1f : 0f).SetDuration(250).Start();
            }
            applyButton.Visibility = checkedSportTypeIds.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Called with the reply or the error from the fetch; on failure the list is emptied and
        /// the user gets a retry action.
        /// </summary>
        public void OnSportTypesReceived(Dictionary<long, SportType> res, CallError error)
        {
            if (Activity == null)
            {
                return;
            }

            if (error != null)
            {
                ((SlidingMenuActivity)Activity).ShowErrorDetails(Resource.String.generic_error, error, async () => await refreshSportTypes());
                this._sportTypes = new Dictionary<long, SportType>();
            }
            else
            {
                // Marks fresh data so OnStop caches it with this time.
                refreshBegan = DateTime.UtcNow;

                this._sportTypes = res;

                if (res.Count > 0)
                {
                    HideHint();
                }
                else
                {
                    ShowHint(Resource.String.generic_nosportsavailable);
                }
            }

            // refreshEvents then filters again and sets the hint once more from the filtered
            // result.
            adjustApplyButton();
            refreshEvents();
        }

        /// <summary>
        /// Maps currentFilter to a time window, sets the adapter's label key and keeps the sport
        /// types whose closest event falls before now plus that window. Example: filter 3 gives
        /// 14400 s, key LBL_NEXT4HOURS, and only types with ClosestEvent earlier than four hours
        /// from now.
        /// </summary>
        private void refreshEvents()
        {
            long secondsToAdd = 0;
            var now = DateTime.Now;
            switch (currentFilter)
            {
                case 1:
                    {
                        secondsToAdd = 3600; //1 Hour
                        break;
                    }
                case 2:
                    {
                        secondsToAdd = 3600 * 2L; //2 Hours
                        break;
                    }
                case 3:
                    {
                        secondsToAdd = 3600 * 4L; //4 Hours
                        break;
                    }
                case 4:
                    {
                        secondsToAdd = 3600 * 6L; //6 Hours
                        break;
                    }
                case 5:
                    {
                        secondsToAdd = 3600 * 12L; //12 Hours
                        break;
                    }
                case 6:
                    {
                        secondsToAdd = 3600 * 24L; //1 day
                        break;
                    }
                case 7:
                    {
                        secondsToAdd = 2 * 3600 * 24L; //2 days
                        break;
                    }
            }

            // An index above 7 leaves secondsToAdd at 0, so no label is set, yet the filter below
            // still runs with a cutoff of now.
            if (secondsToAdd > 0)
            {
                // Index 0 is handled by the else branch, so the final fallback only covers the
                // two-day window.
                adapter.PeriodFilterKey = secondsToAdd == 3600 ? "LBL_NEXTHOUR" :
                    secondsToAdd == 3600 * 2L ? "LBL_NEXT2HOURS" :
                    secondsToAdd == 3600 * 4L ? "LBL_NEXT4HOURS" :
                    secondsToAdd == 3600 * 6L ? "LBL_NEXT6HOURS" :
                    secondsToAdd == 3600 * 12L ? "LBL_NEXT12HOURS" :
                    secondsToAdd == 3600 * 24L ? "LBL_NEXTDAY" :
                    "LBL_NEXT2DAYS";
            }
            else
            {
                adapter.PeriodFilterKey = null;
            }

            AdjustFilterMenuItem();

            var filter = now.AddSeconds(secondsToAdd);

            _filteredSportTypes = new Dictionary<long, SportType>();

            // Types without a ClosestEvent are dropped whenever any filter is active.
            if (currentFilter > 0)
                _filteredSportTypes = this._sportTypes.Values.Where(a => a.ClosestEvent.HasValue && a.ClosestEvent.Value < filter)
                    .ToDictionary(a => a.Id);
            else
                _filteredSportTypes = this._sportTypes;

            adapter.SetData(_filteredSportTypes);

            // Checked ids are pushed to the adapter again after each data change so its checks
            // follow checkedSportTypeIds.
            adapter.SetCheckedItemIds(checkedSportTypeIds);
            adapter.NotifyDataSetChanged();

            if (_filteredSportTypes.Count < 1)
            {
                // Tells apart a filter that hides everything from having no data at all.
                if (_sportTypes.Count > 0)
                    ShowHint(Resource.String.generic_nogameshere);
                else
                    ShowHint(Resource.String.generic_noinformationavailable);
            }
            else
                HideHint();

            adjustApplyButton();
        }

        private void AdjustFilterMenuItem()
        {
            // The menu may not exist yet; OnCreateOptionsMenu calls this again once it does.
            if (filterMenuItem == null) return;

            if (currentFilter > 0)
                filterMenuItem.SetIcon(Resource.Drawable.icon_filter_on);
            else
                filterMenuItem.SetIcon(Resource.Drawable.icon_filter_off);
        }

        /// <summary>
        /// Sends every checked id to the host activity at once.
        /// </summary>
        void applyButton_Click(object sender, EventArgs e)
        {
            (Activity as ISportSelectionListener).SportTypeSelected(checkedSportTypeIds);
        }

        /// <summary>
        /// Tapping a row selects only that sport type and ignores the checked set.
        /// </summary>
        void list_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            long[] array = new long[1];
            array[0] = e.Id;

            (Activity as ISportSelectionListener).SportTypeSelected(array);
        }

        void adapter_ItemsSelectionChanged(object sender)
        {
            // Copied back from the adapter so the saved instance state and the apply button
            // reflect the latest checks.
            checkedSportTypeIds = adapter.GetCheckedItemIds();

            adjustApplyButton();
        }

        #endregion

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.sporttypesmenu, menu);
            filterMenuItem = menu.FindItem(Resource.Id.menu_sportfilter);
            // refreshMenuItem is stored so AdjustRefreshMenuItem can update it.
            refreshMenuItem = menu.FindItem(Resource.Id.menu_refresh);
            selectAllMenuItem = menu.FindItem(Resource.Id.menu_selectall);
            deselectAllMenuItem = menu.FindItem(Resource.Id.menu_clear);

            AdjustRefreshMenuItem();
            AdjustFilterMenuItem();
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;
            if (itemId == Resource.Id.menu_refresh)
            {
                // Started on the UI thread and not awaited, so the menu handler returns at once.
                Activity.RunOnUiThread(async () => await refreshSportTypes());
                return true;
            }
            if (itemId == Resource.Id.menu_selectall)
            {
                adapter.SelectAllItems();
                adapter.NotifyDataSetChanged();
                // After select all or clear, the ids are read back from the adapter rather than
                // computed here.
                checkedSportTypeIds = adapter.GetCheckedItemIds();

                adjustApplyButton();
                return true;
            }
            if (itemId == Resource.Id.menu_clear)
            {
                adapter.DeselectAllItems();
                adapter.NotifyDataSetChanged();
                checkedSportTypeIds = adapter.GetCheckedItemIds();

                adjustApplyButton();
                return true;
            }
            if (itemId == Resource.Id.menu_sportfilter)
            {
                ShowFilterDialog();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The host shows the dialog with the time_filter entries and currentFilter as the current
        /// choice.
        /// </summary>
        void ShowFilterDialog()
        {
            (Activity as IFilterableByBeginDate).ShowFilterRequested(Resources.GetStringArray(Resource.Array.time_filter), currentFilter);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Checking at attach time makes a wrong host fail at once, which is why later casts
            // with as are used without null checks.
            if (!(context is IFilterableByBeginDate)) throw new NotImplementedException("LBL_MUST_IMPLEMENT_IFILTERABLEBYDATE");
            if (!(context is ISportSelectionListener)) throw new NotImplementedException("LBL_MUST_IMPLEMENT_ISPORTSELECTIONLISTENER");
        }
    }
}
