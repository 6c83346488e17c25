/*
 * Hosts the live scores list in a sliding-menu activity and handles the sport-type filter for it.
 * On first creation the list fragment is installed under SCOREFRAGMENT_TAG with no back-stack
 * entry. A filter request pushes a FilterBySportTypeFragment onto the back stack. Both the change
 * and cancel callbacks pop it with OnBackPressed, and a change first passes the selected ids to
 * the tagged list fragment.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;

using Core.BL;
using Core.DL;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// Screen for displaying Live scores
	/// </summary>
	[Activity (Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
	public class LiveScoresScreen : CommonFragmentScreen, IFilterableBySportTypes
	{
		#region Life Cycle
		protected override void OnCreate (Bundle bundle)
		{
			LiveScoresEventsListFragment fragment;
			base.OnCreate (bundle);
			SetContentView(2130903147);
			CreateSlidingMenu (2131165318);
			SetSlidingMenuView (Resource.Layout.menu);

			// This runs only when the back stack is empty, so a recreated activity that already
			// shows a pushed filter screen keeps its restored state, and an existing tagged
			// fragment is reused rather than replaced.
			if (SupportFragmentManager.BackStackEntryCount == 0) {
				fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as LiveScoresEventsListFragment;
				if (fragment == null) {
					fragment = new LiveScoresEventsListFragment ();
				}
				SwitchScreens (fragment, addCurrentScreenToBackStack: false, removePrevious: true, tag: SCOREFRAGMENT_TAG);
			}
		}
		#endregion

		#region Filtering
		void IFilterableBySportTypes.ShowFilterRequested (SportType[] availableSportTypes, long[] selectedIds)
		{
			FilterBySportTypeFragment fragment = FilterBySportTypeFragment.NewInstance(availableSportTypes, selectedIds);
			TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, GAService.GAEventActions.FilterStarted);
			SwitchScreens(fragment, addCurrentScreenToBackStack: true, removePrevious: false);
		}

		void IFilterableBySportTypes.OnFilterChanged (long[] selected)
		{
			LiveScoresEventsListFragment fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as LiveScoresEventsListFragment;
			if (fragment != null)
				fragment.SetFilter (selected);
			OnBackPressed ();
		}

		void IFilterableBySportTypes.OnFilterCanceled ()
		{
			OnBackPressed ();
		}
		#endregion

		#region Base screen overrides
		protected override void OnResume ()
		{
			base.OnResume ();
			HighlightItem (MenuItemId.LiveScores);
		}
		#endregion
	}
}
