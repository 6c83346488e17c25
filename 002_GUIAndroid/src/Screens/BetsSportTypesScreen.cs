/*
 * An Android activity that shows a sports list and adapts to narrow or wide layouts. When it is
 * created with an empty back stack, it picks the mode and installs the sports list fragment.
 * Choosing sports then either opens a championships activity (narrow) or puts a championships
 * fragment into the gallery container beside the list (wide). It also hosts the begin-date filter:
 * it shows the filter fragment, stores the chosen code in local settings, and goes back.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Core.BL;
using Core.BL.Managers;
using MonoDroid.TimesSquare;
using System;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// These configuration flags tell Android not to recreate the activity on rotation or keyboard
    /// changes, so OnCreate does not run again and isNarrow keeps its first value.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges =(ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize))]
    public class BetsSportTypesScreen : CommonFragmentScreen, IFilterableByBeginDate, ISportSelectionListener, IChampionshipSelectionListener
    {
        private bool isNarrow;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.bets_sports_types_screen);

            SetSlidingMenuView(Resource.Layout.menu_lite);
            CreateSlidingMenu(Resource.String.BetsSportTypesTitle);

            // When the fragment manager already holds back stack entries, the existing fragments
            // are kept and the mode check is skipped.
            if (!(this.SupportFragmentManager.BackStackEntryCount > 0))
            {
                var narrowScreen = FindViewById(Resource.Id.GalleryContainer);
                // Narrow mode is decided by the layout: wide mode needs the gallery container to
                // exist and be visible. isNarrow is set only inside this branch, so with a non-empty
                // back stack it keeps its default of false.
                isNarrow = !(narrowScreen != null && narrowScreen.Visibility == ViewStates.Visible);
                // The sports list is the root in both modes, so Back leaves the screen.
                SportTypesFragment sportsFragment = SupportFragmentManager.FindFragmentByTag(FragmentIDs.SPORT_TYPES_LIST) as SportTypesFragment;
                if (sportsFragment == null)
                {
                    sportsFragment = new SportTypesFragment();
                }
                SwitchScreens(sportsFragment, replace: true, addToBackStack: false, tagToFind: FragmentIDs.SPORT_TYPES_LIST);

            }
        }
        void IFilterableByBeginDate.ShowFilterRequested(string[] filterItems, int selectedItem)
        {
            FilterByBeginDateFragment filterFragment = FilterByBeginDateFragment.NewInstance(filterItems, selectedItem);
            SwitchScreens(filterFragment, replace: true);
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "Planned events filtering");
        }
		void IFilterableByBeginDate.OnFilterChanged(int filterCode)
		{
            // The code is committed to settings before leaving, so the filter is saved before Back
            // closes the filter fragment.
            SettingsManager.localSettings.PutValue(ConnectionSettingsHandler.FILTER_PLANNED_EVENTS_BEGIN_DATE_PREFERENCE_KEY, filterCode).Commit();
			OnBackPressed();
		}
		void IFilterableByBeginDate.OnFilterCanceled()
		{
			OnBackPressed();
		}
	    void ISportSelectionListener.SportTypeSelected(long[] sport_type_ids)
	    {
	        // In narrow mode the championships list opens as a separate activity. The animation
	        // pair makes it slide in from the right.
	        if (isNarrow)
	        {
	            var intent = new Android.Content.Intent(this, typeof(BetsChampionshipsScreen));
	            intent.PutExtra(BetsChampionshipsScreen.EXTRA_SPORT_IDS, sport_type_ids);
	            StartActivity(intent);
	            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
	        }
	        else
	        {
	            // In wide mode an empty selection changes nothing, and any championships fragment
	            // already in the gallery stays.
	            if (sport_type_ids.Count() > 0)
	            {
	                ChampionshipsFragment championshipsFragment = SupportFragmentManager.FindFragmentById(Resource.Id.GalleryContainer) as ChampionshipsFragment;
	                // Arrays are compared by reference here. A new array with the same ids
	                // therefore still builds and swaps in a fresh fragment.
	                if (championshipsFragment == null || championshipsFragment.SportTypeIds != sport_type_ids)
	                {
	                    championshipsFragment = ChampionshipsFragment.NewInstance(sport_type_ids);
	                    var transaction = this.SupportFragmentManager.BeginTransaction();
	                    transaction.Replace(Resource.Id.GalleryContainer, championshipsFragment, FragmentIDs.CHAMPIONSHIPS_LIST);
	                    transaction.Commit();
	                }
	            }

	        }

	    }
        void IChampionshipSelectionListener.ChampionshipSelected(long[] championships_ids)
        {
            // The fragment is found by the tag given when it was placed in the gallery. If no
            // fragment has that tag, the selection is ignored.
            ChampionshipsFragment championshipsFragment = SupportFragmentManager.FindFragmentByTag(FragmentIDs.CHAMPIONSHIPS_LIST) as ChampionshipsFragment;
            if (championshipsFragment != null)
            {
                Android.Content.Intent intent = new Android.Content.Intent(this, typeof(BetsChampionshipsScreen));

                // The championships fragment converts the selected championship ids into the sport
                // ids that the next activity expects.
                intent.PutExtra(BetsChampionshipsScreen.EXTRA_SPORT_IDS, championshipsFragment.GetSportIds(championships_ids));
                StartActivity(intent); 
                OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
            }
        }
    }
}
