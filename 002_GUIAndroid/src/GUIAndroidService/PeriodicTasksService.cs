/*
 * Runs periodic background jobs, refreshing general settings and fetching sources, as a queued
 * intent service that re-arms itself through AlarmManager after each successful run. Each alarm
 * delivers an intent carrying its job's action string. OnHandleIntent runs the matching async job
 * synchronously on the worker thread, and a static cancellation token source marks the job as
 * running while it does. When a run finishes without cancellation, the job cancels its pending
 * alarm and live token source, then sets the next alarm. Cancel and exit actions signal the token
 * source and remove the pending alarm, which ends that job's chain until a new start intent
 * arrives.
 */
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Preferences;
using Android.Support.V4.Content;
using Core.DL;
using Core.BL.Managers;
using Core.CoreUtils;
using Java.IO;
using Exception = System.Exception;
using DateTime = System.DateTime;
using Math = System.Math;
using TimeSpan = System.TimeSpan;

namespace GUIAndroidService
{
	/// <summary>
	/// [Service] registers the class as an Android service, and the filter lets implicit intents
	/// with this action reach it.
	/// </summary>
	[Service]
	[IntentFilter(new[] { "com.beltetra.full.periodic" })]
	public class PeriodicTasksService : IntentService
	{
		#region Constants

		// Actions mostly come in pairs: a start action, which is also what the scheduled alarm
		// delivers, and a cancel action for the same job.
		public const string ACTION_UPDATE_GENERAL_SETTINGS = "com.beltetra.full.periodic.action.UPDATE_SETTINGS";
		public const string ACTION_CANCEL_UPDATE_GENERAL_SETTINGS = "com.beltetra.full.periodic.action.CANCEL_UPDATE_SETTINGS";

		public const string ACTION_UPDATE_ACCOUNT_INFO = "com.beltetra.full.periodic.action.UPDATE_ACCOUNT_INFO";
		public const string ACTION_CANCEL_UPDATE_ACCOUNT_INFO = "com.beltetra.full.periodic.action.CANCEL_UPDATE_ACCOUNT_INFO";

		public const string ACTION_CHECK_VERSION = "com.beltetra.full.periodic.action.CHECK_VERSION";
		public const string ACTION_CANCEL_CHECK_VERSION = "com.beltetra.full.periodic.action.CANCEL_CHECK_VERSION";
		public const string ACTION_CHECK_VERSION_COMPLETED = "com.beltetra.full.periodic.action.CHECK_VERSION_COMPLETED";

		public const string ACTION_DOWNLOAD_NEW_VERSION = "com.beltetra.full.periodic.action.DOWNLOAD_NEW_VERSION";
		public const string ACTION_NEW_VERSION_DOWNLOADING = "com.beltetra.full.periodic.action.NEW_VERSION_DOWNLOADING";
		public const string ACTION_CANCEL_NEW_VERSION_DOWNLOAD = "com.beltetra.full.periodic.action.CANCEL_NEW_VERSION_DOWNLOAD";
		public const string ACTION_DOWNLOADING_STATE_CHANGED = "com.beltetra.full.periodic.action.DOWNLOADING_STATE_CHANGED";
		public const string ACTION_INSTALL_UPDATE = "com.beltetra.full.periodic.action.INSTALL_UPDATE";

		public const string ACTION_CHECK_NOTIFICATIONS = "com.beltetra.full.periodic.action.CHECK_NOTIFICATIONS";
		public const string ACTION_CANCEL_CHECK_NOTIFICATIONS = "com.beltetra.full.periodic.action.CANCEL_CHECK_NOTIFICATIONS";

		public const string ACTION_RENEW_TOKEN = "com.beltetra.full.periodic.action.RENEW_TOKEN";
		public const string ACTION_CANCEL_RENEW_TOKEN = "com.beltetra.full.periodic.action.CANCEL_RENEW_TOKEN";

		public const string ACTION_CHECK_SOURCES = "com.beltetra.full.periodic.action.CHECK_SOURCES";
		public const string ACTION_CANCEL_CHECK_SOURCES = "com.beltetra.full.periodic.action.CANCEL_CHECK_SOURCES";

		public const string ACTION_EXIT = "com.beltetra.full.periodic.action.EXIT";
		public const string ACTION_LOGOUT = "com.beltetra.full.periodic.action.LOGOUT";
		public const string ACTION_PAYPASS_WARNING = "com.beltetra.full.periodic.action.PAYPASS_WARNING";

