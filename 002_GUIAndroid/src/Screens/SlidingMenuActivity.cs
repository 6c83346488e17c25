using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core.BL.Managers;
using Core.DL;
using HockeyApp;
using Java.Util;
using GUIAndroid.Screens.Helpdesk;
using Android.Content.Res;
using Object = System.Object;
using Resource = GUIAndroid.Resource;

namespace GUIAndroid.Screens
{
	public class SlidingMenuActivity : ErrorDialogActivity
	{
		public static readonly Dictionary<string, string> BELTETRA_LANGUAGES = new Dictionary<string, string>
		{
			{ "en", "English" },
			{ "bg", "Български" },
			{ "ar", "عربي" }
		};

		protected View _viewMenu;
		protected FrameLayout _viewContent;

		private IconsMenuAdapter menuAdapter;
		private string clickableTitle;

		protected Android.Support.V7.Widget.Toolbar toolbar;
		protected TextView toolbar_title;
		protected ImageView toolbar_logo;
		protected ProgressBar toolbar_progress;

		protected View pbLoading;

		protected DrawerLayout drawer;
		protected BcActionBarDrawerToggle drawerToggle;
		protected ExpandableListView drawerList;

		private Dictionary<MenuItemId, IconMenuItem> menuItems;

		protected Android.Support.V7.App.AlertDialog confirmExitDialog;
		protected Android.Support.V7.App.AlertDialog confirmLogoutDialog;
		protected Android.Support.V7.App.AlertDialog updateDialog;

		protected bool isVisible = false;

		protected Android.Views.IMenuItem settingsMenuItem;
		protected Android.Views.IMenuItem helpMenuItem;
		protected Android.Views.IMenuItem homeScreenMenuItem;
		protected Android.Views.IMenuItem appExitMenuItem;
		protected Android.Views.IMenuItem refreshMenuItem;

		private LinearLayout languageLayout;
		private LinearLayout refreshLayout;

		protected List<System.Threading.CancellationTokenSource> ctsList;

		protected ImageView ivLanguage;
		protected Android.Support.V7.App.AlertDialog langDialog;
		protected Android.Support.V7.App.AlertDialog paypassWarningDialog;

		protected int iLastUsedLanguage;
		private bool progressBarIndeterminate = false;
		private bool progressBarIndeterminateVisible = false;

		protected Android.Views.ViewPropertyAnimator refreshEnableAnimator;

		protected LocalBroadcastManager lbm;

		protected SwipeRefreshLayout refresher;

		# region Properties

		public bool IsProgressBarIndeterminate
		{
			get
			{
				return progressBarIndeterminate;
			}
		}

		public bool IsProgressBarIndeterminateVisible
		{
			get
			{
				return progressBarIndeterminateVisible;
			}
		}

		#endregion

		protected void LoadAppLocale()
		{
			try
			{
				if (string.IsNullOrEmpty(SettingsManager.localSettings.GetString("currentLanguage", "")))
				{
					if (BELTETRA_LANGUAGES.ContainsKey(Java.Util.Locale.Default.Language))
					{
						SettingsManager.localSettings.PutValue("currentLanguage", Java.Util.Locale.Default.Language).
						PutValue("currentCountry", Java.Util.Locale.Default.Country).Commit();
					}
					else
					{
						SettingsManager.localSettings.PutValue("currentLanguage", "en").
						PutValue("currentCountry", "US").Commit();
					}
				}

				string language = SettingsManager.localSettings.GetString("currentLanguage", "en");
				string country = "";
				Locale Locale = null;
				Configuration loc_config = null;

				language = SettingsManager.localSettings.GetString("currentLanguage", "en");
				country = SettingsManager.localSettings.GetString("currentCountry", "US");

				Locale = new Locale(language, country);
				Core.DL.LanguageMapper.CurrentLanguage = Locale.ISO3Language;

				loc_config = new Configuration();
				loc_config.Locale = Locale;


				Locale.Default = Locale;
				Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Format("{0}-{1}", language, country));

				this.BaseContext.Resources.UpdateConfiguration(loc_config, this.BaseContext.Resources.DisplayMetrics);
			}
			catch (Exception ex)
			{

			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Warning", "CS4014")]
		protected virtual async void HandleRefresh(object sender, EventArgs e)
		{
		}

		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);

