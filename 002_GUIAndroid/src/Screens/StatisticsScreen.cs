/*
 * Hosts an event statistics fragment, with a sliding menu, inside one content frame. The fragment
 * is built from a tag read from the launching intent, or from saved state after recreation.
 * SwitchScreens replaces the frame's content. It either clears the back stack for a root screen or
 * pushes the change onto the back stack.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Core.BL;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// Orientation, keyboard and screen-size changes are listed, so the activity handles them
	/// itself and is not recreated on rotation.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class StatisticsScreen : SlidingMenuActivity 
	{
		/// <summary>
		/// string: the address of the statistics page to show.
		/// </summary>
		public const string EXTRA_ADDRESS = "DASH_TAG";

		private string _tag;
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.statistics);
			SetSlidingMenuView(Resource.Layout.sliding_non_listable_profile_menu);
			CreateSlidingMenu(Resource.String.statistics);

			// The literal key has the same value as EXTRA_ADDRESS, and it is the same key
			// OnSaveInstanceState writes.
			if (bundle == null)
				_tag = Intent.GetStringExtra("DASH_TAG");
			else
				_tag = bundle.GetString("DASH_TAG");

			// The first fragment is added as root without animation, so it has no back stack
			// entry.
			SwitchScreens(EventStatisticsFragment.NewInstance(_tag), false, true);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutString("DASH_TAG",_tag);
		}

		/// <summary>
		/// Commit returns the back stack entry id when AddToBackStack was called. For a root switch
		/// it returns a negative number.
		/// </summary>
		public int SwitchScreens(Android.Support.V4.App.Fragment fragment, bool animated = true, bool isRoot = false)
		{
			var transaction = SupportFragmentManager.BeginTransaction();
			if (animated)
			{
				int entryAnimationID = 0;
				int exitAnimationID = 0;
				GetAnimationIDsForFragment(fragment, out entryAnimationID, out exitAnimationID);
				transaction.SetCustomAnimations(entryAnimationID, exitAnimationID);
			}
			transaction.Replace(Resource.Id.homePageContentFrame, fragment);
			// The existing entries are popped before this transaction commits, so Back leaves the
			// activity instead of returning to earlier fragments.
			if (isRoot)
				ClearBackStack();
			else
				transaction.AddToBackStack(null);

			return transaction.Commit();
		}

		private void ClearBackStack()
		{
			int n = SupportFragmentManager.BackStackEntryCount;
			// The count is read again after each pop, because each pop removes an entry.
			while (n > 0)
			{
				SupportFragmentManager.PopBackStackImmediate();
				n = SupportFragmentManager.BackStackEntryCount;
			}
		}

		/// <summary>
		/// Every fragment gets the same appear and disappear animations, whatever the argument.
		/// </summary>
		private void GetAnimationIDsForFragment(Android.Support.V4.App.Fragment fragment, out int entryAnimationID, out int exitAnimationID)
		{
				entryAnimationID = Resource.Animation.animation_appear;
				exitAnimationID = Resource.Animation.animation_disappear;
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.home_page_activity_menu, menu);
			return base.OnCreateOptionsMenu(menu);
		}
	}
}
