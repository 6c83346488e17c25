using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The live events of the chosen sports (LiveEventSelectFragment). A tap on an event loads it
    /// with its odds and opens it in LiveBetsEventValuesScreen.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class LiveBetsEventsListScreen : CommonFragmentScreen
    {
        private LiveEventSelectFragment fragment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CommonFragmentLayout);

            SetSlidingMenuView(Resource.Layout.menu);
            CreateSlidingMenu(Resource.String.LiveBetsEventsListTitle);

            // After a restart the fragment manager may already hold the restored fragment.
            if (SupportFragmentManager.Fragments != null)
            {
                fragment = SupportFragmentManager.Fragments.FirstOrDefault(a => a is LiveEventSelectFragment) as LiveEventSelectFragment;
            }

            if (fragment == null)
            {
                // A missing extra gives an empty id array rather than null, so the fragment always
                // gets an array.
                fragment = LiveEventSelectFragment.NewInstance(Intent.GetLongArrayExtra(ExtraKeys.SportIdArray) ?? new long[] { });
                SwitchScreens(fragment, false, true);
            }

            // This is assigned after both branches, so a restored fragment also reports taps to
            // this activity.
            fragment.LiveEventSelected = OnLiveEventSelected;
        }

        protected override void OnResume()
        {
            base.OnResume();
            HighlightItem(MenuItemId.LiveBets);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.LiveBetsEventsListMenu, menu);

            refreshMenuItem = menu.FindItem(Resource.Id.menuRefresh);

            // The menu is shared with the live sports screen; its selection items do not apply
            // to events.
            foreach (int itemId in new[] { Resource.Id.menuSelectAll, Resource.Id.menuSelectNone, Resource.Id.menuShowAll })
            {
                IMenuItem item = menu.FindItem(itemId);
                // FindItem gives null for an id that the inflated menu lacks, and such items are
                // skipped.
                if (item != null)
                    item.SetVisible(false);
            }

            AdjustRefreshMenuItem();

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menuRefresh)
            {
                RunOnUiThread(async () => await fragment.refreshEvents());
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The list gives only the event's id: the event is asked for with its odds, and opened
        /// when it is still live.
        /// </summary>
        private async void OnLiveEventSelected(long eventId)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            AddCts(cts);
            ShowLoading();

            // This method is async void, so an exception leaving it could not reach any caller;
            // every exception is caught and logged below.
            try
            {
                SportTypePayloadCompletedEventArgs result = await BetsManager.GetLiveEventsDetailedTaskAsync(cts.Token, 0, new[] { eventId }, LanguageMapper.CurrentLanguage);

                // Loading is hidden before the checks so it never stays up. After that, a
                // cancelled request or a hidden screen shows nothing.
                HideLoading();
                if (cts.IsCancellationRequested || !isVisible)
                    return;
                RemoveCts(cts);

                if (result.Error != null)
                {
                    // The retry repeats the whole request for the same event id.
                    ShowErrorDetails(Resource.String.live_event_loading_error, result.Error, () => OnLiveEventSelected(eventId));
                    return;
                }

                // The event is searched for in every sport type and championship of the reply. No
                // items or no match gives null.
                SportEvent sportEvent = result.NewOrModifiedItems == null ? null : result.NewOrModifiedItems.Values
                    .SelectMany(sportType => sportType.Championships.Values)
                    .SelectMany(championship => championship.Events.Values)
                    .FirstOrDefault(e => e.Id == eventId);

                if (sportEvent == null)
                {
                    // An event missing from the live reply is taken as closed.
                    ShowHint(Resource.String.event_closed);
                    return;
                }

                Intent intent = new Intent(this, typeof(LiveBetsEventValuesScreen));
                // The next screen receives the whole event, odds included, as serialized bytes.
                intent.PutExtra(LiveBetsEventValuesScreen.EXTRA_EVENT, Serializer.BinarySerializeObject(sportEvent));
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
            catch (Exception e)
            {
                HideLoading();
                RemoveCts(cts);
                LogAnalyticsException(e);
            }
        }
    }
}
