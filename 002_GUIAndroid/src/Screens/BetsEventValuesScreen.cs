/*
 * Hosts the screen that shows one sport event's bet values: it restores the event from saved state
 * or from the launching intent, then places a single BetsEventValuesFragment in the fragment
 * manager. Filter requests swap in a FilterByBetTypeFragment, and the chosen visual-group ids are
 * kept in a field before returning. Live navigation serializes the event into an intent for
 * LiveBetsEventValuesScreen. The wrapper class turns each groups container into an expandable-list
 * parent whose children are its rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Core.BL;
using Core.DL;
using Core;
using GUIAndroid.Adapters;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Listing these configuration changes stops rotation, keyboard and screen-size changes from
    /// recreating the activity, so they do not lead to OnCreate with a saved bundle.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation)]
    public class BetsEventValuesScreen : CommonFragmentScreen, IFilterableByBetTypes, INavigateToLiveEvent
    {
        public const string EXTRA_EVENT = "EVENT";

        private SportEvent sportEvent;
        /// <summary>
        /// Starts as null and is replaced whenever the filter screen reports a new selection.
        /// </summary>
        public long[] selectedVisualGroups = null;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CommonFragmentLayout);

            SetSlidingMenuView(Resource.Layout.BetsEventValuesScreenSlidingItem);
            CreateSlidingMenu(2131165340);

            try
            {
                // Saved state comes before the intent, so a recreated activity uses the event it
                // wrote in OnSaveInstanceState.
                if (bundle != null)
                {
                    sportEvent = Serializer.BinaryDeserializeObject<SportEvent>(bundle.GetByteArray(EXTRA_EVENT));
                }
                else
                {
                    // EventsListCalendarFragment passes the event under its hidden name.
                    sportEvent = Serializer.BinaryDeserializeObject<SportEvent>(Intent.GetByteArrayExtra(EXTRA_EVENT) ?? Intent.GetByteArrayExtra(global::b.a(15789)));
                }
            }
            catch (Exception e)
            {
                // Any exception while reading the event logs and closes the activity; the return
                // stops the fragment setup below from running without an event.
                LogAnalyticsException(e);

                Finish();

                return;
            }

            // After recreation the fragment manager restores fragments by itself, so an existing
            // BetsEventValuesFragment is reused rather than adding a duplicate.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                BetsEventValuesFragment fragment = null;

                if (SupportFragmentManager.Fragments != null)
                {
                    fragment = SupportFragmentManager.Fragments.FirstOrDefault(a => a is BetsEventValuesFragment) as BetsEventValuesFragment;
                }
				
                if (fragment == null)
                {
                    fragment = BetsEventValuesFragment.NewInstance(sportEvent);
                }

                SwitchScreens(fragment, false, true);
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (sportEvent != null)
            {
                try
                {
                    // A serialization failure is logged and not rethrown, so saving state cannot
                    // crash the activity; the bundle then has no event.
                    outState.PutByteArray(EXTRA_EVENT, Serializer.BinarySerializeObject(sportEvent));
                }
                catch (Exception e)
                {
                    LogAnalyticsException(e);
                }
            }
        }

        void IFilterableByBetTypes.ShowFilterRequested(Dictionary<VisualGroup, long> vGroups, long[] selectedItems)
        {
            FilterByBetTypeFragment fragment = FilterByBetTypeFragment.NewInstance(vGroups, selectedItems);
            SwitchScreens(fragment, true);
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, Resources.GetString(Resource.String.str_filter_bettype));
        }

        void IFilterableByBetTypes.OnFilterChanged(long[] selected)
        {
            // The selection is stored before OnBackPressed pops the filter fragment, so it is
            // already set when the previous screen is shown again.
            selectedVisualGroups = selected;
            OnBackPressed();
        }

        void IFilterableByBetTypes.OnFilterCanceled()
        {
            // Cancelling only pops the filter and leaves the previous selection unchanged.
            OnBackPressed();
        }


        void INavigateToLiveEvent.NavigateTo(SportEvent sportEvent)
        {
            Intent intent = new Intent(this, typeof (LiveBetsEventValuesScreen));
            // The event goes as a serialized byte array under the live screen's key, the same way
            // this screen receives its own event.
            intent.PutExtra(LiveBetsEventValuesScreen.EXTRA_EVENT, Serializer.BinarySerializeObject(sportEvent));
            this.StartActivity(intent);
            this.OverridePendingTransition(Resource.Animation.translateHcenter, Resource.Animation.fadeout);
        }
    }

    #region Wrapper
    public class CommonBetsEventValuesWrapper
    {
        /// <summary>
        /// Each container becomes one parent, in dictionary order, and the keys are dropped; when
        /// clear is false, entries are appended, so repeated calls add duplicates. Example:
        /// containers with 3 rows and 1 row give two parents with 3 and 1 children.
        /// </summary>
        public static void GenerateList(List<IParentObject> target, Dictionary<long, SportEvent.GroupsContainer> items, bool clear = false)
        {
            if (clear)
            {
                target.Clear();
            }

            foreach (KeyValuePair<long, SportEvent.GroupsContainer> container in items)
            {
                target.Add(new GroupsContainerWrapper(container.Value));
            }
        }

        public class GroupsContainerWrapper : IParentObject
        {
            private List<object> childObjectList;
            public SportEvent.GroupsContainer obj;

            public GroupsContainerWrapper(SportEvent.GroupsContainer container)
            {
                this.obj = container;
                this.childObjectList = new List<object>();

                // Children are the row values in Rows order; the row keys are discarded.
                foreach (KeyValuePair<string, SportEvent.GroupsRow> valuePair in container.Rows)
                {
                    this.childObjectList.Add(valuePair.Value);
                }
            }

            /// <summary>
            /// The setter replaces the whole child list, and later reads return the new list.
            /// </summary>
            List<object> IParentObject.ChildObjectList
            {
                get { return this.childObjectList; }
                set { this.childObjectList = value; }
            }
        }
    }
    #endregion
}
