/*
 * Shows a month calendar from which the user picks a day, and reports each accepted pick to the
 * host activity through IFilterableByDate. The start date, an optional upper date and optional
 * per-day counts come in through the Arguments bundle built by NewInstance, or through the saved
 * state after a recreation. OnViewCreated reads them into the fields, sets up the calendar and
 * hooks its events. Month changes, whether from swipes or from the month/year dialog, rebuild the
 * calendar range from the same fields. Clicks are only handed on once the host has passed the
 * check in OnAttach.
 */
using Android.App;
using Android.Content;
using Core;
using MonoDroid.TimesSquare;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using System;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Core.CoreUtils;

namespace GUIAndroid.Screens {
	
	[Activity(Label = "" , ConfigurationChanges=Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class DateSelectFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_INITIAL_DATE = "INITIAL_DATE", EXTRA_MAX_DATE = "MAX_DATE", EXTRA_ITEMS_DATES = "ITEMS_DATES", EXTRA_ITEMS_COUNT = "ITEMS_COUNT";
        private CalendarPickerView calendarView;

        /// <summary>
        /// Maps a calendar day to its count. When it is set, only days that are keys here count as
        /// selectable, and a key must match the calendar's DateTime exactly. Null means no per-day
        /// limit.
        /// </summary>
        public Dictionary<DateTime, long> itemsCount;
        private DateTime? maxDate;
        private DateTime selectedDate;

        public static DateSelectFragment NewInstance(DateTime initialDate, DateTime maxDate)
        {
            var fragment = new DateSelectFragment { Arguments = new Bundle() };
            fragment.Arguments.PutByteArray(EXTRA_INITIAL_DATE, Serializer.BinarySerializeObject(initialDate));
            fragment.Arguments.PutByteArray(EXTRA_MAX_DATE, Serializer.BinarySerializeObject(maxDate));

            return fragment;
        }

        /// <summary>
        /// The two arrays are matched by index: the Unix timestamp at index i goes with the count
        /// at index i.
        /// </summary>
        public static DateSelectFragment NewInstance(DateTime initial_date, DateTime max_date, long[] items_dates, int[] items_count)
        {
            var fragment = NewInstance(initial_date, max_date);

            fragment.Arguments.PutLongArray(EXTRA_ITEMS_DATES, items_dates);
            fragment.Arguments.PutIntArray(EXTRA_ITEMS_COUNT, items_count);

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.calendar_dialog, container, false);
        }

		public override void OnSaveInstanceState(Bundle outState)
		{
            base.OnSaveInstanceState(outState);

			outState.PutByteArray(EXTRA_MAX_DATE, Serializer.BinarySerializeObject(maxDate));
            // The current selectedDate is stored under the initial-date key, so a recreated
            // fragment reopens at the month last shown.
            outState.PutByteArray(EXTRA_INITIAL_DATE, Serializer.BinarySerializeObject(selectedDate));

            if (itemsCount != null)
            {
                // The dictionary is split back into two parallel arrays so it fits the bundle.
                // Counts are cast to int to match the int array that OnViewCreated reads.
                outState.PutLongArray(EXTRA_ITEMS_DATES, itemsCount.Select(x => Core.CoreUtils.Utils.ConvertToUnixTimestamp(x.Key)).ToArray());
                outState.PutIntArray(EXTRA_ITEMS_COUNT, itemsCount.Select(x => (int)x.Value).ToArray());
            }
		}

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                selectedDate = Serializer.BinaryDeserializeObject<DateTime>(savedInstanceState.GetByteArray(EXTRA_INITIAL_DATE));
                maxDate = Serializer.BinaryDeserializeObject<DateTime>(savedInstanceState.GetByteArray(EXTRA_MAX_DATE));

				// The arrays are rebuilt into the dictionary only if both exist and have the same
				// length. Otherwise itemsCount stays null and no per-day limit applies.
				var dates_long = savedInstanceState.GetLongArray(EXTRA_ITEMS_DATES);
				var dates_int = savedInstanceState.GetIntArray(EXTRA_ITEMS_COUNT);

				if (dates_long != null && dates_int != null && dates_long.Count() == dates_int.Count()){
					itemsCount = new Dictionary<DateTime, long>();

					for (int i = 0; i < dates_long.Count(); i++)
						itemsCount.Add(Core.CoreUtils.Utils.ConvertFromUnixTimestamp(dates_long[i]), dates_int[i]);
				}
            }
            else
            {
                selectedDate = Serializer.BinaryDeserializeObject<DateTime>(Arguments.GetByteArray(EXTRA_INITIAL_DATE));
                maxDate = Serializer.BinaryDeserializeObject<DateTime>(Arguments.GetByteArray(EXTRA_MAX_DATE));

                var dates_long = Arguments.GetLongArray(EXTRA_ITEMS_DATES);
                var dates_int = Arguments.GetIntArray(EXTRA_ITEMS_COUNT);

                if (dates_long != null && dates_int != null && dates_long.Count() == dates_int.Count())
                {
                    itemsCount = new Dictionary<DateTime, long>();

                    for (int i = 0; i < dates_long.Count(); i++)
                        itemsCount.Add(Core.CoreUtils.Utils.ConvertFromUnixTimestamp(dates_long[i]), dates_int[i]);
                }
            }

