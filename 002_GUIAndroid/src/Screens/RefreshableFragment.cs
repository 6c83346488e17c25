/*
 * Base fragment for screens that load data asynchronously and offer a manual refresh. Pending work
 * is tracked as CancellationTokenSource entries in ctsList: while it is non-empty the refresh
 * item's action view spins, and tapping it cancels every entry instead of starting a new refresh.
 * A swipe on the view's SwipeRefreshLayout is routed to HandleRefresh, which subclasses override.
 * The remaining helpers look up views by resource id and show or hide the loading indicator, the
 * hint text and the hint button, doing nothing when the view or id is absent.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Resource = GUIAndroid.Resource;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// This class serves as a base class for fragments that have a async data loading feature, and
	/// require a manual refresh/retry mechanism.
	/// It handles visibility of the progress boutton or item by providing utility ShowLoading()/HideLoading() methods.
	/// It provides methods for handling pending asynchronous tasks and L&F of the refresh boutton/item
	/// </summary>
	public class RefreshableFragment: Fragment
	{
		/// <summary>
		/// Stays null unless assigned elsewhere, and all menu-item work in LockRefreshItem and
		/// AdjustRefreshMenuItem is skipped while it is null.
		/// </summary>
		protected IMenuItem refreshMenuItem = null;
		/// <summary>
		/// A non-empty list means operations are pending; this count drives the spinning icon and
		/// the cancel-on-tap behaviour.
		/// </summary>
		protected List<CancellationTokenSource> ctsList;	
		/// <summary>
		/// One alpha animator is reused across lock and unlock calls so that each new fade can
		/// cancel the previous one.
		/// </summary>
		protected ViewPropertyAnimator refreshEnableAnimator = null;
		protected SwipeRefreshLayout refresher;

		public RefreshableFragment ()
		{
			ctsList = new List<CancellationTokenSource> ();
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			// The menu is being rebuilt, so the old animator may target a previous action view;
			// the next use creates one for the current button.
			refreshEnableAnimator = null;

			base.OnCreateOptionsMenu (menu, inflater);
		}

		public void LogAnalyticsException(Exception ex)
		{
			try
			{
				// Tracking failures are swallowed so that logging an exception can never throw
				// into the caller.
				GAService.GetGASInstance().Track_App_Exception(ex);
			}
			catch (Exception)			
			{				
			}
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			// attach refresh listener
			refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
			if (refresher != null) // Note you should check view.findViewById() for null
			{
				refresher.SetColorSchemeColors(GUIAndroid.Resource.Color.partial_white, GUIAndroid.Resource.Color.logo_green, GUIAndroid.Resource.Color.partial_green_4, GUIAndroid.Resource.Color.partial_red);
				// The subscription is added each time a view is created, so every swipe calls the
				// virtual HandleRefresh.
				refresher.Refresh += HandleRefresh;
			}
			base.OnViewCreated (view, savedInstanceState);
		}

		/// <summary>
		/// The base body does nothing; screens that support swipe refresh override it.
		/// </summary>
		protected virtual async void HandleRefresh(object sender, EventArgs e)
		{
		}

		protected void LockRefreshItem(bool doLock)
		{
			if (refreshMenuItem != null)
			{
				refreshMenuItem.SetEnabled (!doLock);

				var refreshButton = refreshMenuItem.ActionView.FindViewById<ImageButton>(Resource.Id.refreshButton);

				// A locked button fades to 25% opacity; an unlocked one returns to full opacity.
				float alpha = (doLock ? 0.25f : 1f);

				if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
				{
					if (refreshEnableAnimator == null)
						refreshEnableAnimator = refreshButton.Animate ();
					
					// Cancelling first stops a fade still running from an earlier call before the
					// new 500 ms fade begins.
					refreshEnableAnimator.Cancel ();
					refreshEnableAnimator.Alpha (alpha);
					refreshEnableAnimator.SetDuration (500);
				}

				refreshButton.Enabled =  !doLock;
			}

			if (refresher != null)
			{				
				// Locking shows red and orange refresh colours, and unlocking restores blue.
				if (doLock)
				{
					refresher.Clickable = true;
					refresher.SetColorSchemeResources (Android.Resource.Color.HoloRedLight, Android.Resource.Color.HoloOrangeLight);
				}
				else
				{
					refresher.Clickable = false;
					refresher.SetColorSchemeResources (Android.Resource.Color.HoloBlueDark, Android.Resource.Color.HoloBlueLight);
				}
			}
		}

		//you should call this in onStart since loading up new screen always causes this screen to stop and start
		public void AdjustRefreshMenuItem()
		{				
			if (refreshMenuItem != null)
			{
				//If there is no action view, create one
				if (refreshMenuItem.ActionView == null)
				{
					refreshMenuItem.SetActionView (Resource.Layout.reloadButton); 
					// A tap first cancels any pending operations and stops there; if nothing is
					// pending, a disabled item ignores the tap, and otherwise the tap is handled
					// as if the menu item had been selected.
					refreshMenuItem.ActionView.Click += delegate {
						if (ctsList.Count > 0)
						{
							ClearAsyncOperations();
							return;
						}						
						else if (refreshMenuItem.IsEnabled == false)
							return;

						OnOptionsItemSelected(refreshMenuItem);
					};
				}
					
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
				{
					//if there is no animator to control the alpha, create one
					if (refreshEnableAnimator == null)
						refreshEnableAnimator = refreshMenuItem.ActionView.FindViewById<ImageButton>(Resource.Id.refreshButton).Animate();
				}

				// The icon spins only while at least one operation is pending.
				if (ctsList.Count > 0)
				{						
					if ((int) Android.OS.Build.VERSION.SdkInt >= 11)
					{
						Animation rotation = AnimationUtils.LoadAnimation (Activity, Resource.Animation.circular_rotation);

						if (refreshMenuItem.ActionView.Animation == null)
						{
							refreshMenuItem.ActionView.Animation = rotation;
							// The end handler is attached only when no animation was set, so it is
							// added once; it restarts the rotation for as long as operations
							// remain, giving a continuous spin.
							refreshMenuItem.ActionView.Animation.AnimationEnd += delegate (object sender, Animation.AnimationEndEventArgs e) {
								if (ctsList.Count > 0)
									refreshMenuItem.ActionView.StartAnimation (e.Animation);
							};
						}

						refreshMenuItem.ActionView.StartAnimation (rotation);
					}
				}
			}
		}

		protected bool ClearAsyncOperations()
		{
			// Returns true only if something was cancelled; for example, with two pending sources
			// both are cancelled, the list is emptied and true is returned, while an empty list
			// returns false.
			bool isEmpty = (ctsList.Count <= 0);

			if (!isEmpty)
			{
				foreach (CancellationTokenSource cts in ctsList)
				{
					cts.Cancel();
				}

				// Emptying the list stops the spin from restarting on its next AnimationEnd.
				ctsList.Clear();
			}

			return !isEmpty;
		}

		public void ShowLoading()
		{			
			if (View != null)
			{
				// Missing views are ignored, so screens without a header progress view can still
				// call this method.
				var loader = View.FindViewById<View>(Resource.Id.pbHeaderProgress);
		
				if (loader != null)
					loader.Visibility = ViewStates.Visible;
			}
		}
		
		public void HideLoading()
		{
			if (View != null)
			{
				var loader = View.FindViewById<View>(Resource.Id.pbHeaderProgress);
				
				if (loader != null)
					loader.Visibility = ViewStates.Gone;
			}
		}
		
		public void ShowHint(int messageId)
		{
			ShowHint(GetString(messageId));
		}
		
		public void ShowHint(string message)
		{
			if (View != null)
			{
				TextView hint = View.FindViewById<TextView>(Resource.Id.hint);
				if (hint != null)
				{
					hint.Text = message;
					hint.Visibility = ViewStates.Visible;
				}
				
			}
		}
		
		public void HideHint()
		{
			if (View != null)
			{
				TextView hint = View.FindViewById<TextView>(Resource.Id.hint);
				if (hint != null)
				{
					hint.Text = "";
					hint.Visibility = ViewStates.Gone;
				}
				
			}
		}
		
		//should add and remove href outside of this method
		public void AddHintButtonAction(int messageId, EventHandler click_handler)
		{
			if (View != null)
			{
				Button hint_button = View.FindViewById<Button>(Resource.Id.hint_button);
				if (hint_button != null)
				{
					hint_button.Text = GetString(messageId);
					// Each call adds another subscription, so adding the same handler twice makes
					// it run twice until it is removed twice.
					hint_button.Click += click_handler;
					hint_button.Visibility = ViewStates.Visible;
				}
				
			}
		}
		
		public void RemoveHintButtonAction(EventHandler click_handler)
		{
			if (View != null)
			{
				Button hint_button = View.FindViewById<Button>(Resource.Id.hint_button);
				if (hint_button != null)
				{
					hint_button.Text = "";
					hint_button.Click -= click_handler;					
					hint_button.Visibility = ViewStates.Gone;
				}
				
			}
		}

		/// <summary>
		/// The colour the activity's theme gives the attribute (such as colorAccent), as an ARGB
		/// value.
		/// </summary>
		protected int GetColorFromAttribute(int attr)
		{
			var typedValue = new Android.Util.TypedValue();
			// Passing true resolves references, so the final value is read rather than a reference
			// to another resource.
			Activity.Theme.ResolveAttribute(attr, typedValue, true);
			return typedValue.Data;
		}

		protected void SetAnalyticsScreen(String sScreenName)
		{
			try
			{
				// If the activity is not a SlidingMenuActivity, s is null and the resulting
				// exception is swallowed, so the screen name is simply not set.
				SlidingMenuActivity s = Activity as SlidingMenuActivity;
				
				s.SetAnalyticsScreen(sScreenName);
			}
			catch (System.Exception) 
			{ 	
			}
		}

	}
}