		// Each job pairs its own action with its own request code. Schedule and cancel must build
		// the same pair, or the NoCreate lookup will not find the pending alarm.
		protected const int REQUEST_UPDATE_SETTINGS_ID = 1;
		protected const int REQUEST_CHECK_VERSION_ID = 2;
		protected const int REQUEST_CHECK_NOTIFICATIONS_ID = 3;
		protected const int REQUEST_TOKEN_RENEW_ID = 4;
		protected const int REQUEST_CHECK_SOURCES_ID = 5;
		protected const int REQUEST_UPDATE_ACCOUNT_INFO_ID = 6;

		public const int NOTIFICATION_UPDATE_ID = 1;
		public const int NOTIFICATION_PAYPASS_WARNING_ID = 2;

		public const string EXTRA_LOGIN = "LOGIN";
		public const string EXTRA_PASSWORD = "PASSWORD";
		public const string EXTRA_TOKEN = "TOKEN";
		public const string EXTRA_DEVICE_ID = "DEVICE_ID";

		public const string EXTRA_PREV_DELAY = "PREV_DELAY";
		public const string EXTRA_VERSION_CHECK_RESULT = "VERSION_CHECK_RESULT";
		public const string EXTRA_VERSION_CHECK_COMPLETED = "VERSION_CHECK_COMPLETED";
		public const string EXTRA_VERSION_TOTAL_SIZE = "TOTAL";
		public const string EXTRA_VERSION_COMPLETED_SIZE = "COMPLETED";
		public const string EXTRA_STATE = "STATE";
		public const string EXTRA_MESSAGE = "MESSAGE";
		public const string EXTRA_LATEST_VERSION_URLS = "VERSION_URLS";
		public const string EXTRA_LATEST_VERSION_NUMBER = "LATEST_VERSION";
		public const string EXTRA_MINIMAL_VERSION_NUMBER = "MINIMAL_VERSION";
		// Besides naming an extra, this string is the SharedPreferences key that
		// UpdateGeneralSettings reads the last check time from.
		public const string EXTRA_PREVIOUS_UPDATES_CHECK_TIMESTAMP = "UPDATES_CHECK_TIMESTAMP";


		string tokenExpireDate;
		string accountInfoUpdateDate;
		string generalInfoUpdateDate;

		private string login;

		// These are static, so they are shared by every instance of the service for the life of
		// the process. A non-null value means a run of that job is registered, and it is also the
		// handle a cancel signals.
		protected static System.Threading.CancellationTokenSource updateGeneralSettingsCts;
		protected static System.Threading.CancellationTokenSource updateAccountInfoCts;
		protected static System.Threading.CancellationTokenSource checkVersionCts;
		protected static System.Threading.CancellationTokenSource checkNotificationsCts;
		protected static System.Threading.CancellationTokenSource renewTokenCts;
		protected static System.Threading.CancellationTokenSource checkSourcesCts;
		protected static System.Threading.CancellationTokenSource downloadNewVersionCts;

		private DateTime prevRequestDate = DateTime.UtcNow;


		#endregion


		#region INIT/DISPOSE Members

		private LocalBroadcastManager localBroadcastManager;

		public PeriodicTasksService()
			: base("PeriodicTasksService")
		{
			// Gets the process-local broadcast manager, bound to the application context rather
			// than to this short-lived service.
			localBroadcastManager = LocalBroadcastManager.GetInstance(Application.Context);
		}

		#endregion


		#region IntentService Members


