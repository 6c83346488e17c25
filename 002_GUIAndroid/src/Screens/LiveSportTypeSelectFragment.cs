/*
 * Shows a checkable list of live sport types and reports chosen type ids through
 * SportTypeSelected: one id for a tapped row, or every checked id from the all-sports button. On
 * resume the list is first filled from a cached dictionary with a five-minute cutoff, then
 * refetched from BetsManager. A successful reply replaces the cache and stamps dataTimestamp, and
 * stopping the fragment writes the cache back only when that stamp is set. Checked ids outlive
 * view recreation through the saved bundle and savedSportTypeIds, and are reapplied whenever the
 * adapter gets new data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using System.Timers;
using Android.Support.V4.Widget;

namespace GUIAndroid.Screens
{
	public class LiveSportTypeSelectFragment : LiveFragment
	{
		/// <summary>
		/// The empty delegate lets the event be invoked with no subscribers and no null check.
		/// </summary>
		public Action<long[]> SportTypeSelected = delegate { };
		private Button allSportsBtn;
		private ListView sportTypesView;
		private SportTypesAdapter adapter;
		/// <summary>
		/// Set from saved state or on each selection change, and preferred over the adapter's own
		/// checks when new data arrives.
		/// </summary>
		private long[] savedSportTypeIds;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Attached in OnCreate, not OnCreateView, so a rebuilt view does not add a second
			// handler.
			autorefreshTimer.Elapsed += OnAutorefreshTimerElapsed;
		}


		#region Lifecycle

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			var view = inflater.Inflate(Resource.Layout.LiveSportType, container, false);
			// Starts empty; rows arrive in OnResume from the cache or the network.
			adapter = new SportTypesAdapter(this.Activity, new Dictionary<long, SportType>());
			adapter.ItemsSelectionChanged += OnItemsSelectionChanged;

			sportTypesView = view.FindViewById<ListView>(Resource.Id.sportTypes);

			allSportsBtn = view.FindViewById<Button>(Resource.Id.all_sports_btn);

			sportTypesView.Adapter = adapter;
			sportTypesView.ItemsCanFocus = false;

			allSportsBtn.Click += OnAllSportsSelectedClick;

			// The adapter is still empty here, so this hides the button.
			SetAllSportGoBtnVisibility();


			sportTypesView.ItemClick += OnItemClick;

			return view;
		}


		public override void OnSaveInstanceState(Bundle outState)
		{
			Core.Logging.Log("LiveSportTypeFragment.SaveInstanceState");

			base.OnSaveInstanceState(outState);

			outState.PutLongArray("SelectedTypeIds", adapter.GetCheckedItemIds());
		}


		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			if (savedInstanceState != null)
			{
				this.savedSportTypeIds = savedInstanceState.GetLongArray("SelectedTypeIds");
			}
		}


		public async override void OnResume()
		{
			base.OnResume();

			await this.RefreshCachedDataAsync();

			// Cached rows are shown before the network fetch, so the list is filled while the
			// request runs.
			if (this.cache.Count > 0)
			{
				this.adapter.SetData(this.cache);
				this.adapter.NotifyDataSetChanged();
				this.adapter.SetCheckedItemIds(this.savedSportTypeIds);
				this.SetAllSportGoBtnVisibility();
			}

			await this.FetchDataAsync();
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// The fetch runs only when refresher.Clickable is false, but the spinner is stopped
			// either way.
			if (!this.refresher.Clickable)
			{
				await this.FetchDataAsync();
			}

			this.refresher.Refreshing = false;
		}


		public override async void OnStop()
		{
			base.OnStop();

			await this.SaveCachedDataAsync();
		}


		#endregion


		private async Task SaveCachedDataAsync()
		{
			try
			{
				// No stamp means no reply has arrived since the cache was loaded, so nothing is
				// written.
				if (this.dataTimestamp.HasValue)
				{
					await CachingManager.PutData<Dictionary<long, SportType>>(this.cache, "sportTypes", this.dataTimestamp.Value);
				}
			}
			catch (Exception ex)
			{
				this.LogAnalyticsException(ex);
			}
		}


		private async Task RefreshCachedDataAsync()
		{
			try
			{
				// Null data and exceptions both leave an empty dictionary in cache.
				var data = await CachingManager.GetData<Dictionary<long, SportType>>("sportTypes", DateTime.UtcNow.AddMinutes(-5));
				this.cache = (data != null) ? data : new Dictionary<long, SportType>();
			}
			catch (Exception ex)
			{
				this.cache = new Dictionary<long, SportType>();
				this.LogAnalyticsException(ex);
			}
			// Cleared so data that was just read from the cache is not written back on stop.
			this.dataTimestamp = null;
		}


		private async Task FetchDataAsync()
		{
			try
			{
				var activity = this.Activity as SlidingMenuActivity;

				// If older operations had to be cleared, this call returns without fetching.
				var clearedOlderAsyncOperations = activity.ClearAsyncOperations();

				if (clearedOlderAsyncOperations)
				{
					return;
				}

				var cts = new CancellationTokenSource();
				activity.AddCts(cts);
				this.stopAutorefreshCountdown();
				activity.AdjustRefreshMenuItem();

				try
				{
					BetsManager.GetSportsCompletedEventArgs res = await BetsManager.GetLiveSportsTaskAsync(cts.Token, LanguageMapper.CurrentLanguage);

					if (!cts.Token.IsCancellationRequested)
					{
						activity.RemoveCts(cts);
					}

					activity.AdjustRefreshMenuItem();

					// A result that arrives while the fragment is hidden is dropped, and the
					// countdown is not restarted.
					if (!this.isVisible)
					{
						return;
					}

					if (!cts.Token.IsCancellationRequested)
					{
						this.OnSportTypesReceived(res);
					}

					this.startAutorefreshCountdown();
					this.refresher.Refreshing = false;

					if (res.Error != null)
					{
						return;
					}

					// After a successful reply the refresh item stays locked for three seconds;
					// the finally block unlocks it on every path, including early returns.
					this.LockRefreshItem(true);

					await Task.Delay(3000);
				}
				finally
				{
					this.LockRefreshItem(false);
				}
			}
			catch (Exception ex)
			{
				this.LogAnalyticsException(ex);
			}
		}



		#region Handlers

		public void OnSportTypesReceived(BetsManager.GetSportsCompletedEventArgs res)
		{
			var activity = this.Activity as SlidingMenuActivity;
			Dictionary<long, SportType> sportTypes;

			if (res.Error != null)
			{
				activity.ShowErrorDetails(Resource.String.ProblemLoadingData, res.Error);
				sportTypes = new Dictionary<long, SportType>();
			}
			else
			{
				activity.HideErrorDetails();
				sportTypes = res.Reply;
				this.cache = res.Reply;
				this.dataTimestamp = DateTime.UtcNow;

				if (res.Reply.Count == 0)
				{
					activity.ShowErrorDetails(Resource.String.no_data, "");
				}
			}

			// Saved ids win, so a selection of {3, 7} is kept across a refetch. On error the list
			// is emptied but the ids are still applied.
			var checkedIds = this.savedSportTypeIds ?? this.adapter.GetCheckedItemIds();
			this.adapter.SetData(sportTypes);
			this.adapter.SetCheckedItemIds(checkedIds);
			this.adapter.NotifyDataSetChanged();

			this.SetAllSportGoBtnVisibility();
		}


		private void OnItemsSelectionChanged(object sender)
		{
			savedSportTypeIds = adapter.GetCheckedItemIds();
			SetAllSportGoBtnVisibility();
		}

		#endregion


		#region Click handlers

		/// <summary>
		/// System.Timers raises Elapsed on a pool thread, so the tick is moved to the UI thread
		/// before touching views.
		/// </summary>
		private void OnAutorefreshTimerElapsed(object sender, ElapsedEventArgs e)
		{
			this.Activity.RunOnUiThread(this.AutorefreshTimerTickAsync);
		}

		private async void AutorefreshTimerTickAsync()
		{
			// Progress grows even while hidden, so a fetch can follow at once when the fragment
			// becomes visible again.
			this.autorefreshProgress++;
			if (this.isVisible)
			{
				this.AdjustAutorefreshProgress();
				// With an interval of 30, the fetch runs on the 31st visible tick and progress
				// resets to 0.
				if (this.autorefreshProgress > this.dataAutorefreshInterval)
				{
					this.autorefreshProgress = 0;
					Core.Logging.Log("LiveSportTypeSelectFragment.autorefreshTimerTickAsync");
					await this.FetchDataAsync();
				}
			}
		}


		private void OnAllSportsSelectedClick(object sender, EventArgs e)
		{
			Core.Logging.Log("LiveSportTypeSelectFragment.OnAllSportsSelectedClick");
			SportTypeSelected(adapter.GetCheckedItemIds());
		}


		private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			Core.Logging.Log("100017 " + e.Id);
			// A one-element array lets a single row use the same long[] delegate as the all-sports
			// button.
			var selectedSportType = new long[1];
			selectedSportType[0] = e.Id;

			SportTypeSelected(selectedSportType);
		}

		#endregion


		private void SetAllSportGoBtnVisibility()
		{
			allSportsBtn.Visibility = adapter.GetCheckedItemIds().Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