            var monthDisplayed = new DateTime(selectedDate.Year, selectedDate.Month, 1);
			// First of the month plus its length plus 7 always lands on the 8th of the next month.
			// For example, a 30-day month starting on the 1st ends up on the 8th of the following
			// month. This keeps at least one full month in range.
			var maxMonth = new DateTime(selectedDate.Year, selectedDate.Month, 1).AddDays(DateTime.DaysInMonth(selectedDate.Year, selectedDate.Month) + 7);

            // maxDate can only push the range end further out. A maxDate before the computed end
            // leaves the end unchanged.
            if (maxDate != null && maxDate.Value >= maxMonth)
                maxMonth = maxDate.Value;

            base.OnViewCreated(view, savedInstanceState);

			calendarView = view.FindViewById<CalendarPickerView>(Resource.Id.calendar_view);
			calendarView.Init(monthDisplayed, maxMonth, itemsCount).WithSelectedDate(selectedDate);

			calendarView.OnDateSelected += OnDateSelected;
			calendarView.OnInvalidDateSelected += OnInvalidDateSelectedDate;
			calendarView.OnDateSelectable += OnDateIsSelectable;
			calendarView.OnTitleClicked += OnTitleClicked;
			// On a swipe, the shown month moves one month from ActiveMonth and becomes
			// selectedDate. The calendar is then rebuilt with the same range rule, but without
			// WithSelectedDate.
			calendarView.OnMonthChanged += (o, e) =>
			{
				var actual = calendarView.ActiveMonth;
				var newDate = e == CalendarPickerView.ChangeDirectionEnum.Right ? actual.AddMonths(1) : actual.AddMonths(-1);

				selectedDate = newDate;

                monthDisplayed = new DateTime(newDate.Year, newDate.Month, 1);
				maxMonth = new DateTime(newDate.Year, newDate.Month, 1).AddDays(DateTime.DaysInMonth(newDate.Year, newDate.Month) + 7);

				if (maxDate != null && maxDate.Value >= maxMonth)
					maxMonth = maxDate.Value;
				
				calendarView.Init(monthDisplayed, maxMonth, itemsCount);
			};
        }

		public override void OnAttach(Context context)
		{
			// The click handlers cast Activity to IFilterableByDate, so an attach without that
			// interface fails here instead of at the first click.
			if (!(context is IFilterableByDate))
				throw new NotImplementedException("You need to implement IFilterableByDate in the parent activity");

			base.OnAttach(context);
		}

		void OnInvalidDateSelectedDate(object sender, DateSelectedEventArgs e)
		{
            // A date the calendar rejects is still passed on if it is on or before maxDate and,
            // when counts exist, appears among their keys.
            if (maxDate.HasValue && e.SelectedDate <= maxDate && (itemsCount == null || itemsCount.ContainsKey(e.SelectedDate)))
                ((IFilterableByDate)Activity).OnFilterChanged(e.SelectedDate);
		}
                                           
		void OnTitleClicked(object sender, EventArgs e)
        {
            // The dialog opens at selectedDate and cannot be dismissed without choosing. Its
            // result goes to OnMonthChanged.
            var dialog = new MonthYearDialogFragment(GetString(Resource.String.set_date), selectedDate) { Cancelable = false };
			dialog.DateSelected += new EventHandler<DateTime>(OnMonthChanged);
			dialog.Show(Activity.SupportFragmentManager, "TAG_YEAR_PICKER");
        }

		void OnMonthChanged(object sender, DateTime e)
		{
			var monthDisplayed = new DateTime(e.Year, e.Month, 1);
			var maxMonth = new DateTime(e.Year, e.Month, 1).AddDays(DateTime.DaysInMonth(e.Year, e.Month) + 7);

			if (maxDate != null && maxDate.Value >= maxMonth)
				maxMonth = maxDate.Value;

			selectedDate = e;
			calendarView.Init(monthDisplayed, maxMonth, itemsCount);
		}

		void OnDateSelected(object sender, MonoDroid.TimesSquare.DateSelectedEventArgs e)
        {
			((IFilterableByDate)Activity).OnFilterChanged(e.SelectedDate);
        }

        /// <summary>
        /// If there is no maxDate, every day is selectable. If counts exist, only their exact keys
        /// are selectable. Otherwise any day up to maxDate is selectable.
        /// </summary>
        bool OnDateIsSelectable(DateTime dateSelectable)
        {
			if (maxDate == null)
				return true;

			if(itemsCount != null)
                return itemsCount.ContainsKey(dateSelectable);

			return (dateSelectable <= maxDate);
        }
    }
}