		protected override void OnHandleIntent(Intent intent)
		{
			// Any exception, including one from a failed or cancelled job, is swallowed below. A
			// job that throws never reaches its reschedule step, so its alarm chain stops until a
			// new start intent arrives.
			try
			{
				// A start request runs only when the static token source is null, that is, when no
				// run of this job is registered.
				if (intent.Action == ACTION_UPDATE_GENERAL_SETTINGS && PeriodicTasksService.updateGeneralSettingsCts == null)
				{
					PeriodicTasksService.updateGeneralSettingsCts = new System.Threading.CancellationTokenSource();
					// The field is cleared only after the call finishes. If a cancel request
					// nulls it first, this line sets it to null again.
					try
					{
						// GetResult blocks the worker thread until the async job ends. This keeps
						// OnHandleIntent from returning while work is pending, so IntentService
						// neither takes the next queued intent nor stops. A job exception surfaces
						// here.
						UpdateGeneralSettings(PeriodicTasksService.updateGeneralSettingsCts.Token).GetAwaiter().GetResult();
					}
					finally
					{
						PeriodicTasksService.updateGeneralSettingsCts = null;
					}
				}
				
				if (intent.Action == ACTION_CANCEL_UPDATE_GENERAL_SETTINGS)
				{
					CancelScheduleNextGeneralSettingsUpdate();
				}

				if (intent.Action == ACTION_CANCEL_UPDATE_ACCOUNT_INFO)
				{
					CancelNextAccountInfoUpdate();
				}

				if (intent.Action == ACTION_CHECK_SOURCES && PeriodicTasksService.checkSourcesCts == null)
				{
					PeriodicTasksService.checkSourcesCts = new System.Threading.CancellationTokenSource();
					try
					{
						CheckSources(PeriodicTasksService.checkSourcesCts.Token).GetAwaiter().GetResult();
					}
					finally
					{
						PeriodicTasksService.checkSourcesCts = null;
					}
				}

				if (intent.Action == ACTION_CANCEL_CHECK_SOURCES)
				{
					CancelNextCheckSources();
				}

				// Exit stops both the settings chain and the sources chain: it signals any live
				// run and removes each pending alarm.
				if (intent.Action == ACTION_EXIT)
				{
					CancelScheduleNextGeneralSettingsUpdate();
					CancelNextCheckSources();
				}
			}
			catch (Exception)
			{
			}
		}

		// NoCreate returns the existing PendingIntent only if one with this action and request
		// code already exists, otherwise null. So an alarm is cancelled only when one is set, and
		// no new PendingIntent is created just to cancel it.
		protected void CancelScheduleNextGeneralSettingsUpdate()
		{
			if (PeriodicTasksService.updateGeneralSettingsCts != null)
			{
				PeriodicTasksService.updateGeneralSettingsCts.Cancel();
				PeriodicTasksService.updateGeneralSettingsCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(PeriodicTasksService.ACTION_UPDATE_GENERAL_SETTINGS);
			PendingIntent pintent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_SETTINGS_ID, intent, PendingIntentFlags.NoCreate);

			if (pintent != null)
				AlarmManager.FromContext(this.ApplicationContext).Cancel(pintent);
		}

		// The app's own external files folder, where DownloadManager keeps its package too, rather
		// than the shared root of external storage.
		public static string GetUpdateFilename()
		{
			return Application.Context.GetExternalFilesDir(null).Path + "/GarriNix_Update.apk";
		}

		// This runs at the end of a successful update. Cancelling first also cancels and clears
		// the token source of that update, which has already finished its work by then.
		protected void ScheduleNextGeneralSettingsUpdate()
		{
			CancelScheduleNextGeneralSettingsUpdate();

			TimeSpan interval;

			// The interval is in milliseconds. For example, a setting of 3600000 places the alarm
			// one hour from now.
			interval = TimeSpan.FromMilliseconds(SettingsManager.UpdateSettingsInterval);

			var intent = new Intent(this, typeof (PeriodicTasksService));
			intent.SetAction(PeriodicTasksService.ACTION_UPDATE_GENERAL_SETTINGS);
			PendingIntent pintent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_SETTINGS_ID, intent, PendingIntentFlags.UpdateCurrent);

			// ElapsedRealtime counts time since boot, including sleep, so wall-clock changes do
			// not move the alarm. The Wakeup type wakes the device when the alarm fires. Set fires
			// only once, which is why every successful run schedules the next one.
			var time = SystemClock.ElapsedRealtime() + (long)interval.TotalMilliseconds;
			AlarmManager.FromContext(this.ApplicationContext).Set(AlarmType.ElapsedRealtimeWakeup, time, pintent);
		}
				
		
		// This follows the same cancel-then-set pattern for account info, using its own action and
		// request code.
		protected void ScheduleNextAccountInfoUpdate()
		{
			CancelNextAccountInfoUpdate();

			TimeSpan interval;

			interval = TimeSpan.FromMilliseconds(SettingsManager.UpdateAccountInfoInterval);

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(PeriodicTasksService.ACTION_UPDATE_ACCOUNT_INFO);
			PendingIntent pintent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_ACCOUNT_INFO_ID, intent, PendingIntentFlags.UpdateCurrent);

