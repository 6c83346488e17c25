using Core.DAL;
using Core.DL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace Core.BL.Managers
{
    /// <summary>
    /// This Manager gives access to the time zone used by the app and to the server time.
    /// <para>To use, call the static methods as in <code><c>TimeZoneManager.GetCurrentServerTimeTaskAsync(token)</c></code>
    /// </para>
    /// </summary>

    public static class TimeZoneManager
    {
        #region Events

        public class GetCurrentServerTimeEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Implements Date object (nullable) to be readable by outside world
            /// </summary>
            public DateTime? Date
            {
                get;
                set;
            }

            public GetCurrentServerTimeEventArgs(DateTime? Date, CallError error)
                : base(error)
            {
                this.Date = Date;
            }

            public GetCurrentServerTimeEventArgs(CallError error)
                : base(error)
            {
                this.Date = null;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Starts with an empty handler, so raising it needs no subscribers.
        /// </summary>
        public static event EventHandler CurrentTimeZoneChanged = delegate { };

        #endregion

        public class TimeZone {
            /// <summary>
            /// Implements time zone minutes to be readable by outside world
            /// </summary>
            public int ZoneTotalMinutes
            {
                get;
                protected set;
            }

            /// <summary>
            /// Implements time zone description to be readable by outside world
            /// </summary>
            public string Description
            {
                get;
                protected set;
            }

            public double ZoneTotalHours
            {
                get {
                    // ZoneTotalMinutes/60 is integer division done before the cast, so 270 gives
                    // 4.
                    return Math.Round((double)(ZoneTotalMinutes/60));
                }
            }

            /// <summary>
            /// Creates a time zone with the given offset from UTC
            /// </summary>
            /// <param name="ZoneTotalMinutes">Offset from UTC in minutes</param>
            /// <param name="Description">Optional description of the time zone</param>
            public TimeZone(int ZoneTotalMinutes, string Description = null)
            {
                this.ZoneTotalMinutes = ZoneTotalMinutes;
                this.Description = Description;
            }

            public string Title
            {
                get
                {
                    string tz = "";
                    // Only positive offsets get the UTC+ prefix; negative ones carry their own
                    // sign from t.
                    if (ZoneTotalMinutes > 0) { tz = "@UTC+"; }

                    // Integer division truncates toward zero, so -270 gives t = -4 and r = |-270 +
                    // 240| = 30, shown as "-4:30". Minutes are not zero-padded: 180 gives "3:0".
                    long t = ZoneTotalMinutes / 60;
                    long r = Math.Abs(ZoneTotalMinutes - (t * 60));
                    return string.Format("@{0}{1}:{2}|{3}", tz, t, r, Description);
                }
            }

            public override string ToString()
            {
                return Title;
            }
        }

        /// <summary>
        /// Ordered by offset from west to east; CurrentDayShift and DefaultTimeZoneIndex depend on
        /// this order.
        /// </summary>
        public static List<TimeZone> TimeZonesList = new List<TimeZone> {
            new TimeZone(-12 * 60, null),
            new TimeZone(-11 * 60, null),
            new TimeZone(-10 * 60, null),
            new TimeZone(-9 * 60, null),
            new TimeZone(-8 * 60, null),
            new TimeZone(-7 * 60, null),
            new TimeZone(-6 * 60, null),
            new TimeZone(-5 * 60, null),
            new TimeZone(-270, null),
            new TimeZone(-4 * 60, null),
            new TimeZone(-210, null),
            new TimeZone(-3 * 60, null),
            new TimeZone(-2 * 60, null),
            new TimeZone(-1 * 60, null),
            new TimeZone(0),
            new TimeZone(1 * 60, null),
            new TimeZone(2 * 60, null),
            new TimeZone(3 * 60, null),
            new TimeZone(210, null),
            new TimeZone(4 * 60, null),
            new TimeZone(270, null),
            new TimeZone(5 * 60, null),
            new TimeZone(6 * 60, null),
            new TimeZone(7 * 60, null),
            new TimeZone(8 * 60, null),
            new TimeZone(9 * 60, null),
            new TimeZone(10 * 60, null),
            new TimeZone(11 * 60, null),
            new TimeZone(12 * 60, null)
        };

        private static TimeZone currentTimeZone;

        /// <summary>
        /// Current time zone currently being used by the app
        /// </summary>
        public static TimeZone CurrentTimeZone
        {
            get
            {
                return currentTimeZone;
            }
            set
            {
                // Every assignment raises CurrentTimeZoneChanged, even when the same zone is set
                // again, with a null sender and null args.
                currentTimeZone = value;
                if (CurrentTimeZoneChanged != null)
                    CurrentTimeZoneChanged(null, null);
            }
        }

        public static long ApiTimezone = 3; // UTC+3

        static TimeZoneManager()
        {
            // Runs before first use, so CurrentTimeZone is never null when first read.
            ResetTimeZone ();
        }

        /// <summary>
        /// Sets or resets the current time zone to Default
        /// </summary>
        public static void ResetTimeZone()
        {
             SetDefaultTimeZone ();
        }

        /// <summary>
        /// Index 17 of TimeZonesList is the UTC+3 entry, matching ApiTimezone; inserting or
        /// removing list entries before it shifts the default and the day shift.
        /// </summary>
        private const int DefaultTimeZoneIndex = 17;

        /// <summary>
        /// Sets the Current Time Zone To Default
        /// </summary>
        public static void SetDefaultTimeZone()
        {
            CurrentTimeZone = TimeZonesList[DefaultTimeZoneIndex];
        }

        /// <summary>
        /// Retrieves the difference between the base time zone. If the current time zone returns 1,  0 or -1
        /// It tells us in what situation we are comparing dates in terms of date
        /// If we used the base timezone to get something. The retrieved value indicates that the timezone we are viewing 
        /// is one day ahead, the same day, or one day behind the time zone we used to execute (etkinlik çağır)
        /// </summary>
        public static int CurrentDayShift
        {
            get {
                // Compares list positions, not offsets, so the list must stay sorted by offset.
                // Any zone west of UTC+3 gives 1 and any zone east gives -1, whatever the hour
                // gap. A zone not in the list has index -1 and also gives 1.
                int index = CurrentTimeZoneIndex;
                if (index == DefaultTimeZoneIndex)
                    return 0;
                if (CurrentTimeZoneIndex < DefaultTimeZoneIndex)
                    return 1;
                else
                    return -1;
            }
        }

        /// <summary>
        /// Retrieves the current time zone index within the <see cref="TimeZonesList"/>  whether set by <see cref="CurrentTimeZoneIndex"/> or automatically
        /// </summary>
        public static int CurrentTimeZoneIndex
        {
            get { 
                // Matches by reference, so only instances taken from TimeZonesList are found.
                return TimeZonesList.IndexOf(CurrentTimeZone);
            }
            set { 
                // Out-of-range values are ignored silently and raise no change event.
                if(value >= 0 && value < TimeZonesList.Count )
                    CurrentTimeZone = TimeZonesList[value];
            }
        }

        /// <summary>
        /// Gets server time:
        /// Date now
        /// </summary>
        public static async Task<GetCurrentServerTimeEventArgs> GetCurrentServerTimeTaskAsync(CancellationToken token)
        {
                return await Core.DAL.TimeZoneManager.GetCurrentServerTimeTaskAsync(token, LanguageMapper.CurrentLanguage);
        }

        /// <summary>
        /// Gets the system time zone information and sets the time zone accordingly
        /// </summary>
        public static void SetSystemTimeZone()
        {
            try
            {
                // Drops cached zone data so Local reflects a zone change made on the device while
                // the app runs.
                TimeZoneInfo.ClearCachedData();
                // BaseUtcOffset leaves out daylight saving, so the match uses the zone's standard
                // offset.
                double offset = TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
                TimeZone tz = null;
                tz = (from ttz in TimeZonesList
                      where ttz.ZoneTotalMinutes == offset
                      select ttz).FirstOrDefault();

                // When no list entry has exactly this offset, the current zone is left unchanged.
                if (tz != null)
                    CurrentTimeZone = tz;
            }
            catch (Exception ex)
            {
                // Any failure reading the device zone falls back to the UTC+3 default.
                SetDefaultTimeZone ();
            }
        }
        /// <summary>
        /// Gets the api time zone information and sets the time zone accordingly
        /// </summary>
        public static void SetApiTimeZone()
        {
            try
            {
                TimeZone tz = (from ttz in TimeZonesList
                               where ttz.ZoneTotalMinutes == TimeZoneManager.ApiTimezone * 60
                               select ttz).FirstOrDefault();

                // When ApiTimezone matches no entry, the current zone stays as it was.
                if (tz != null)
                    CurrentTimeZone = tz;
            }
            catch (Exception ex)
            {
                SetDefaultTimeZone();
            }
        }

    }
}
