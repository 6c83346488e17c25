using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Core;
using Core.BL;
using Core.BL.Managers;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The championships of the chosen sports (ChampionshipsFragment) and, once championships are
    /// picked, their events (BetsEventsListFragment) on top; an event opens in
    /// BetsEventValuesScreen. Handling these changes in place keeps the fragments across rotation.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize))]
    public class BetsChampionshipsScreen : CommonFragmentScreen, IFilterableByBeginDate, IChampionshipSelectionListener, IEventSelectionListener
    {
        /// <summary>
        /// long[]: the ids of the sports whose championships are shown.
        /// </summary>
        public const string EXTRA_SPORT_IDS = "SPORT_IDS";

        private const string FILTER_SETTING_KEY = "FILTER_SETTING_KEY";

        /// <summary>
        /// The local settings key of the list whose begin date filter is open.
        /// </summary>
        private string filterSettingKey;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CommonFragmentLayout);

            SetSlidingMenuView(Resource.Layout.menu);
            CreateSlidingMenu(Resource.String.BetsChampionshipsTitle);

            if (bundle != null)
            {
                filterSettingKey = bundle.GetString(FILTER_SETTING_KEY);
            }

            // A recreated activity keeps its restored fragments instead of stacking a new list.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                ChampionshipsFragment fragment = null;

                if (SupportFragmentManager.Fragments != null)
                {
                    fragment = SupportFragmentManager.Fragments.FirstOrDefault(a => a is ChampionshipsFragment) as ChampionshipsFragment;
                }

                if (fragment == null)
                {
                    fragment = ChampionshipsFragment.NewInstance(Intent.GetLongArrayExtra(EXTRA_SPORT_IDS));
                }

                SwitchScreens(fragment, false, true);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            HighlightItem(MenuItemId.Bets);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(FILTER_SETTING_KEY, filterSettingKey);
        }

        void IChampionshipSelectionListener.ChampionshipSelected(long[] championships_ids)
        {
            SwitchScreens(BetsEventsListFragment.NewInstance(championships_ids), true);
        }

        void IEventSelectionListener.EventSelected(SportEvent sportEvent)
        {
            Intent intent = new Intent(this, typeof(BetsEventValuesScreen));
            intent.PutExtra(BetsEventValuesScreen.EXTRA_EVENT, Serializer.BinarySerializeObject(sportEvent));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
        }

        /// <summary>
        /// The filter belongs to the list on show: the events list or the championships.
        /// </summary>
        void IFilterableByBeginDate.ShowFilterRequested(string[] filterItems, int selectedItem)
        {
            Fragment current = SupportFragmentManager.FindFragmentById(Resource.Id.frame_container);
            filterSettingKey = current is BetsEventsListFragment
                ? BetsEventsListFragment.CURRENT_FILTER_KEY
                : GlobalConstants.CHAMPONSHIPS_SELECTED_DATE_FILTER;

            FilterByBeginDateFragment filterFragment = FilterByBeginDateFragment.NewInstance(filterItems, selectedItem);
            SwitchScreens(filterFragment, true);
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "Planned events filtering");
        }

        /// <summary>
        /// The filter code is committed before going back, so the list that resumes reads it.
        /// </summary>
        void IFilterableByBeginDate.OnFilterChanged(int filterCode)
        {
            if (filterSettingKey != null)
            {
                SettingsManager.localSettings.PutValue(filterSettingKey, filterCode).Commit();
            }
            OnBackPressed();
        }

        void IFilterableByBeginDate.OnFilterCanceled()
        {
            OnBackPressed();
        }
    }
}
