/*
 * The launcher home screen builds a layout with a sliding side menu and wires its tiles and
 * side-menu rows to handlers, each of which starts another screen with the same pair of transition
 * animations. When launched with the exit action, it instead forwards that action to a background
 * service and closes without building anything. AdjustItemsCounter fills the two event counters
 * that OnCreate looks up, so it only has an effect after OnCreate has found them. OnResume
 * registers crash reporting and names the analytics screen, and OnPause stops usage tracking and
 * dismisses any stored dialog. IsPlayServicesAvailable may show a resolution dialog, and
 * OnActivityResult keeps that dialog's result from reaching the base class.
 */
using System;
using System.Dynamic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Animation;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V4.Widget;
using Android.Widget;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Runtime;
using Android.Gms.Analytics;
using Android.Gms.Common;
using Exception = System.Exception;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// Listing screen size, orientation and keyboard changes means rotation does not recreate the
	/// activity, so the view wiring in OnCreate runs once per launch; MainLauncher makes this the
	/// app's entry screen.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, Label = "@string/app_name", MainLauncher = true)]
	public class MainScreen : SlidingMenuActivity
	{
		const string TAG = "ASK_OLD_VERSION_REMOVE";
		/// <summary>
		/// Held here so OnPause can dismiss it; it is cleared to null after dismissal.
		/// </summary>
		protected Android.Support.V7.App.AlertDialog oldVersionDialog;
		/// <summary>
		/// Request code passed to the Play Services error dialog and matched again in
		/// OnActivityResult.
		/// </summary>
		private const int PLAY_SERVICES_RESOLUTION_REQUEST = 1972;

		/// <summary>
		/// Intent action that makes OnCreate shut the service down and finish instead of showing
		/// the home screen.
		/// </summary>
		public const string ACTION_EXIT = "EXIT";
		public const string ACTION_PAYPASS_WARNING = "PAYPASS_WARNING";
		/// <summary>
		/// App id handed to the crash manager on every resume.
		/// </summary>
		private const string HOCKEYAPP_APP_ID = "YOUR_HOCKEYAPP_APP_ID";

		/// <summary>
		/// Both counters start hidden in OnCreate and are revealed by AdjustItemsCounter; either
		/// stays null if its tile or counter view is not in the layout.
		/// </summary>
		private TextView _liveEventsCounter;
		private TextView _lineEventsCounter;
		private IMenuItem _exitItem;
		private IMenuItem _twitterItem;

		private ProgressDialog _progress;

		/// <summary>
		/// Writes both counts as text and reveals a hidden counter, so only the first call after
		/// OnCreate animates; later calls just change the text. For example, (12, 3) shows "12" on
		/// the bet tile and "3" on the live tile. A null counter is skipped, so calling this before
		/// OnCreate or on the exit path does nothing.
		/// </summary>
		protected void AdjustItemsCounter(int lineEventsCount, int liveEventsCount)
		{
			if (_lineEventsCounter != null)
			{
				_lineEventsCounter.Text = lineEventsCount.ToString();
				if (_lineEventsCounter.Visibility != ViewStates.Visible)
				{
					if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
					{
						// The fade from alpha 0 to 1 over 500 ms is started just before the view
						// becomes visible; below Honeycomb the counter simply appears.
						var animator = ObjectAnimator.OfFloat(_lineEventsCounter, "alpha", 0f, 1f);
						animator.SetDuration(500);
						animator.Start();
					}
					_lineEventsCounter.Visibility = ViewStates.Visible;
				}
			}
			if (_liveEventsCounter != null)
			{
				_liveEventsCounter.Text = liveEventsCount.ToString();
				if (_liveEventsCounter.Visibility != ViewStates.Visible)
				{
					if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
					{
						var animator = ObjectAnimator.OfFloat(_liveEventsCounter, "alpha", 0f, 1f);
						animator.SetDuration(500);
						animator.Start();
					}
					_liveEventsCounter.Visibility = ViewStates.Visible;
				}
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The exit path returns before any layout is set, so no views are found and every
			// field stays null for this instance.
			if (Intent.Action == ACTION_EXIT)
			{
				Intent send = new Intent(ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
				send.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_EXIT);
				var cmp = StartService(send);
				Finish();
				return;
			}
			SetSupportProgressBarVisibility(false);

			// The sliding menu view is set before the content and CreateSlidingMenu, which wires
			// the side menu with the app's name as its title.
			SetSlidingMenuView(Resource.Layout.SlidingMenu);
			// Set our view from the "main" layout resource
			SetContentView(Resource.Layout.AppMain);
			// Must follow SetContentView because the lookups below search the content layout.
			CreateSlidingMenu(Resource.String.app_name);
			// The score tile is searched for inside the bet tile, so if the bet tile is missing
			// neither tile is wired.
			View btn_bet_container = FindViewById(Resource.Id.home_button_bet);
			if (btn_bet_container != null)
			{
				TextView label_bet = btn_bet_container.FindViewById<TextView>(Resource.Id.label);
				if (label_bet != null)
				{
					label_bet.Text = GetString(Resource.String.lbl_bet);
				}
				_lineEventsCounter = btn_bet_container.FindViewById<TextView>(Resource.Id.counter);
				if (_lineEventsCounter != null)
				{
					_lineEventsCounter.Visibility = ViewStates.Gone;
				}
				ImageButton btn_menu_bet = btn_bet_container.FindViewById<ImageButton>(Resource.Id.image);
				if (btn_menu_bet != null)
				{
					btn_menu_bet.SetImageResource(Resource.Drawable.icon_home_golf);
					// The icon and the surrounding score container have separate handlers; the
					// icon opens the same screen as the container.
					btn_menu_bet.Click += OpenBetSportTypes;
				}

				View btn_score_container = btn_bet_container.FindViewById(Resource.Id.home_button_score);
				if (btn_score_container != null)
				{
					TextView label_score = btn_score_container.FindViewById<TextView>(Resource.Id.title);
					if (label_score != null)
					{
						label_score.Text = GetString(Resource.String.lbl_result);
					}
					ImageButton btn_menu_score = btn_score_container.FindViewById<ImageButton>(Resource.Id.icon);
					if (btn_menu_score != null)
					{
						btn_menu_score.SetImageResource(Resource.Drawable.icon_home_ticket);
						btn_menu_score.Click += OpenKuponi;
					}
					// Taps on the score container outside its icon button go to OpenScores.
					btn_score_container.Click += OpenScores;
				}
			}

			// The live-bet tile contains two nested tiles, live score and live, which are wired
			// only when this container exists.
			View btn_live_bet_container = FindViewById(Resource.Id.home_button_live_bet);
			if (btn_live_bet_container != null)
			{
				TextView label_live_bet = btn_live_bet_container.FindViewById<TextView>(Resource.Id.label);
				if (label_live_bet != null)
				{
					label_live_bet.Text = GetString(Resource.String.lbl_live_bet);
				}
				_liveEventsCounter = btn_live_bet_container.FindViewById<TextView>(Resource.Id.counter);
				if (_liveEventsCounter != null)
				{
					_liveEventsCounter.Visibility = ViewStates.Gone;
				}
				ImageButton btn_menu_live_bet = btn_live_bet_container.FindViewById<ImageButton>(Resource.Id.image);
				if (btn_menu_live_bet != null)
				{
					btn_menu_live_bet.SetImageResource(Resource.Drawable.icon_home_golf);
					btn_menu_live_bet.Click += OpenLiveBetSportTypes;
					// The badge is shown only when the image button was found, because this lookup
					// is inside that check.
					TextView new_live_bet = btn_live_bet_container.FindViewById<TextView>(Resource.Id.new2);
					if (new_live_bet != null)
						new_live_bet.Visibility = ViewStates.Visible;
				}

				View btn_live_score_container = btn_live_bet_container.FindViewById(Resource.Id.home_button_live_score);
				if (btn_live_score_container != null)
				{
					TextView label_live_score = btn_live_score_container.FindViewById<TextView>(Resource.Id.title);
					if (label_live_score != null)
					{
						label_live_score.Text = GetString(Resource.String.lbl_live_result);
					}
					ImageButton btn_menu_live_score = btn_live_score_container.FindViewById<ImageButton>(Resource.Id.icon);
					if (btn_menu_live_score != null)
					{
						btn_menu_live_score.SetImageResource(Resource.Drawable.icon_home_ticket);
						btn_menu_live_score.Click += OpenLiveScores;
					}
					// The container opens the same live scores screen as the icon, through a
					// differently named handler.
					btn_live_score_container.Click += OpenLiveSportTypes;
					TextView new2 = btn_live_score_container.FindViewById<TextView>(Resource.Id.new2);
					if (new2 != null)
						new2.Visibility = ViewStates.Visible;
				}

				View btn_live_container = btn_live_bet_container.FindViewById(Resource.Id.home_button_live);
				if (btn_live_container != null)
				{
					TextView label_live = btn_live_container.FindViewById<TextView>(Resource.Id.title);
					if (label_live != null)
					{
						label_live.Text = GetString(Resource.String.title_live);
					}
					ImageButton btn_menu_live = btn_live_container.FindViewById<ImageButton>(Resource.Id.icon);
					if (btn_menu_live != null)
					{
						btn_menu_live.SetImageResource(Resource.Drawable.icon_home_star);
						btn_menu_live.Click += OpenLiveEventsCalendar;
					}
					btn_live_container.Click += OpenCalendar;
					TextView new_live = btn_live_container.FindViewById<TextView>(Resource.Id.new2);
					if (new_live != null)
						new_live.Visibility = ViewStates.Visible;
				}
			}
			// Hides the bet entry of the side menu, since the home screen already offers it as a
			// tile.
			View btnBetContainerMenu = this.FindViewById(Resource.Id.menu_button_bet);
			if (btnBetContainerMenu != null)
				btnBetContainerMenu.Visibility = ViewStates.Gone;

			LinearLayout btnBetContainer = FindViewById<LinearLayout>(Resource.Id.sidemenu_button_bet);
			if (btnBetContainer != null)
			{
				btnBetContainer.Click += OpenBetLeagues;
			}
			// The variable is reused for the coupon row; each row gets its own handler before
			// reassignment.
			btnBetContainer = FindViewById<LinearLayout>(Resource.Id.sidemenu_button_kuponi);
			if (btnBetContainer != null)
			{
				btnBetContainer.Click += OpenScoresKuponi;
			}
			var btnResultsContainer = FindViewById<LinearLayout>(Resource.Id.sidemenu_button_result);
			if (btnResultsContainer != null)
			{
				btnResultsContainer.Click += OpenLiveBetSportTypesScreen;
			}

			var btnLiveContainer = FindViewById<LinearLayout>(Resource.Id.sidemenu_button_live);
			if (btnLiveContainer != null)
			{
				btnLiveContainer.Click += OpenLiveScoresScreen;
			}

			LinearLayout btnCalendarContainer = FindViewById<LinearLayout>(Resource.Id.sidemenu_button_calendar);
			if (btnCalendarContainer != null)
				btnCalendarContainer.Click += OpenLiveEventsCalendarScreen;

			// The TV row is set Invisible rather than Gone, so it keeps its space in the menu.
			btnLiveContainer = FindViewById<LinearLayout>(Resource.Id.sidemenu_button_tv);
			if (btnLiveContainer != null)
			{
				btnLiveContainer.Visibility = ViewStates.Invisible;
			}

			// These two lookups are not null-checked, so the layout must contain the logout and
			// more rows or OnCreate throws.
			FindViewById<LinearLayout>(Resource.Id.sidemenu_button_logout).Visibility = ViewStates.Visible;

			FindViewById<LinearLayout>(Resource.Id.sidemenu_button_more).Click += (sender, e) =>
			{
				var menu = new Intent(this, typeof(LiteVersionDescription));
				this.StartActivity(menu);
				this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
			};
			// _viewContent is the content view held by the base class; the information submenu is
			// hidden there.
			LinearLayout viewInformationContainer = _viewContent.FindViewById<LinearLayout>(Resource.Id.submenu_information);
			if (viewInformationContainer != null)
			{
				viewInformationContainer.Visibility = ViewStates.Gone;
			}
			// An empty title plus the visible logo makes the toolbar show only the logo, and the
			// title is made non-clickable.
			this.Title = "";

			toolbar_logo.Visibility = ViewStates.Visible;
			FindViewById<View>(Resource.Id.header_buttons).Visibility = ViewStates.Gone;

			toolbar_title.Clickable = false;
			// init Google Service Analytics
			try
			{
				// Any exception from analytics setup is swallowed so the home screen still
				// finishes building.
				GAService.GetGASInstance().Initialize(this);
			}
			catch (Exception)
			{
			}

		}

		protected async override void OnResume()
		{
			base.OnResume();

			/* init HockeyApp.. */
			global::HockeyApp.CrashManager.Register(this, HOCKEYAPP_APP_ID, new CrashManagerListener());
			global::HockeyApp.TraceWriter.Initialize();

			/* Start Google service tracker to track GAScreens */
			this.SetAnalyticsScreen("MainScreen");
		}

		protected override void OnPause()
		{
			// Usage tracking is stopped before the base pause runs.
			global::HockeyApp.Tracking.StopUsage(this);
			base.OnPause();
			// The dialog is dismissed so it is not left showing over a paused activity, and
			// nulling it makes a later pause skip this block.
			if (oldVersionDialog != null)
			{
				oldVersionDialog.Dismiss();
				oldVersionDialog = null;
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Inflate the menu items for use in the action bar
			MenuInflater.Inflate(Resource.Menu.GenericMenu, menu);
			_twitterItem = menu.FindItem(Resource.Id.at_twitter_action);
			// FindItem's result is used without a check, so GenericMenu must contain this item; it
			// is hidden right after inflation.
			_twitterItem.SetVisible(false);

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// A selection of the hidden item is consumed with true and does nothing else;
				// other items go to the base class.
				case Resource.Id.at_twitter_action:
					{
						return true;
					}
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Returns true only for Success; any other code returns false, after showing a resolution
		/// dialog when the error is user-resolvable or logging a warning when it is not.
		/// </summary>
		public bool IsPlayServicesAvailable()
		{
			GoogleApiAvailability googleApiAvailability = GoogleApiAvailability.Instance;
			int resultCode = googleApiAvailability.IsGooglePlayServicesAvailable(this);
			if (resultCode != ConnectionResult.Success)
			{
				if (googleApiAvailability.IsUserResolvableError(resultCode))
				{
					googleApiAvailability.GetErrorDialog(this, resultCode, PLAY_SERVICES_RESOLUTION_REQUEST).Show();
				}
				else
				{
					Core.Logging.Warning("Google PlayServices:: Device Not Supported.");
				}
				return false;
			}
			return true;
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Results carrying the Play Services request code stop here; all others are passed to
			// the base class.
			if (requestCode != PLAY_SERVICES_RESOLUTION_REQUEST)
				base.OnActivityResult(requestCode, resultCode, data);
		}

		/* onclick functions */
		private void OpenBetSportTypes(object sender, EventArgs e)
		{
			// Each handler starts its screen and then overrides the transition with the hold and
			// pull_from_right animations; several handlers share a destination, such as
			// OpenKuponi, OpenScores and OpenScoresKuponi all opening ScoresScreen.
			this.StartActivity(typeof(BetsSportTypesScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenKuponi(object sender, EventArgs e)
		{
			this.StartActivity(typeof(ScoresScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenScores(object sender, EventArgs e)
		{
			this.StartActivity(typeof(ScoresScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenLiveBetSportTypes(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveBetsSportTypesScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenLiveScores(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveScoresScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenLiveSportTypes(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveScoresScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenLiveEventsCalendar(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveEventsCalendarScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenCalendar(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveEventsCalendarScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenBetLeagues(object sender, EventArgs e)
		{
			this.StartActivity(typeof(BetsSportTypesScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenScoresKuponi(object sender, EventArgs e)
		{
			this.StartActivity(typeof(ScoresScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenLiveBetSportTypesScreen(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveBetsSportTypesScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenLiveScoresScreen(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveScoresScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}

		private void OpenLiveEventsCalendarScreen(object sender, EventArgs e)
		{
			this.StartActivity(typeof(LiveEventsCalendarScreen));
			this.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.pull_from_right);
		}
	}
}
