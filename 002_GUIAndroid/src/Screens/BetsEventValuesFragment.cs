/*
 * Shows the betting coefficients of one sport event and refreshes them on request. The event
 * travels as serialized bytes in the fragment arguments or in saved state, and OnCreateView turns
 * it back into an object. OnCreateView also sets the header, icon, background and the expandable
 * list adapter. OnResume then picks one of three paths: restore the event from cache, show the
 * event already held, or fetch it again through refreshEvents. A fetched event goes through
 * OnEventsReceived to OnSportEventSelected, which marks changes against the previous coefficients,
 * rebuilds the groups and filters them by the visual groups the host activity has selected. The
 * host must implement IFilterableByBetTypes and INavigateToLiveEvent, and the code also casts it
 * to BetsEventValuesScreen and SlidingMenuActivity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Animation;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core;
using Color = Android.Graphics.Color;
using Math = System.Math;
using XamDroid.ExpandableRecyclerView;
using Object = System.Object;

namespace GUIAndroid.Screens
{
	public class BetsEventValuesFragment : RefreshableFragment
	{
		/// <summary>
		/// Bundle key used both for the fragment arguments and for the saved instance state.
		/// </summary>
		public const string EXTRA_EVENT = "EVENT";
		
		SportEvent sportEvent;
		DateTime? sportEventLastRequest;
		
		/// <summary>
		/// Full, unfiltered group list; the adapter receives a filtered copy built from it.
		/// </summary>
		private List<IParentObject> containers;
		private RecyclerView recyclerView;
		private RecyclerView.LayoutManager recyclerViewLayoutManager;
		private CoefficientsExpandableAdapter adapter;
		
		private ImageButton pulse;
		/// <summary>
		/// Subtracted from the current UTC time to form the time bound passed to the cache lookup
		/// in RestoreDataFromCache.
		/// </summary>
		const long STAT_UPDATE_INTERVAL_IN_SECONDS = 300;

		/// <summary>
		/// Taken from the first event in OnCreateView; later used to find the same event in fetched
		/// results and to spot a held event that is a different one.
		/// </summary>
		private long eventId;
		private long eventSportTypeId;
		private long eventChampId;

	    private IMenuItem filterMenuItem;
	    private RelativeLayout extrasLayout;
		
		/// <summary>
		/// The event is stored as a byte array because Bundle cannot hold the object itself;
		/// OnCreateView deserializes it.
		/// </summary>
		public static BetsEventValuesFragment NewInstance(SportEvent sportEvent)
		{
			var fragment = new BetsEventValuesFragment {Arguments = new Bundle()};
			fragment.Arguments.PutByteArray(EXTRA_EVENT, Serializer.BinarySerializeObject(sportEvent));
			return fragment;
		}

		/// <summary>
		/// Set true on each view creation, so only the first non-empty fill after that expands
		/// every parent group.
		/// </summary>
		bool IsExpandedFirstly = false;
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			HasOptionsMenu = true;
		}

		/// <summary>
		/// A refresh runs only while the refresher is not clickable; the spinner is cleared in both
		/// cases.
		/// </summary>
		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			if (!refresher.Clickable)
				await refreshEvents();
			refresher.Refreshing = false;
		}
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var rootView = inflater.Inflate(Resource.Layout.BetsEventValuesLayout, container, false);
			
			// Saved state wins over arguments; the arguments are read only on a fresh creation
			// when no event is held yet.
			if(savedInstanceState != null)
			{
				var bytes = savedInstanceState.GetByteArray(EXTRA_EVENT);
				if (bytes != null)
					sportEvent = Serializer.BinaryDeserializeObject<SportEvent>(bytes);
			} 
			else if(sportEvent == null)
			{
				sportEvent = Serializer.BinaryDeserializeObject<SportEvent>(Arguments.GetByteArray(EXTRA_EVENT));
			}
			
			pulse = rootView.FindViewById<ImageButton>(Resource.Id.pulse);
			// First visibility only; FillSportEventInfosVisually sets it again whenever event data
			// is shown.
			pulse.Visibility = sportEvent != null && !string.IsNullOrEmpty(sportEvent.StatLink)
			                       ? ViewStates.Visible
			                       : ViewStates.Gone;
			// The handler checks again because sportEvent can be replaced or cleared by a cache
			// restore after this view was built.
			pulse.Click += delegate
			{
				if (Activity == null)
					return;
				
				if (sportEvent == null || string.IsNullOrEmpty(sportEvent.StatLink))
					return;

				Intent intent = new Intent(Activity, typeof(StatisticsScreen));
				intent.PutExtra(StatisticsScreen.EXTRA_ADDRESS, sportEvent.StatLink);
				StartActivity(intent);
				Activity.OverridePendingTransition(Resource.Animation.back_in, Resource.Animation.back_out);
			};

            // Parent's id serves as the championship id and the grandparent's id as the sport type
            // id.
            eventSportTypeId = sportEvent.Parent.Parent.Id;
			rootView.FindViewById<TextView>(Resource.Id.sport_type_text).Text = sportEvent.Parent.Name;
            eventId = sportEvent.Id;
            eventChampId = sportEvent.Parent.Id;

		    var sportTypeIcon = rootView.FindViewById<ImageView>(Resource.Id.sport_icon);
            try
		    {
		        // The resource name is built from the sport type id, so id 4 gives
		        // "mob_gui_sport_type_4_name"; GetIdentifier returns 0 when no such raw resource
		        // exists, which selects the fallback icon.
		        var resId = Resources.GetIdentifier(String.Format("mob_gui_sport_type_{0}_name", eventSportTypeId), "raw",
		            Activity.PackageName);
		        if (resId > 0)
		        {
		            sportTypeIcon.SetImageResource(resId);
		        }
		        else
		        {
		            sportTypeIcon.SetImageResource(Resource.Drawable.main_live_icon);
		        }
            }
		    finally { sportTypeIcon?.Dispose(); }

            var backgrOUNd = rootView.FindViewById<LinearLayout>(Resource.Id.mainLayout);
            if (Core.BL.SportTypeColors.Color.ContainsKey(eventSportTypeId))
            {
                // The stored number is written as six hex digits, so 255 becomes "#0000FF".
                backgrOUNd.SetBackgroundColor(Color.ParseColor("#" + Core.BL.SportTypeColors.Color[eventSportTypeId].ToString("X6")));
            }

		    extrasLayout = rootView.FindViewById<RelativeLayout>(Resource.Id.extras_layout);

			recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recycler_view);

			containers = new List<IParentObject>();
			
			recyclerViewLayoutManager = new LinearLayoutManager(Context);
			recyclerView.SetLayoutManager(recyclerViewLayoutManager);
			
			// The adapter starts with the still-empty containers list; OnSportEventSelected later
			// passes it filtered data through SetData.
			adapter = new CoefficientsExpandableAdapter(Context, containers);
		    adapter.CoefficientClicked += OnCoefficientClicked;
			recyclerView.SetAdapter(adapter);

		    IsExpandedFirstly = true;
			return rootView;
		}

        /// <summary>
        /// Every coefficient tap opens the same description screen, whichever coefficient was
        /// tapped.
        /// </summary>
        protected async void OnCoefficientClicked(object sender, BetCoefficient coeff)
        {
            Intent intent = new Intent(Activity, typeof(LiteVersionDescription));
            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.back_in, Resource.Animation.back_out);
        }

		async Task RestoreDataFromCache()
		{
			// Cleared first, so a cache miss or a thrown exception leaves it null, and OnResume
			// reads null as "fetch from the network".
			sportEvent = null;
			try
			{
			sportEvent = await CachingManager.GetData<SportEvent>("sportEvent", DateTime.UtcNow.AddSeconds(-STAT_UPDATE_INTERVAL_IN_SECONDS));
			}
			catch(Exception ex) { LogAnalyticsException(ex); }
			sportEventLastRequest = null;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			if (sportEvent != null)
				outState.PutByteArray(EXTRA_EVENT, Serializer.BinarySerializeObject(sportEvent));
		}
		
		/// <summary>
		/// The parameter hides the field: this.sportEvent is the previously shown event and is
		/// replaced only at the end, so DetermineChanges compares old coefficients with new ones.
		/// Any exception is logged and leaves the old event in place.
		/// </summary>
		async Task OnSportEventSelected(SportEvent sportEvent)
		{
			try
			{
			FillSportEventInfosVisually(sportEvent);
			if (this.sportEvent != null)
			{
				await Task.Run(() => BetsManager.DetermineChanges(this.sportEvent.MainCoefficients, sportEvent.MainCoefficients));
				await Task.Run(() => BetsManager.DetermineChanges(this.sportEvent.ExtraCoefficients, sportEvent.ExtraCoefficients));
			}

			containers.Clear();
			// The third argument is true for the main coefficients and true for the extras only
			// when there are no main ones, so at most one of the two calls gets true.
			if (sportEvent.MainCoefficients.Count > 0)
				CommonBetsEventValuesWrapper.GenerateList(containers, sportEvent.MainCoefficients, true);
			if (sportEvent.ExtraCoefficients.Count > 0)
				CommonBetsEventValuesWrapper.GenerateList(containers, sportEvent.ExtraCoefficients, sportEvent.MainCoefficients.Count < 1);

			adapter.SetData(FilterVisualGroups(containers));
			adapter.NotifyDataSetChanged();

		    if (IsExpandedFirstly && adapter.ItemCount > 0)
		    {
		        adapter.ExpandAllParents();
		        IsExpandedFirstly = false;
		    }

			this.sportEvent = sportEvent;
			}
			catch(Exception ex) { LogAnalyticsException(ex); }
		}

		void FillSportEventInfosVisually(SportEvent sportEvent)
		{
			View rootView = View;
			if(rootView == null)
				return;
			
			TextView tv = rootView.FindViewById<TextView>(Resource.Id.eventHome);
	        tv.Text = !String.IsNullOrWhiteSpace(sportEvent.Home)
		                  ? sportEvent.Home
		                  : sportEvent.Name;
	        tv = rootView.FindViewById<TextView>(Resource.Id.eventAway);
	        if(String.IsNullOrWhiteSpace(sportEvent.Away))
	        	tv.Visibility = ViewStates.Gone;
	        else
	        {
	        	tv.Text = sportEvent.Away;
	        	tv.Visibility = ViewStates.Visible;
	        }
	        pulse.Visibility = String.IsNullOrEmpty(sportEvent.StatLink) ? ViewStates.Gone : ViewStates.Visible;
	        TextView eventDateNameText = rootView.FindViewById<TextView>(Resource.Id.event_date_name);
		    TextView eventDateNumText = rootView.FindViewById<TextView>(Resource.Id.event_date_num);
		    eventDateNameText.Text = string.Format("{0}{1}{2}{1}{3}",  
		        sportEvent.BeginTime.Day.ToString("00"),
		        DateTimeFormatInfo.CurrentInfo.DateSeparator, 
		        sportEvent.BeginTime.Month.ToString("00"),
		        sportEvent.BeginTime.ToString("yy"));
		    eventDateNumText.Text = String.Format("{0}:{1}", sportEvent.BeginTime.Hour.ToString("00"), sportEvent.BeginTime.Minute.ToString("00"));
		    List<string> eventDescription = new List<string>();
		    eventDescription.Add(sportEvent.Comment);
		    eventDescription.Add(sportEvent.TvChannel);

		    var descriptionText = rootView.FindViewById<TextView>(Resource.Id.event_description);
		    var otherInfosText = rootView.FindViewById<TextView>(Resource.Id.event_otherinfos);

		    String eventDesc = String.Join(ResourceUtils.SplitFlag, eventDescription.Where(text => !String.IsNullOrWhiteSpace(text)));
		    if (!String.IsNullOrWhiteSpace(eventDesc))
		    {
		        descriptionText.Visibility = ViewStates.Visible;
		        descriptionText.Text = eventDesc;
		    }
		    else
		        descriptionText.Visibility = ViewStates.Gone;

		    otherInfosText.Visibility = sportEvent.IsOdinarsOnly ? ViewStates.Visible : ViewStates.Gone;
		}

	    /// <summary>
	    /// Gives an empty list when detached and updates the filter icon. Otherwise it keeps each
	    /// group whose VisualGroupIdsList shares at least one id with the selection. With selection
	    /// {3}, a group with ids {1,3} stays and one with {2} is dropped; an empty or null
	    /// selection returns the list unchanged.
	    /// </summary>
	    protected List<IParentObject> FilterVisualGroups(List<IParentObject> containers)
	    {
	        if (Activity == null)
	            return new List<IParentObject>();

	        AdjustFilterMenuItem();

	        if (((BetsEventValuesScreen)Activity).selectedVisualGroups != null && ((BetsEventValuesScreen)Activity).selectedVisualGroups.Count() > 0)
	            return containers.Where(p => ((CommonBetsEventValuesWrapper.GroupsContainerWrapper) p).obj.VisualGroupIdsList.Intersect(((BetsEventValuesScreen) Activity).selectedVisualGroups).Count() > 0).ToList();

	        return containers;
	    }

	    /// <summary>
        /// <see cref="OnOptionsItemSelected"/>
        /// </summary>
	    private void AdjustFilterMenuItem()
	    {
	        // Null until OnCreateOptionsMenu has run.
	        if (filterMenuItem == null)
	            return;

            if (((BetsEventValuesScreen)Activity).selectedVisualGroups != null && ((BetsEventValuesScreen)Activity).selectedVisualGroups.Count() > 0)
                filterMenuItem.SetIcon(Resource.Drawable.events_filter_on_icon);
	        else
                filterMenuItem.SetIcon(Resource.Drawable.events_filter_off_icon);
	    }

		/// <summary>
		/// With no event held, the cache is tried first and the network second. A cached event is
		/// shown only when its id matches eventId. A held event of another id is fetched again. A
		/// held event with no coefficients at all is fetched again too, and otherwise it is shown
		/// directly.
		/// </summary>
		public async override void OnResume()
		{
			base.OnResume();
		
			SetAnalyticsScreen("Raw_Events");
		
			if (sportEvent == null)
			{
				await RestoreDataFromCache();
				if (sportEvent == null)
				{
					await refreshEvents();
				}
				else if (sportEvent.Id == eventId)
				{
					HideLoading();
					FillSportEventInfosVisually(sportEvent);
					await OnSportEventSelected(sportEvent);
				}
			}
			else if (sportEvent.Id != eventId)
			{
			    await refreshEvents();
			}
			else
			{
				FillSportEventInfosVisually(sportEvent);
				if (sportEvent.MainCoefficients.Count + sportEvent.ExtraCoefficients.Count < 1)
				{
					await refreshEvents();
				}
				else
				{
					HideLoading();
					await OnSportEventSelected(sportEvent);
				}
			}
		}

		public override void OnPause()
		{
			base.OnPause();
		}
		
		public override void OnStop()
		{
			base.OnStop();
		}
		
		/// <summary>
		/// On error the host shows details with a retry that reruns refreshEvents. Otherwise every
		/// sport type, championship and event is searched for eventId. If the event is not there, a
		/// hint says it is no longer available, and the live feed is asked for the same id.
		/// </summary>
		public async Task OnEventsReceived(Dictionary<long, SportType> res, CallError error)
		{
			if (error != null)
			{
                ((SlidingMenuActivity)Activity).ShowErrorDetails(
                    Resource.String.Raw_ShowDetails, 
                    error, 
                    RetryRefresh);
				return;
			}
			
			SportEvent currentEvent = res.Values.SelectMany(sportType => sportType.Championships.Values).SelectMany(championship => championship.Events.Values).FirstOrDefault(e => e.Id == eventId);

		    if (currentEvent != null)
			{
				await OnSportEventSelected(currentEvent);
				return;
			}

            ShowHint(Resource.String.Raw_EventNoLongerAvailable);
		    // Clears any earlier live action, so the button comes back only when the live lookup
		    // below finds the event.
		    RemoveHintButtonAction(NavigateToLive);
			var liveEvents = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, 0, new[] { eventId }, LanguageMapper.CurrentLanguage);
			if (liveEvents == null || liveEvents.NewOrModifiedItems == null)
				return;

			var newCurrentEvent = liveEvents.NewOrModifiedItems.Values.SelectMany(sportType => sportType.Championships.Values).SelectMany(championship => championship.Events.Values)
					.FirstOrDefault(e => e.Id == eventId);

			if (newCurrentEvent != null)
			{
				// The button calls NavigateToLive, which passes the last shown sportEvent to the
				// host, not newCurrentEvent.
				AddHintButtonAction(Resource.String.Raw_GoToLiveEvents, NavigateToLive);
			}
		}
		
		protected void NavigateToLive(object sender, EventArgs args)
		{
		    if (Activity == null || sportEvent == null) 
                return;

             ((INavigateToLiveEvent)Activity).NavigateTo(sportEvent);
		}
		
		/// <summary>
		/// Each run adds a token source to ctsList and removes it after the response only if it was
		/// not cancelled. The result is handled only when not cancelled. Afterwards the refresh
		/// item stays locked for three seconds and is unlocked in finally if the fragment is still
		/// attached. All exceptions are logged and go no further.
		/// </summary>
		public async Task refreshEvents()
		{
			try
			{
				if (ClearAsyncOperations())
					return;

				var cts = new CancellationTokenSource();
				ctsList.Add(cts);
				var token = cts.Token;
				AdjustRefreshMenuItem();

				try
				{
		            ShowLoading();
		            var result = await BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(token, new[] { eventId }, 0, LanguageMapper.CurrentLanguage);
		            HideLoading();
		            // Returning here skips the result, but the finally block below still runs.
		            if (Activity == null)
		                return;

		            if (!token.IsCancellationRequested)
		                ctsList.Remove(cts);
		            AdjustRefreshMenuItem();

		            if (!token.IsCancellationRequested)
		                await OnEventsReceived(result.NewOrModifiedItems, result.Error);

		            refresher.Refreshing = false;
		            LockRefreshItem(true);
		            // Holds the lock so that repeated taps within three seconds cannot start
		            // another fetch.
		            await Task.Delay(3000);
				}
				finally
				{
					if (Activity != null)
						LockRefreshItem(false);
				}
			}
			catch(Exception ex) { LogAnalyticsException(ex); }
		}

		async void RetryRefresh()
		{
			await refreshEvents();
		}

		async void RefreshFromMenu()
		{
			await refreshEvents();
		}
		
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.EventDetails, menu);
			refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
		    // The action_five_columns item is the bet type filter button, whose icon
		    // AdjustFilterMenuItem sets.
		    filterMenuItem = menu.FindItem(Resource.Id.action_five_columns);
			AdjustRefreshMenuItem();
            AdjustFilterMenuItem();
			base.OnCreateOptionsMenu(menu, inflater);
		}
		
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch(item.ItemId)
			{
                case Resource.Id.action_five_columns:
                    FillBetTypesFilter();
                    return true;
				case Resource.Id.action_refresh:
					// RefreshFromMenu is async void, so the menu returns at once while the fetch
					// goes on.
					Activity.RunOnUiThread(RefreshFromMenu);
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

        /// <summary>
        /// Collects the distinct visual group ids of all main and extra groups and counts how many
        /// groups carry each one. Groups with ids {1,2} and {2} give 1 → 1 and 2 → 2. The map and
        /// the current selection are handed to the host to show the filter.
        /// </summary>
        private void FillBetTypesFilter()
        {
            if (sportEvent == null)
                return;

            List<long> visualGroupIds = new List<long>();
            List<SportEvent.GroupsContainer> groups = sportEvent.MainCoefficients.Values.ToList();
            groups.AddRange(sportEvent.ExtraCoefficients.Values.ToList());
            foreach (var groupIds in groups.Select(group => group.VisualGroupIdsList).ToList())
                visualGroupIds.AddRange(groupIds);
            visualGroupIds = visualGroupIds.Distinct().ToList();

            Dictionary<Core.BL.VisualGroup, long> visualGroups = new Dictionary<Core.BL.VisualGroup, long>();
            foreach (var visualGroup in visualGroupIds)
            {
                visualGroups.Add(Core.BL.Template.VisualGroupsData[visualGroup], (long) groups.Count(group => group.VisualGroupIdsList.Contains(visualGroup)));
            }

            ((IFilterableByBetTypes)Activity).ShowFilterRequested(visualGroups, ((BetsEventValuesScreen)Activity).selectedVisualGroups);
        }

        public override void OnAttach(Context context)
		{
			base.OnAttach(context);

            // Checked at attach time so that the later casts to these interfaces do not fail
            // partway through use.
            if (!(context is IFilterableByBetTypes))
                throw new NotImplementedException("Activity should imlement interface ILiveEventsInnerTabs");
            if (!(context is INavigateToLiveEvent))
                throw new NotImplementedException("Activity should imlement interface INavigateToLiveEvent");
		}
	}
}
