/*
 * Shows the live events calendar list as the root screen and handles its sport-type filter through
 * the IFilterableBySportTypes callbacks. A filter request pushes a filter screen onto the back
 * stack. Applying a filter passes the selection to the list, which is found again by the
 * "LiveEvents" tag, and then goes back.
 */
using System;
using GUIAndroid.Screens;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core.BL;
using GUIAndroid.Adapters;
using Math = System.Math;
using MRulePermissions = Android.Support.V4.App.ActivityCompat.IOnRequestPermissionsResultCallback;
using Java.Lang;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using System.Diagnostics;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LiveEventsCalendarScreen : CommonFragmentScreen, IFilterableBySportTypes
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.specific_sport_section);

            SetSlidingMenuView(Resource.Layout.side_nav_on_other_screens);
            CreateSlidingMenu(Resource.String.liveCalendar);

            // Runs only when the back stack is empty, so a recreated activity that still has
            // pushed screens keeps them; a list already restored under the tag is reused rather
            // than duplicated.
            if (this.SupportFragmentManager.BackStackEntryCount == 0)
            {
                EventsListCalendarFragment e =
                    this.SupportFragmentManager.FindFragmentByTag("LiveEvents") as EventsListCalendarFragment;
                if (null == e)
                {
                    e = new EventsListCalendarFragment();
                }
                // Fits both the priority overload and the named-flag form, so the priority
                // overload runs: no animation, and isRoot empties the back stack without adding
                // this screen to it.
                SwitchScreens(e, false, true, "LiveEvents");
            }
        }

        void IFilterableBySportTypes.ShowFilterRequested(SportType[] availableSportTypes, long[] selectedIds)
        {
            // display filter fragment
            var f = FilterBySportTypeFragment.NewInstance(availableSportTypes, selectedIds);
            // Only the priority overload takes a named animated argument; with isRoot false the
            // filter screen goes on the back stack, so Back returns to the list.
            SwitchScreens(f, animated: true);
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "Live Events");
        }

        void IFilterableBySportTypes.OnFilterChanged(long[] selected)
        {
            var f = this.SupportFragmentManager.FindFragmentByTag("LiveEvents") as EventsListCalendarFragment;
            if (null != f)
            {
                f.SetFilter(selected);
            }

            // Pops the filter screen to return to the list; the list is simply not updated if it
            // is missing.
            OnBackPressed();
        }

        void IFilterableBySportTypes.OnFilterCanceled()
        {
            OnBackPressed();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.event_screens_menu, menu);

            return base.OnCreateOptionsMenu(menu);
        }
    }
}
