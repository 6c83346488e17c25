/*
 * Wraps one shared Google Analytics tracker behind a lazily created single instance. Initialize
 * must run before any Track_ call: it creates the tracker from TrackingId and sets the local
 * dispatch period to 10 seconds. Each Track_ method builds a screen-view, event or exception hit
 * and sends it through the static tracker. They swallow every exception, so a call made before
 * Initialize silently sends nothing. Event categories come from static properties whose setters
 * discard the value.
 */
using System;
using Android.Content;
using Android.Gms.Analytics;

namespace GUIAndroid
{
	public class GAService
	{
		private static GAService instance;

		/// <summary>
		/// Static, so every caller shares these, whichever reference to the instance it holds.
		/// </summary>
		private static GoogleAnalytics analytics;

		private static Tracker tracker;

		/// <summary>
		/// Read only by Initialize, so changing it afterwards leaves the existing tracker on the
		/// old id.
		/// </summary>
		public string TrackingId = global::b.a(13229);

		private GAService()
		{
		}

		public static GAService GetGASInstance()
		{
			if (instance == null)
			{
				instance = new GAService();
			}
			return instance;
		}

		public void Initialize(Context AppContext)
		{
			analytics = GoogleAnalytics.GetInstance(AppContext.ApplicationContext);
			analytics.SetLocalDispatchPeriod(10);
			tracker = analytics.NewTracker(TrackingId);
		}

		public void Track_App_Page(string PageNameToTrack)
		{
			try
			{
				tracker.SetScreenName(PageNameToTrack);
				tracker.Send(new HitBuilders.ScreenViewBuilder().Build());
			}
			catch (Exception)
			{
			}
		}

		public void Track_App_Event(string GAEventCategory, string EventToTrack)
		{
			try
			{
				HitBuilders.EventBuilder builder = new HitBuilders.EventBuilder();
				builder.SetCategory(GAEventCategory);
				builder.SetAction(EventToTrack);
				builder.SetLabel(global::b.a(13219));
				tracker.Send(builder.Build());
			}
			catch (Exception)
			{
			}
		}

		public void Track_App_Exception(Exception ex)
		{
			try
			{
				HitBuilders.ExceptionBuilder builder = new HitBuilders.ExceptionBuilder();
				// Message and stack trace are joined by a separator string, and every exception is
				// reported as non-fatal.
				builder.SetDescription(ex.Message + global::b.a(13242) + ex.StackTrace);
				builder.SetFatal(false);
				tracker.Send(builder.Build());
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The setters are empty, so assigning a category has no effect and the getter keeps
		/// returning the same string.
		/// </summary>
		public struct GAEventCategory
		{
			public static string NetworkFailure
			{
				get
				{
					return global::b.a(13236);
				}
				set
				{
				}
			}

			public static string ErrorMessage
			{
				get
				{
					return global::b.a(13189);
				}
				set
				{
				}
			}

			public static string QuickBetDialog
			{
				get
				{
					return global::b.a(13208);
				}
				set
				{
				}
			}

			public static string DataFiltering
			{
				get
				{
					return global::b.a(13161);
				}
				set
				{
				}
			}
		}

		/// <summary>
		/// Actions of the events the screens send with Track_App_Event.
		/// </summary>
		public struct GAEventActions
		{
			public const string FilterStarted = "Filter started";
			public const string PickDateStarted = "Pick date started";
		}
	}
}