			var time = SystemClock.ElapsedRealtime() + (long)interval.TotalMilliseconds;
			AlarmManager.FromContext(this.ApplicationContext).Set(AlarmType.ElapsedRealtimeWakeup, time, pintent);
		}

		protected void CancelNextAccountInfoUpdate()
		{
			if (PeriodicTasksService.updateAccountInfoCts != null)
			{
				PeriodicTasksService.updateAccountInfoCts.Cancel();
				PeriodicTasksService.updateAccountInfoCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));

			intent.SetAction(PeriodicTasksService.ACTION_UPDATE_ACCOUNT_INFO);
			PendingIntent pintent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_ACCOUNT_INFO_ID, intent, PendingIntentFlags.NoCreate);

			if (pintent != null)
				AlarmManager.FromContext(this.ApplicationContext).Cancel(pintent);
		}

		protected async System.Threading.Tasks.Task CheckSources(System.Threading.CancellationToken token)
		{
			await Core.DL.BaseSource.GetInstance().GetSources(token);

			// A cancelled run skips rescheduling, so a cancel stops the chain. If GetSources
			// throws, this line is never reached either.
			if (!token.IsCancellationRequested)
				ScheduleNextCheckSources();
		}

		// Decides from the stored timestamp whether to fetch settings, applies them if fetched,
		// and re-arms the alarm unless the token was cancelled.
		protected async System.Threading.Tasks.Task UpdateGeneralSettings(System.Threading.CancellationToken token)
		{
			var pref = PreferenceManager.GetDefaultSharedPreferences(this);

			bool shouldUpdate = true;
			// If reading or converting the timestamp throws, shouldUpdate keeps its initial value
			// of true.
			try
			{
				// The default of 0 is used when nothing has been stored under the key.
				long lastUpdateTimestamp = pref.GetLong(EXTRA_PREVIOUS_UPDATES_CHECK_TIMESTAMP, 0);
				TimeSpan period = DateTime.UtcNow - Utils.ConvertFromUnixTimestamp(lastUpdateTimestamp);
				// The absolute value counts a timestamp ahead of now the same as one behind it.
				// Example: with an interval of 60000 ms, a check 90 s ago gives 90000 < 120000, so
				// true; a check 3 min ago gives 180000, so false.
				shouldUpdate = Math.Abs(period.TotalMilliseconds) < 2 * SettingsManager.UpdateSettingsInterval;
			}
			catch (Exception) { }

			SettingsManager.GeneralSettings general_settings = null;


			if (shouldUpdate)
			{
				general_settings = await SettingsManager.GetUserSettingsTaskAsync(token, SettingsManager.CurrentUserSettings.ModifyDate);
			}

			if (!token.IsCancellationRequested)
			{
				// When the fetch is skipped, general_settings stays null and nothing is applied.
				// The next alarm is still set, so the decision is made again at each interval.
				if (shouldUpdate)
					SettingsManager.UpdateGeneralSettings(general_settings);

				ScheduleNextGeneralSettingsUpdate();
			}
		}

		// Mirrors the settings cancel: it signals and clears the sources token source, then
		// removes the pending alarm if NoCreate finds one.
		protected void CancelNextCheckSources()
		{
			if (PeriodicTasksService.checkSourcesCts != null)
			{
				PeriodicTasksService.checkSourcesCts.Cancel();
				PeriodicTasksService.checkSourcesCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(PeriodicTasksService.ACTION_CHECK_SOURCES);
			PendingIntent pintent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_SOURCES_ID, intent, PendingIntentFlags.NoCreate);

			if (pintent != null)
				AlarmManager.FromContext(this.ApplicationContext).Cancel(pintent);
		}

		protected void ScheduleNextCheckSources()
		{
			CancelNextCheckSources();

			// The delay is a fixed 900000 ms, which is 15 minutes, unlike the settings interval,
			// which comes from SettingsManager.
			long delay = 900000;

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(PeriodicTasksService.ACTION_CHECK_SOURCES);
			PendingIntent pintent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_SOURCES_ID, intent, PendingIntentFlags.UpdateCurrent);

			var time = SystemClock.ElapsedRealtime() + delay;
			AlarmManager.FromContext(this.ApplicationContext).Set(AlarmType.ElapsedRealtimeWakeup, time, pintent);
		}

		#endregion
	}

}
