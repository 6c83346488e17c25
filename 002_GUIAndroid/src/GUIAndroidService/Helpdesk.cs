using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Exception = System.Exception;

namespace GUIAndroidService
{
	/// <summary>
	/// Watches the helpdesk chat while its screen is away: each run asks for new messages and,
	/// when an operator has written, posts notification NOTIFICATION_NEW_MESSAGE_ID (the chat
	/// cancels it when it shows again). While the user is signed in it runs again every
	/// CHECK_INTERVAL_MILLISECONDS.
	/// </summary>
	[Service]
	public class Helpdesk : IntentService
	{
		public const int NOTIFICATION_NEW_MESSAGE_ID = 1;

		protected const int REQUEST_CHECK_MESSAGES_ID = 1;
		protected const long CHECK_INTERVAL_MILLISECONDS = 30000;

		public Helpdesk()
			: base("Helpdesk")
		{
		}

		protected override void OnHandleIntent(Intent intent)
		{
			try
			{
				if (!HelpdeskManager.IsAuthorized())
					return;

				int operatorMessages = HelpdeskManager.Messages.Count(m => m.Status == HelpdeskMessage.StatusEnum.FromOperator);

				var result = HelpdeskManager.ListMessagesTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage).GetAwaiter().GetResult();

				if (result.Error == null && HelpdeskManager.Messages.Count(m => m.Status == HelpdeskMessage.StatusEnum.FromOperator) > operatorMessages)
				{
					NotifyNewMessage();
				}

				if (HelpdeskManager.IsAuthorized())
				{
					ScheduleNextCheck(intent);
				}
			}
			catch (Exception ex)
			{
				Core.Logging.Error("Helpdesk", ex.Message);
			}
		}

		private void NotifyNewMessage()
		{
			Notification notification = new Notification.Builder(this)
				.SetSmallIcon(GUIAndroid.Resource.Drawable.navdrawer_helpdesk)
				.SetContentTitle(GetString(GUIAndroid.Resource.String.Helpdesk))
				.SetContentText(GetString(GUIAndroid.Resource.String.helpdeskMessageIsAvailable))
				.SetAutoCancel(true)
				.Build();

			NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
			notificationManager.Notify(NOTIFICATION_NEW_MESSAGE_ID, notification);
		}

		private void ScheduleNextCheck(Intent intent)
		{
			PendingIntent pendingIntent = PendingIntent.GetService(this, REQUEST_CHECK_MESSAGES_ID, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager.FromContext(this).Set(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + CHECK_INTERVAL_MILLISECONDS, pendingIntent);
		}
	}
}
