// Stand-in for the bound third-party libraries' types that the app calls: Google Play services
// (analytics and availability), HockeyApp, TimesSquare's CalendarPickerView and
// ExpandableRecyclerView's IParentObject. Nothing goes over the network and nothing is tracked.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidStandIn;

namespace Android.Gms.Analytics
{
    public sealed class GoogleAnalytics : Java.Lang.Object
    {
        private GoogleAnalytics()
        {
        }

        /// <summary>
        /// Each call builds a new instance here, unlike Google Play services, where GetInstance
        /// hands back one shared instance for the app.
        /// </summary>
        public static GoogleAnalytics GetInstance(Context context)
        {
            return new GoogleAnalytics();
        }

        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds)
        {
        }

        public Tracker NewTracker(string trackingId)
        {
            return new Tracker();
        }
    }

    public class Tracker : Java.Lang.Object
    {
        internal Tracker()
        {
        }

        public void SetScreenName(string screenName)
        {
        }

        public void Send(IDictionary<string, string> parameters)
        {
        }
    }

    public class HitBuilders : Java.Lang.Object
    {
        private HitBuilders()
        {
        }

        public class HitBuilder : Java.Lang.Object
        {
            internal HitBuilder()
            {
            }

            /// <summary>
            /// Gives an empty map whatever the setters received, unlike Google Play services, where
            /// Build returns the hit's fields as parameters.
            /// </summary>
            public IDictionary<string, string> Build()
            {
                return new Dictionary<string, string>();
            }
        }

        public class EventBuilder : HitBuilder
        {
            public EventBuilder()
            {
            }

            public EventBuilder SetAction(string action)
            {
                return this;
            }

            public EventBuilder SetCategory(string category)
            {
                return this;
            }

            public EventBuilder SetLabel(string label)
            {
                return this;
            }
        }

        public class ExceptionBuilder : HitBuilder
        {
            public ExceptionBuilder()
            {
            }

            public ExceptionBuilder SetDescription(string description)
            {
                return this;
            }

            public ExceptionBuilder SetFatal(bool fatal)
            {
                return this;
            }
        }

        public class ScreenViewBuilder : HitBuilder
        {
            public ScreenViewBuilder()
            {
            }
        }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;

        private ConnectionResult()
        {
        }
    }

    // Play services count as present and up to date.
    public class GoogleApiAvailability : Java.Lang.Object
    {
        private static readonly GoogleApiAvailability instance = new GoogleApiAvailability();

        private GoogleApiAvailability()
        {
        }

        public static GoogleApiAvailability Instance
        {
            get { return instance; }
        }

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }

        public bool IsUserResolvableError(int errorCode)
        {
            return false;
        }

        /// <summary>
        /// Gives an empty dialog with no message, unlike Google Play services, whose dialog
        /// explains the error and offers a way to resolve it.
        /// </summary>
        public global::Android.App.Dialog GetErrorDialog(global::Android.App.Activity activity, int errorCode, int requestCode)
        {
            return new global::Android.App.Dialog(activity);
        }
    }
}

namespace HockeyApp
{
    public static class CrashManager
    {
        public static void Register(Context context, string appIdentifier, CrashManagerListener listener)
        {
        }
    }

    public abstract class CrashManagerListener : Java.Lang.Object
    {
        public CrashManagerListener()
        {
        }

        public virtual bool ShouldAutoUploadCrashes()
        {
            return false;
        }
    }

    // A trace goes to the standard error stream instead of a crash server.
    public static class TraceWriter
    {
        public static void Initialize()
        {
        }

        public static void WriteTrace(object exception)
        {
            Console.Error.WriteLine("HockeyApp trace: " + exception);
        }
    }

    public static class Tracking
    {
        public static void StartUsage(global::Android.App.Activity activity)
        {
        }

        public static void StopUsage(global::Android.App.Activity activity)
        {
        }
    }
}

namespace MonoDroid.TimesSquare
{
    public class DateSelectedEventArgs : EventArgs
    {
        public DateSelectedEventArgs(DateTime date)
        {
            SelectedDate = date;
        }

        public DateTime SelectedDate { get; private set; }
    }

    // Keeps its range and selection; the host selects dates, turns months and taps the title.
    public class CalendarPickerView : global::Android.Widget.ListView
    {
        internal DateTime minDate;
        internal DateTime maxDate;
        internal DateTime? selectedDate;

        public CalendarPickerView(Context context)
            : base(context)
        {
        }

        public event EventHandler<DateSelectedEventArgs> OnDateSelected;

        public event EventHandler<DateSelectedEventArgs> OnInvalidDateSelected;

        public event EventHandler OnTitleClicked;

        public event EventHandler<ChangeDirectionEnum> OnMonthChanged;

        public Func<DateTime, bool> OnDateSelectable;

        public DateTime ActiveMonth { get; internal set; }

        public FluentInitializer Init(DateTime minDate, DateTime maxDate, IDictionary<DateTime, long> eventCounts)
        {
            this.minDate = minDate.Date;
            this.maxDate = maxDate.Date;
            selectedDate = null;
            ActiveMonth = new DateTime(minDate.Year, minDate.Month, 1);
            return new FluentInitializer(this);
        }

        internal void Select(DateTime date)
        {
            date = date.Date;
            bool valid = date >= minDate && date < maxDate && (OnDateSelectable == null || OnDateSelectable(date));
            if (valid)
            {
                selectedDate = date;
                ActiveMonth = new DateTime(date.Year, date.Month, 1);
            }
            EventHandler<DateSelectedEventArgs> handler = valid ? OnDateSelected : OnInvalidDateSelected;
            if (handler != null)
            {
                handler(this, new DateSelectedEventArgs(date));
            }
        }

        internal void TurnMonth(ChangeDirectionEnum direction)
        {
            EventHandler<ChangeDirectionEnum> handler = OnMonthChanged;
            if (handler != null)
            {
                handler(this, direction);
            }
        }

        internal void ClickTitle()
        {
            EventHandler handler = OnTitleClicked;
            if (handler == null)
            {
                throw new InvalidOperationException("Nothing listens to title clicks on this calendar.");
            }
            handler(this, EventArgs.Empty);
        }

        public enum ChangeDirectionEnum
        {
            Left = 0,
            Right = 1
        }
    }

    public class FluentInitializer : Java.Lang.Object
    {
        private readonly CalendarPickerView view;

        internal FluentInitializer(CalendarPickerView view)
        {
            this.view = view;
        }

        public FluentInitializer WithSelectedDate(DateTime selectedDate)
        {
            view.selectedDate = selectedDate.Date;
            view.ActiveMonth = new DateTime(selectedDate.Year, selectedDate.Month, 1);
            return this;
        }
    }
}

namespace XamDroid.ExpandableRecyclerView
{
    public interface IParentObject
    {
        List<object> ChildObjectList { get; set; }
    }
}
