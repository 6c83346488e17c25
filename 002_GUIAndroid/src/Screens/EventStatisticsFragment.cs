using System;
using System.Threading;
using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Webkit;

using Android.Support.V7.Widget;

using GUIAndroid.Helpers;

using Core.BL;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// Event statistic fragment.
	/// </summary>
	public class EventStatisticsFragment : RefreshableFragment
	{
		Android.Webkit.WebView innerWebView = null;
		string link = null;

		public static EventStatisticsFragment NewInstance(string link)
		{
			EventStatisticsFragment frag = new EventStatisticsFragment { Arguments = new Bundle() };
			frag.Arguments.PutString(Strings.statlinkKey, link);
			return frag;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			HasOptionsMenu = true;

			// After a configuration change the arguments still exist, but the saved state is read
			// so the link survives process recreation the same way.
			if (savedInstanceState == null)
				link = Arguments.GetString(Strings.statlinkKey);
			else
				link = savedInstanceState.GetString(Strings.statlinkKey);
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// Disable refreshing to wait the previous async call is completed.
			if (!refresher.Clickable)
			{
				// Get Statistic
				// It is safe to await even if an exception is thrown, because "ShowError" always 
				// shows the error message in the area of the main Activity. Wherever this
				// has been called: in the Activity, or in a fragment or in another async function.
				await GetStatisticAsync();
			}

			refresher.Refreshing = false;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.FragmEventStatistics, container, false);
		}

		public override async void OnViewCreated(View view, Bundle savedInstanceState)
		{
			// For technical reasons, first call the parent method, then set the member of this class.
			// (for example: if the ad is inside a TOP layout, you have to wait until the main view is created first)
			base.OnViewCreated(view, savedInstanceState);

			innerWebView = view.FindViewById<Android.Webkit.WebView>(Resource.Id.webview);
			await GetStatisticAsync();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutString(Strings.statlinkKey, link);
		}

		private async Task GetStatisticAsync()
		{
			// A new load starts only when ClearAsyncOperations returns false; when it returns true
			// it has just cancelled a pending load, and the call does nothing more.
			if (!ClearAsyncOperations())
			{
				// Prepare a cancellation source and save it
				var cts = new CancellationTokenSource();
				ctsList.Add(cts);
				AdjustRefreshMenuItem();

				try
				{
					try
					{
						ShowLoading();
						var status = await Core.BL.Managers.StatisticsManager.GetEventStatisticTaskAsync(cts.Token, link, Core.DL.LanguageMapper.CurrentLanguage);

						// The fragment may have been detached while the request was pending;
						// without an Activity there is nothing to update or show an error in.
						if (Activity != null)
						{
							// Clear cancelled async tasks (if any)
							HideLoading();

							// A cancelled source is left in ctsList so that ClearAsyncOperations
							// or a later call can still see and clear it; only a completed,
							// uncancelled load removes its own entry.
							if (!cts.Token.IsCancellationRequested)
								ctsList.Remove(cts);
							AdjustRefreshMenuItem();

							// Update the content only if the operation has not been cancelled.
							if (!cts.Token.IsCancellationRequested)
							{
								if (status.Error != null)
									(Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.Load_stat_error, status.Error, null);
								else
									innerWebView.LoadDataWithBaseURL(null, status.Html, Strings.mime, Strings.encoding, null);
							}

							refresher.Refreshing = false;

							// Anyway
							if (status.Error == null)
							{
								// This is to workaround a strange bug of the SwipeRefreshLayout, otherwise
								// after the first refresh operation the SwipeRefreshLayout remains in a
								// strange state and you can call it several times (with undesired behaviour)
								// (setting "Clickable" to false doesn't work: this Fragment is a RecyclerView
								// item and it is raising the events that we have used to refresh the content.
								LockRefreshItem(true);
								try
								{
									// Skip the lock delay when the load was cancelled meanwhile; a
									// cancel during the 3000 ms delay throws
									// OperationCanceledException, which is swallowed so the
									// finally still unlocks the refresh item.
									if (cts.Token.IsCancellationRequested)
										return;
									await Task.Delay(3000, cts.Token);
								}
								catch(OperationCanceledException)
								{

								}
							}
						}

					}
					finally
					{
						// Runs on every exit, including the early return, an exception or a
						// detached Activity, so the refresh item is never left locked.
						LockRefreshItem(false);
					}

					cts = null;

				}
				catch (Exception ex)
				{
					LogAnalyticsException(ex);
				}
			}
		}

		public override void OnCreateOptionsMenu(Android.Views.IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.stats_menu, menu);
			refreshMenuItem = menu.FindItem(Resource.Id.refresh);
			AdjustRefreshMenuItem();
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var id = item.ItemId;

			if (id == Resource.Id.refresh)
			{
				if (Activity != null)
					Activity.RunOnUiThread(async () => await GetStatisticAsync());
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		public override async void OnResume()
		{
			// Refresh the resume stuff, to manage the changing of the language after an information screen.
			base.OnResume();
			// Reported on every resume, so a return from another screen counts as a new screen
			// view.
			SetAnalyticsScreen(Strings.guiAnalytScreenEventStatistic);
		}



	}
}
