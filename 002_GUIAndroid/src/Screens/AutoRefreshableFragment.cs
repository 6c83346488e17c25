using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

using Android.OS;
using Android.Support.V7.App;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// This class provides autorefreshing callback and service status monitoring mechanism
	/// It also provides a way to refresh according to a user-defined interval
	/// </summary>
	public class AutoRefreshableFragment: RefreshableFragment
	{
		protected Timer autorefreshTimer;
		protected Timer websocketToggleTimer;
		
		protected int autorefreshProgress;
		protected int dataAutorefreshInterval = 10;
		
		public AutoRefreshableFragment()
		{
		}

		public override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Created here rather than in the constructor, so Start and Stop must not run before
			// OnCreate.
			autorefreshTimer = new Timer();
			// Ticks every second; dataAutorefreshInterval (10) is counted in these ticks.
			autorefreshTimer.Interval = 1000;
		}

		public override void OnPause()
		{
			base.OnPause();

			// The countdown stops whenever the screen leaves the foreground.
			StopAutorefreshCountdown();
		}
		
		//this method is used to refresh data periodically if autorefresh is on
		//every data autorefreshing fragment should override and call this method
		
		protected virtual void OnAutorefresh(object sender, ElapsedEventArgs args)
		{				
		}
		
		protected void StopAutorefreshCountdown()
		{
		    if (Activity != null)
		    {
                (Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(false);
            }

            // Detaching before disabling keeps a later StartAutorefreshCountdown from adding a
            // second subscription; removing an unattached handler does nothing.
            autorefreshTimer.Elapsed -= OnAutorefresh;
            autorefreshTimer.Enabled = false;
            // Progress is reset to the full interval, and the bar is filled to its maximum of
            // 10000.
            autorefreshProgress = dataAutorefreshInterval;

		    if (Activity != null)
		    {
                (Activity as SlidingMenuActivity).SetSupportProgress(10000);
            }
		}
		
		protected void StartAutorefreshCountdown()
		{
		    if (Activity != null)
		    {
                (Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(true);
                (Activity as SlidingMenuActivity).SetSupportProgressBarIndeterminate(false);
            }

            // Each Start adds the handler again, so every Start must be paired with a Stop or
            // OnAutorefresh runs several times per tick.
            autorefreshTimer.Elapsed += OnAutorefresh;
            autorefreshTimer.Enabled = true;
            autorefreshProgress = 0;

		    if (Activity != null)
		    {
                (Activity as SlidingMenuActivity).SetSupportProgress(autorefreshProgress);
            }
		}
	}
}
