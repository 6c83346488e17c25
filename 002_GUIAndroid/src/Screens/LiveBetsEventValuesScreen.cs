using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Core;
using Core.BL;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The odds of one live event (LiveBetsEventValuesFragment) with their bet type filter.
    /// Handling these changes in place keeps the activity and its fragment alive across rotation.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation)]
    public class LiveBetsEventValuesScreen : CommonFragmentScreen, IFilterableByBetTypes
    {
        /// <summary>
        /// byte[]: the event, serialized with Serializer.BinarySerializeObject. Its Parent must be
        /// its championship, whose Parent is its sport.
        /// </summary>
        public const string EXTRA_EVENT = "EVENT";

        private SportEvent sportEvent;

        /// <summary>
        /// The visual group ids the odds are filtered by; null or empty shows them all.
        /// </summary>
        public long[] selectedVisualGroups = null;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CommonFragmentLayout);

            SetSlidingMenuView(Resource.Layout.menu);
            CreateSlidingMenu(Resource.String.LiveBetsEventValuesTitle);

            try
            {
                // A saved bundle takes priority over the launch intent.
                if (bundle != null)
                {
                    sportEvent = Serializer.BinaryDeserializeObject<SportEvent>(bundle.GetByteArray(EXTRA_EVENT));
                }
                else
                {
                    sportEvent = Serializer.BinaryDeserializeObject<SportEvent>(Intent.GetByteArrayExtra(EXTRA_EVENT));
                }
            }
            catch (Exception e)
            {
                // Without a readable event the screen has nothing to show, so it closes.
                LogAnalyticsException(e);

                Finish();

                return;
            }

            // After a restart the fragment manager may already hold the restored fragment.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                LiveBetsEventValuesFragment fragment = null;

                if (SupportFragmentManager.Fragments != null)
                {
                    fragment = SupportFragmentManager.Fragments.FirstOrDefault(a => a is LiveBetsEventValuesFragment) as LiveBetsEventValuesFragment;
                }

                if (fragment == null)
                {
                    fragment = LiveBetsEventValuesFragment.NewInstance(sportEvent);
                }

                SwitchScreens(fragment, false, true);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            HighlightItem(MenuItemId.LiveBets);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (sportEvent != null)
            {
                try
                {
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

        /// <summary>
        /// The new selection is stored before going back, so the fragment that resumes reads it.
        /// </summary>
        void IFilterableByBetTypes.OnFilterChanged(long[] selected)
        {
            selectedVisualGroups = selected;
            OnBackPressed();
        }

        void IFilterableByBetTypes.OnFilterCanceled()
        {
            OnBackPressed();
        }
    }
}
