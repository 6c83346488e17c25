/*
 * Hosts the scores list for a chosen date in a sliding-menu activity and handles two filters for
 * it: sport types and date. Each filter request pushes its own fragment onto the back stack. Each
 * change or cancel callback updates the list fragment found by SCOREFRAGMENT_TAG, then pops the
 * filter with OnBackPressed. Setting DoNotRefetchData beforehand keeps the list from reloading on
 * return unless the date actually changed. The sport types offered so far are kept in
 * selectedSports, which survives recreation as two parallel arrays in the saved state bundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;

using Core.BL;
using Core.DL;

namespace GUIAndroid.Screens
{
	[Activity (Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
	public class ScoresScreen : CommonFragmentScreen, IFilterableBySportTypes, IFilterableByDate
	{
		#region LifeCycle
		/// <summary>
		/// Bundle keys for the parallel id and name arrays that rebuild selectedSports, where index
		/// i of each array describes the same sport.
		/// </summary>
		const string SAVED_SELECTION_IDS = "SAVED_SELECTION_IDS";
		const string SAVED_SELECTION_NAMES = "SAVED_SELECTION_NAMES";

		/// <summary>
		/// Sport types offered in the filter, merged across requests and narrowed to the chosen
		/// ones. It stays null until it is restored or the first filter request sets it.
		/// </summary>
		SportType[] selectedSports;
		DateTime selected_date;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.frame_screen);
			CreateSlidingMenu (Resource.String.ScoresTitle);
			SetSlidingMenuView (Resource.Layout.menu);

			long[] selected_ids;
			string[] selected_names;

			// validate the restored state just in case
			if (bundle != null) {
				selected_ids = bundle.GetLongArray (SAVED_SELECTION_IDS);
				selected_names = bundle.GetStringArray (SAVED_SELECTION_NAMES);
				// Ids and names are paired by index, so the types are rebuilt only when both
				// arrays exist and have equal length. Otherwise selectedSports stays null until
				// the next filter request fills it.
				if (selected_ids != null &&
					selected_names != null && 
					selected_ids.Count () == selected_names.Count ()) {

					var types = new List<SportType> ();
					for (int i = 0; i < selected_ids.Length; ++i) {
						types.Add (new SportType (selected_ids [i], selected_names [i]));
					}
					selectedSports = types.ToArray ();
				}
			}

			if (SupportFragmentManager.BackStackEntryCount == 0) {
				ScoresEventsListFragment fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as ScoresEventsListFragment;
				if (fragment == null) {
					fragment = ScoresEventsListFragment.NewInstance (DateTime.Today);
				}
				SwitchScreens (fragment, addCurrentScreenToBackStack: false, removePrevious: true, tag: SCOREFRAGMENT_TAG);
			}
		}
		#endregion

		#region Filtering
		protected override void OnClickableTitleClicked (object sender, EventArgs e)
		{
			ScoresEventsListFragment fragment;
			var fragments = SupportFragmentManager.Fragments;
			if (fragments != null) {
				// The topmost fragment shows whether a filter screen is open. If one is, the title
				// click leaves it, and the list should not reload on the way back.
				var last = fragments.Last ();
				var filter_fragment = last as FilterBySportTypeFragment;
				var date_filter_fragment = last as DateSelectFragment;
				if (filter_fragment != null || date_filter_fragment != null) {
					fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as ScoresEventsListFragment;
					if (fragment != null)
						fragment.DoNotRefetchData = true;
				}
			}
			base.OnClickableTitleClicked (sender, e);
		}
		#region IFilterableByDate implementation
		void IFilterableByDate.ShowFilterRequested (DateTime initial_date, DateTime maxDate)
		{
			ScoresEventsListFragment fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as ScoresEventsListFragment;
			if (fragment != null)
				fragment.DoNotRefetchData = true;
			this.selected_date = initial_date;
			TriggerAnalyticsEvent (GAService.GAEventCategory.DataFiltering, GAService.GAEventActions.PickDateStarted);
			SwitchScreens (DateSelectFragment.NewInstance (this.selected_date, maxDate), addCurrentScreenToBackStack: true, removePrevious: false);
		}

		void IFilterableByDate.OnFilterChanged (DateTime initial_date)
		{
			ScoresEventsListFragment fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as ScoresEventsListFragment;
			if (fragment != null) {
				// The list refetches only when the picked date differs. Picking the same day sets
				// the flag to true, so the list keeps its current data.
				fragment.DoNotRefetchData = (initial_date == this.selected_date);
				fragment.setDate (initial_date);
				this.selected_date = initial_date;
			}
			OnBackPressed ();
		}

		void IFilterableByDate.OnFilterCanceled ()
		{
			OnBackPressed ();
		}
		#endregion
		#region IFilterableBySportTypes implementation
		void IFilterableBySportTypes.ShowFilterRequested (SportType[] availableSportTypes, long[] selectedSportTypes)
		{
			if (selectedSports == null) {
				selectedSports = availableSportTypes;
			} else {
				// Merges the newly available types with the remembered ones and keeps the first
				// entry per Id, so available types win on duplicates. For example, available {1,2}
				// plus remembered {2,3} gives {1,2,3}, with Id 2 taken from the available list.
				selectedSports = availableSportTypes.Concat (this.selectedSports).GroupBy (a => a.Id).Select (b => b.First()).ToArray();
			}
			FilterBySportTypeFragment fragment = FilterBySportTypeFragment.NewInstance(this.selectedSports, selectedSportTypes);
			TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, GAService.GAEventActions.FilterStarted);
			SwitchScreens(fragment, addCurrentScreenToBackStack: true, removePrevious: false);
		}

		void IFilterableBySportTypes.OnFilterChanged (long[] selected)
		{
			ScoresEventsListFragment fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as ScoresEventsListFragment;
			if (fragment != null) {
				fragment.DoNotRefetchData = true;
				fragment.SetFilter (selected);
			}
			// Keeps only the chosen types, so the next request shows them alongside whatever types
			// are then available.
			selectedSports = selectedSports.Where (s => selected.Contains(s.Id)).ToArray();
			OnBackPressed ();
		}

		void IFilterableBySportTypes.OnFilterCanceled ()
		{
			ScoresEventsListFragment fragment = SupportFragmentManager.FindFragmentByTag (SCOREFRAGMENT_TAG) as ScoresEventsListFragment;
			if (fragment != null)
				fragment.DoNotRefetchData = true;
			OnBackPressed ();
		}
		#endregion
		#endregion

		#region Base screen overrides
		protected override void OnResume ()
		{
			base.OnResume ();
			HighlightItem (MenuItemId.Scores);
		}

		protected override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			if (selectedSports != null) {
				outState.PutLongArray (SAVED_SELECTION_IDS, selectedSports.Select (s => s.Id).ToArray ());
				outState.PutStringArray (SAVED_SELECTION_NAMES, selectedSports.Select (s => s.Name).ToArray ());
			}
		}
		#endregion
	}
}