			LoadAppLocale();

			base.SetContentView(Resource.Layout.sliding_menu_activity);

			_viewMenu = this.FindViewById (Resource.Id.menu);

			_viewContent = FindViewById<FrameLayout>(Resource.Id.content);

			ctsList = new List<CancellationTokenSource>();

			lbm = LocalBroadcastManager.GetInstance (this);
		}

		public void AdjustRefreshMenuItem()
		{
			Animation refreshAnimation = null;

			Android.Views.IMenuItem miRefresh = this.refreshMenuItem;
			if (miRefresh == null)
				return;
			if (miRefresh.ActionView == null)
			{
				miRefresh.SetActionView(Resource.Layout.notification);
				miRefresh.ActionView.Click += new EventHandler(OnRefreshClicked);
			}

			if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
			{
				if (this.refreshEnableAnimator == null)
					this.refreshEnableAnimator = refreshMenuItem.ActionView.FindViewById<ImageButton>(Resource.Id.action_refresh).Animate();
			}

			if (this.ctsList.Count > 0)
			{
	#if __ANDROID_11__
				if ((int)Android.OS.Build.VERSION.SdkInt < 11)
					return;
	#endif
				if (refreshAnimation == null)
				{
					refreshAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.refresh_rotate);
				}

				if (miRefresh.ActionView.Animation == null)
				{
					refreshMenuItem.ActionView.Animation = refreshAnimation;
					refreshMenuItem.ActionView.Animation.AnimationEnd += delegate(object a, Animation.AnimationEndEventArgs b) {
						if (this.ctsList.Count > 0)
						{
							refreshMenuItem.ActionView.StartAnimation(b.Animation);
						}
					};
				}
				refreshMenuItem.ActionView.StartAnimation(refreshAnimation);
			}
		}

		protected void LockRefreshItem(bool doLock)
		{
			var refreshActionBarView = this.refreshMenuItem;
			if (refreshActionBarView == null)
				return;

			var icRefresh = refreshMenuItem.ActionView.FindViewById<ImageButton>(Resource.Id.action_refresh);

			refreshMenuItem.SetEnabled(!doLock);

			float alpha = doLock ? 0.25f : 1f;

	#if __ANDROID_11__
			if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
			{
				if (this.refreshEnableAnimator == null)
				{
					this.refreshEnableAnimator = icRefresh.Animate();
				}

				this.refreshEnableAnimator.Cancel();
				this.refreshEnableAnimator.Alpha(alpha);
				this.refreshEnableAnimator.SetDuration(500);
			}
	#endif
			icRefresh.Enabled = !doLock;

			if (this.refresher == null)
				return;

			if (doLock)
			{
				this.refresher.Clickable = true;
				this.refresher.SetColorSchemeResources(Android.Resource.Color.HoloRedLight, Android.Resource.Color.HoloOrangeLight);
			}
			else
			{
				this.refresher.Clickable = false;
				this.refresher.SetColorSchemeResources(Android.Resource.Color.HoloBlueDark, Android.Resource.Color.HoloBlueLight);
			}
		}

		private void handleMenuToggleRunnable()
		{
			this.RunOnUiThread(() => 
				{
					AdjustHelpdeskMessagesMenuItem();
				});
		}

		private void OnDrawerItemSelected (object sender, ExpandableListView.GroupClickEventArgs e)
		{
			this.SelectItem (e.GroupPosition, e.Id);
		}

		private void OnDrawerChildItemSelected (object sender, ExpandableListView.ChildClickEventArgs e)
		{
			this.SelectItem (e.GroupPosition, e.ChildPosition, e.Id);
		}

		public override void SetContentView(int layoutResId)
		{
			if (this._viewContent != null)
			{
				View activityView = LayoutInflater.Inflate(layoutResId, null);

				refresher = activityView.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);

				if (refresher != null)
				{
					refresher.SetColorSchemeResources(Android.Resource.Color.HoloBlueLight, Android.Resource.Color.HoloBlueDark);
					refresher.Refresh += HandleRefresh;
				}

				_viewContent.AddView(activityView);

				pbLoading = _viewContent.FindViewById<View>(Resource.Id.pbLoading);
			}
		}

		public void SetSlidingMenuView(int layoutResId)
		{
			if (_viewMenu != null)
			{
				this.languageLayout = _viewMenu.FindViewById<LinearLayout>(Resource.Id.flLanguage);
				languageLayout.Click += new EventHandler(HandleLanguageClick);

				ivLanguage = languageLayout.FindViewById<ImageView>(Resource.Id.ivLanguage);

				refreshLayout = _viewMenu.FindViewById<LinearLayout>(Resource.Id.flRefresh);

				AdjustLanguageState();
				refreshLayout.Visibility = ViewStates.Gone;
				ivLanguage.Click += new EventHandler(delegate(object a, EventArgs l)
				{
					Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(this);
					builder.SetTitle(Resource.String.Select_Language);
					builder.SetAdapter(new LanguageAdapter(this, BELTETRA_LANGUAGES, SettingsManager.localSettings.GetString("currentLanguage", Locale.Default.Language)),
						new EventHandler<Android.Content.DialogClickEventArgs>(OnLangSelected));
					langDialog = builder.Show();
				});
			}
		}

		private void HandleLanguageClick(object sender, EventArgs e)
		{
			drawer.CloseDrawer((int)GravityFlags.Left);
			PreferencesScreen();
			System.GC.Collect();
		}

		protected void AdjustLanguageState()
		{
			try
			{
				int resID = this.Resources.GetIdentifier(string.Format("flag_{0}", SettingsManager.localSettings.GetString("currentLanguage", Locale.Default.Language)), "drawable", this.PackageName);
				ivLanguage.SetImageResource(resID);
			}
			catch (Exception e)
			{
				this.LogAnalyticsException(e);
			}
		}

		private void OnLangSelected(object sender, Android.Content.DialogClickEventArgs arg)
		{
			langDialog.Dismiss();
			langDialog = null;
			ApplyLanguage(arg.Which);
		}

		protected void ApplyLanguage(int code)
		{
			Intent i = default(Intent);
			string language = "en";
			string country = "US";
			switch (code)
			{
				case 0:
					language = "en";
					country = "US";
					break;

				case 1:
					language = "bg";
					country = "BG";
					break;

				case 2:
					language = "ar";
					country = "AE";
					break;
				default:
					break;
			}
			SettingsManager.localSettings.PutValue("currentLanguage", language).
				PutValue("currentCountry", country).Commit();

			LoadLanguage(language, country);
			i = new Intent(this, typeof(MainScreen)).AddFlags(ActivityFlags.ReorderToFront)
				.AddFlags(ActivityFlags.NewTask).AddFlags(ActivityFlags.ClearTask);
			this.Finish();
			this.StartActivity(i);
			this.OverridePendingTransition(0,0);
		}

		protected void LoadLanguage(string language, string country)
		{
			Locale Locale = new Locale(language, country);
			Configuration config = new Configuration();
			config.Locale = Locale;
			Core.DL.LanguageMapper.CurrentLanguage = Locale.ISO3Language;

			Locale.Default = Locale;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Format("{0}-{1}", language, country));
			Resources resources = this.BaseContext.Resources;
			Configuration configuration = config;
			DisplayMetrics displayMetrics = this.BaseContext.Resources.DisplayMetrics;

			resources.UpdateConfiguration(configuration, displayMetrics);
		}

		protected void CreateSlidingMenu(int clickableActivityTitleRes)
		{
			CreateSlidingMenu(this.GetString(clickableActivityTitleRes));
		}

		protected void CreateSlidingMenu(string clickableActivityTitle)
		{
			this.clickableTitle = clickableActivityTitle;

			menuItems = new Dictionary<MenuItemId, IconMenuItem>();

			toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			toolbar_title = FindViewById<TextView>(Resource.Id.sliding_menu_header_title);
			if (toolbar_title != null)
			{
				this.toolbar_title.Text = clickableTitle;
				toolbar_title.Click += new EventHandler(OnClickableTitleClicked);
			}
			toolbar_logo = FindViewById<ImageView>(Resource.Id.sliding_menu_header_logo);

			this.SetSupportActionBar(toolbar);

			toolbar_progress = FindViewById<ProgressBar>(Resource.Id.toolbar_progress);

			toolbar_progress.Max = 10000;

			drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

			// Set up the drawer's list view with items and click listener
			drawerList = _viewMenu.FindViewById<ExpandableListView>(Resource.Id.expandableListView);

			drawer.SetDrawerShadow(Resource.Drawable.drawer_shadow, (int)(GravityFlags.Left | GravityFlags.Start));

			menuAdapter = new IconsMenuAdapter(this, menuItems);

			drawerList.SetAdapter(menuAdapter);

			drawerToggle = new BcActionBarDrawerToggle(this, drawer, toolbar, Resource.String.drawer_open, Resource.String.drawer_close);

			drawer.SetDrawerListener(drawerToggle);

			drawerList.GroupClick += new EventHandler<ExpandableListView.GroupClickEventArgs>(this.OnDrawerItemSelected);
			drawerList.ChildClick += new EventHandler<ExpandableListView.ChildClickEventArgs>(this.OnDrawerChildItemSelected);

			drawerToggle.DrawerOpened += new ActionBarDrawerChangedEventHandler(OnDrawerOpened);
			drawerToggle.DrawerClosed += new ActionBarDrawerChangedEventHandler(OnDrawerClosed);

			AdjustSlidingMenuIndicatorPosition(drawerList);
		}

		public void SetSupportProgress (int progress)
		{
			if (toolbar_progress != null)
				toolbar_progress.Progress = progress;
		}

		public void SetSupportProgressBarVisibility (bool visible)
		{
			if (toolbar_progress != null)
				toolbar_progress.Visibility = visible == true ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetSupportProgressBarIndeterminate (bool indeterminate)
		{
			if (toolbar_progress != null) 
			{
				toolbar_progress.Indeterminate = indeterminate;
				progressBarIndeterminate = indeterminate;
			}
		}

		public void SetSupportProgressBarIndeterminateVisibility (bool visible)
		{
			SetSupportProgressBarVisibility (visible);
			progressBarIndeterminateVisible = visible;
		}

		protected void AdjustHelpdeskMessagesMenuItem()
		{
			menuAdapter.NotifyDataSetChanged();
		}

		public override void SetTitle (int titleId)
		{
			this.clickableTitle = this.GetString(titleId);
			if (toolbar_title != null)
				toolbar_title.Text = clickableTitle;
		}

		protected void AdjustSlidingMenuItems(bool is_authorized)
		{
			menuItems.Clear();

			menuItems.Add(MenuItemId.Bets, new IconMenuItem(MenuItemId.Bets, this.GetString(Resource.String.Bets), Resource.Drawable.navdrawer_pre));
			menuItems.Add(MenuItemId.Scores, new IconMenuItem(MenuItemId.Scores, this.GetString(Resource.String.Scores), Resource.Drawable.navdrawer_scores));
			menuItems.Add(MenuItemId.LiveBets, new IconMenuItem(MenuItemId.LiveBets, this.GetString(Resource.String.LiveBets), Resource.Drawable.navdrawer_inplay));
			menuItems.Add(MenuItemId.LiveScores, new IconMenuItem(MenuItemId.LiveScores, this.GetString(Resource.String.Live_Scores), Resource.Drawable.navdrawer_inplay_scores));
			menuItems.Add(MenuItemId.LiveCalendar, new IconMenuItem(MenuItemId.LiveCalendar, this.GetString(Resource.String.Event_Calendar), Resource.Drawable.navdrawer_calendar));
			menuItems.Add(MenuItemId.Helpdesk, new IconMenuItem(MenuItemId.Helpdesk, this.GetString(Resource.String.Helpdesk), Resource.Drawable.navdrawer_helpdesk));

			using (TextView drawer_about = _viewMenu.FindViewById<TextView>(Resource.Id.drawer_about))
			using (Android.Content.PM.PackageInfo pInfo = this.PackageManager.GetPackageInfo(this.PackageName, 0))
			{
				drawer_about.Text = string.Format("{0} {1} ( {2} )", this.GetString(Resource.String.About), pInfo.VersionName, pInfo.VersionCode);
			}
			menuItems.Add(MenuItemId.ApplicationExit, new IconMenuItem(MenuItemId.ApplicationExit, this.GetString(Resource.String.Drawer_Exit), Resource.Drawable.account_logout));

			menuAdapter.NotifyDataSetChanged();

			for (int i = 0; i < menuAdapter.GroupCount; i++)
			{
				KeyValuePair<MenuItemId, IconMenuItem> mainIconMenuItem = menuItems.ElementAt(i);
				if (mainIconMenuItem.Value.subItems.Count >= 1)
					continue;

				drawerList.ExpandGroup(i);
			}
		}

		protected override void OnPostCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);

			if (drawerToggle != null)
			{
				drawerToggle.SyncState();
			}
		}

		protected virtual void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			if (toolbar_title != null)
			{
				this.toolbar_title.SetText(Resource.String.app_name);

				toolbar_title.Click -= new EventHandler(OnClickableTitleClicked);
			}

			if (settingsMenuItem != null)
				settingsMenuItem.SetVisible (true);

			if (helpMenuItem != null)
				helpMenuItem.SetVisible (false);
			if (homeScreenMenuItem != null)
				homeScreenMenuItem.SetVisible (false);
			if (appExitMenuItem != null)
				appExitMenuItem.SetVisible (false);

			var upButton = FindViewById<View>(Resource.Id.sliding_menu_header_home);
			if (upButton != null && toolbar_logo.Visibility == ViewStates.Gone)
			{
	#if __ANDROID_11__
				if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
				{
					upButton.Animate ().Alpha (0).SetDuration (250).Start ();
				}
				else
		#endif
				{
					upButton.Visibility = ViewStates.Invisible;
				}
			}
		}

		protected virtual void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			if (toolbar_title != null)
			{
				this.toolbar_title.Text = clickableTitle;

				toolbar_title.Click += new EventHandler (OnClickableTitleClicked);
			}

			if (settingsMenuItem != null)
				settingsMenuItem.SetVisible (false);

			if (helpMenuItem != null)
				helpMenuItem.SetVisible (false);
			if (homeScreenMenuItem != null)
				homeScreenMenuItem.SetVisible (true);
			if (appExitMenuItem != null)
				appExitMenuItem.SetVisible (true);

			var upButton = FindViewById<View>(Resource.Id.sliding_menu_header_home);
			if (upButton != null && toolbar_logo.Visibility == ViewStates.Gone)
			{
	#if __ANDROID_11__
				if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
				{
					upButton.Animate ().Alpha (1).SetDuration (250).Start ();
				}
				else
		#endif
				{
					upButton.Visibility = ViewStates.Visible;
				}
			}
		}

		protected virtual void OnClickableTitleClicked(object sender, EventArgs e)
		{
			OnBackPressed();
		}

		protected override void OnResume()
		{
			base.OnResume();

			bool is_authorized = false;
			AdjustSlidingMenuItems(is_authorized);

			HockeyApp.Tracking.StartUsage(this);

			AdjustLanguageState();

			this.isVisible = true;
		}

		protected override void OnPause()
		{
			base.OnPause();

			if (paypassWarningDialog != null)
				paypassWarningDialog.Dismiss();

			ClearAsyncOperations();

			isVisible = false;
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnStop()
		{
			base.OnStop();

			if (updateDialog != null)
			{
				updateDialog.Dismiss();
				updateDialog = null;
			}

			if (confirmExitDialog != null) {
				confirmExitDialog.Dismiss ();
				confirmExitDialog = null;
			}

			if (confirmLogoutDialog != null) {
				confirmLogoutDialog.Dismiss ();
				confirmLogoutDialog = null;
			}
		}

		public bool ClearAsyncOperations()
		{
			List<System.Threading.CancellationTokenSource> ctsListCopy = this.ctsList.Where(a => a != null && !a.IsCancellationRequested).ToList();

			if (ctsListCopy.Count > 0)
			{
				foreach (CancellationTokenSource activeCts in ctsListCopy)
				{
					if (activeCts != null)
						activeCts.Cancel();
				}
				this.ctsList.Clear();
				return true;
			}
			return false;
		}

		public void AddCts(System.Threading.CancellationTokenSource cts)
		{
			this.ctsList.Add(cts);
		}

		public void RemoveCts(System.Threading.CancellationTokenSource cts)
		{
			this.ctsList.Remove(cts);
		}

		private void OnRefreshClicked(object a, EventArgs l)
		{
			if (this.ctsList.Count > 0)
			{
				ClearAsyncOperations();
			}
			else if(refreshMenuItem.IsEnabled)
			{
				this.OnOptionsItemSelected(this.refreshMenuItem);
			}
		}

		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			if (drawerToggle != null)
			{
				if (drawerToggle.OnOptionsItemSelected(item))
				{
					return true;
				}
			}

			switch (item.ItemId)
			{
			case Resource.Id.action_home:
				{
					StartActivity(new Intent(this, typeof(MainScreen)).AddFlags(ActivityFlags.ClearTask).AddFlags(ActivityFlags.NewTask));
					this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
					return true;
				}
			case Resource.Id.action_settings:
				{
					PreferencesScreen();
					return true;
				}
			case Resource.Id.action_exit:
				{
					ConfirmApplicationExit ();
					return true;
				}
			default:
				return base.OnOptionsItemSelected(item);
			}
		}

		private void PreferencesScreen()
		{
			this.StartActivity (new Intent (this, typeof(PreferencesScreen)).AddFlags (ActivityFlags.ReorderToFront).AddFlags (ActivityFlags.ClearTop));
			this.OverridePendingTransition (Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

			this.SetAnalyticsScreen ("Screen: Settings");
		}

		protected void HighlightItem(MenuItemId itemId)
		{
			for (int i = 0; i < menuItems.Count; i++)
			{
				KeyValuePair<MenuItemId, IconMenuItem> item = menuItems.ElementAt(i);
				IconMenuItem mainMenuItem = item.Value;

				if (mainMenuItem.Id == itemId)
				{
					drawerList.SetSelectedGroup(i);
					return;
				}

				bool found = false;

				for (int j = 0; j < mainMenuItem.subItems.Count; j++)
				{
					item = mainMenuItem.subItems.ElementAt(j);
					IconMenuItem subItem = item.Value;

					if (subItem.Id == itemId)
					{
						drawerList.SetSelectedChild(i, j, true);
						found = true;
						break;
					}
				}

				if (found)
					break;
			}
		}

		protected void SelectItem(int groupPosition, int childPosition, long itemId)
		{
			((AbsListView)drawerList).SetItemChecked(childPosition, true);

			drawer.CloseDrawer(this._viewMenu);

			MenuItemId menuItemId = (MenuItemId)itemId;
			switch((int)menuItemId)
			{
				case (int)MenuItemId.Bets:
				{
					this.StartActivity(new Intent(this, typeof(BetsSportTypesScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				}
				case (int)MenuItemId.Scores:
				{
					this.StartActivity(new Intent(this, typeof(ScoresScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				}
				case (int)MenuItemId.LiveBets:
				{
					this.StartActivity(new Intent(this, typeof(LiveBetsSportTypesScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				}
				case (int)MenuItemId.LiveScores:
				{
					this.StartActivity(new Intent(this, typeof(LiveScoresScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				}
				case (int)MenuItemId.LiveCalendar:
				{
					this.StartActivity(new Intent(this, typeof(LiveEventsCalendarScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				}
				case (int)MenuItemId.ApplicationExit:
				{
					ConfirmApplicationExit();
					return;
				}
				case (int)MenuItemId.Helpdesk:
				{
					this.StartActivity(new Intent(this, typeof(HelpdeskScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				}
			}

			this.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
		}

		protected void ApplicationExit()
		{
			if (HelpdeskManager.IsAuthorized())
			{
				HelpdeskManager.CloseDialogTaskAsync(System.Threading.CancellationToken.None, Core.DL.LanguageMapper.CurrentLanguage);
			}

			Intent intent = new Intent(this, typeof(MainScreen)).AddFlags(ActivityFlags.ClearTop);

			intent.SetAction(MainScreen.ACTION_EXIT);
			this.StartActivity(intent);
		}

		protected void ConfirmApplicationExit()
		{
			using (Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(this))
			{
				builder.SetTitle(this.GetString(Resource.String.Confirm_exit));
				builder.SetCancelable(true).SetPositiveButton(
				                  this.GetString(Resource.String.Confirm_exit_yes), 
				                  new System.EventHandler<Android.Content.DialogClickEventArgs>(
				                      delegate(object a, Android.Content.DialogClickEventArgs l)
									  {
										  ApplicationExit();
									  }
				                  )).SetNegativeButton(
				                  this.GetString(Resource.String.Confirm_exit_no), 
				                  new System.EventHandler<Android.Content.DialogClickEventArgs>(
				                      delegate(object a, Android.Content.DialogClickEventArgs l)
				                      {
				                      }
				                  ));
				confirmExitDialog = builder.Create();
				confirmExitDialog.Show();
			}
		}

		protected void SelectItem(int groupPosition, long itemId)
		{
			KeyValuePair<MenuItemId, IconMenuItem> item = menuItems.ElementAt(groupPosition);
			if (item.Value.subItems.Count >= 1)
			{
				if (drawerList.IsGroupExpanded(groupPosition))
					drawerList.CollapseGroup(groupPosition);
				else
					drawerList.ExpandGroup(groupPosition);
			}
			else
				SelectItem(groupPosition, 0, itemId);
		}

		public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
		{
			settingsMenuItem = menu.FindItem (Resource.Id.action_settings);
			if (settingsMenuItem != null)
				settingsMenuItem.SetVisible (false);

			helpMenuItem = menu.FindItem(Resource.Id.action_help);
			if (helpMenuItem != null)
				helpMenuItem.SetVisible(false);

			homeScreenMenuItem = menu.FindItem (Resource.Id.action_home);
			appExitMenuItem = menu.FindItem (Resource.Id.action_exit);

			return base.OnCreateOptionsMenu(menu);
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
		}

		public void ShowLoading()
		{
			HideHint();

			if (pbLoading != null)
				pbLoading.Visibility = ViewStates.Visible;
		}

		public void HideLoading()
		{
			if (pbLoading != null)
				pbLoading.Visibility = ViewStates.Gone;
		}

		public void ShowHint(int messageId)
		{
			ShowHint(this.GetString(messageId));
		}

		public void ShowHint(string message)
		{
			TextView tvTips = _viewContent.FindViewById<TextView>(Resource.Id.tvTips);

			if (tvTips != null)
			{
				tvTips.Text = message;
				tvTips.Visibility = ViewStates.Visible;
			}
		}

		public void HideHint()
		{
			TextView tvTips = _viewContent.FindViewById<TextView>(Resource.Id.tvTips);

			if (tvTips != null)
			{
				tvTips.Text = "";
				tvTips.Visibility = ViewStates.Gone;
			}
		}

		protected void AdjustGroupIndicatorPosition(ExpandableListView lv)
		{

		}

		protected void AdjustSlidingMenuIndicatorPosition(ExpandableListView lv)
		{

		}

		public int GetStatusBarHeight()
		{
			int result = 0;
			int resourceId = this.Resources.GetIdentifier("status_bar_height", "dimen", "android");
			if (resourceId > 0)
				result = this.Resources.GetDimensionPixelSize(resourceId);
			return result;
		}

		public int GetNavigationBarHeight()
		{
			if ((int)Android.OS.Build.VERSION.SdkInt >= 13)
			{
				bool hasMenuKey = Android.Views.ViewConfiguration.Get(this.ApplicationContext).HasPermanentMenuKey;

				if (!hasMenuKey)
				{
					int resourceId = this.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
					if (resourceId > 0)
						return this.Resources.GetDimensionPixelSize(resourceId);
				}
			}
			return 0;
		}
	}
}
