/*
 * Lets the user pick one day from a calendar that shows one month at a time and returns the chosen
 * day to the caller as a Unix timestamp. The launching intent supplies the starting date and can
 * also supply a list of available days, a matching array of values and a latest allowed date. The
 * handlers share the fields maxDate, mDaysWithEvents and activeMonth. Each month change, whether
 * by arrow or through the month/year dialog, calls Init again on a range from the 1st of the month
 * to its length plus 7 days, capped at maxDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MonoDroid.TimesSquare;
using Core.CoreUtils;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace GUIAndroid.Screens
{
	[ Activity( Label = "", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize ) ]					
	public class DateSelectScreen : SlidingMenuActivity
	{
		private CalendarPickerView cpvCalendar;
		
		/// <summary>
		/// Keys come from the AVAILABLE_DAYS timestamps, and each value is the
		/// AVAILABLE_DAYS_EVENTS entry at the same index, so the two arrays are read in parallel.
		/// The field stays null when no available days are passed.
		/// </summary>
		private Dictionary< DateTime, long > mDaysWithEvents;

		/// <summary>
		/// Stays null when MAX_DATE is missing or negative, because its default is -1.
		/// </summary>
		private DateTime? maxDate;

		private DateTime activeMonth;
		
		protected override void OnCreate( Bundle bundle )
		{
			base.OnCreate( bundle );
			
			SetContentView( Resource.Layout.CalendarPickerScreen );
			SetSlidingMenuView( Resource.Layout.DateSelectMenu );
			CreateSlidingMenu( 2131165486 );
			
			long[] l = Intent.GetLongArrayExtra( Constants.IntentExtra.AVAILABLE_DAYS );
			long[] d = this.Intent.GetLongArrayExtra( Constants.IntentExtra.AVAILABLE_DAYS_EVENTS );

			if( l != null )
			{
				this.mDaysWithEvents = new Dictionary< DateTime, long >();
				// Dictionary.Add throws if two timestamps convert to the same DateTime.
				for( int i = 0; i < l.Count(); ++i )
					this.mDaysWithEvents.Add(Utils.ConvertFromUnixTimestamp( l[ i ], 0L ), d[i]);
			}

			long maxDate = this.Intent.GetLongExtra( Constants.IntentExtra.MAX_DATE, -1L );
			if( maxDate > -1L )
				this.maxDate = Utils.ConvertFromUnixTimestamp( maxDate, 0L );

			this.cpvCalendar = FindViewById< CalendarPickerView >( Resource.Id.calendarView );
			// Falls back to today when the intent has no CURRENT_DATE.
			this.activeMonth = Utils.ConvertFromUnixTimestamp( this.Intent.GetLongExtra( Constants.IntentExtra.CURRENT_DATE, Utils.ConvertToUnixTimestamp( DateTime.Today.Date, 0L ) ), 0L );

			this.cpvCalendar.OnDateSelected += _DateSelected;
			// Accepts a tap the calendar rejected only when a max date exists and the day is not
			// after it. If available days were passed, the day's timestamp must also be in that
			// list.
			this.cpvCalendar.OnInvalidDateSelected += ( object sender, DateSelectedEventArgs eventArgs ) => {
				if( !this.maxDate.HasValue || eventArgs.SelectedDate > this.maxDate.Value )
					return;
				if( l != null && !l.Contains( Utils.ConvertToUnixTimestamp( eventArgs.SelectedDate, 0L ) ) )
					return;
				_DateSelected( sender, eventArgs );
			};

			DateTime minDate = new DateTime( this.activeMonth.Year, this.activeMonth.Month, 1 );
			// Example: with activeMonth in March 2024, minDate is 1 March and maxDate_ is 1 March
			// plus 31 + 7 days, which is 8 April.
			DateTime maxDate_ = minDate.AddDays( DateTime.DaysInMonth( this.activeMonth.Year, this.activeMonth.Month ) + 7 ); // FIX CalendarPickerView (end <= start)
			if ( this.maxDate.HasValue && ( this.maxDate.Value < maxDate_ ) )
				maxDate_ = this.maxDate.Value;
			this.cpvCalendar.Init( minDate, maxDate_, this.mDaysWithEvents ).WithSelectedDate( this.activeMonth );
			
			this.cpvCalendar.OnTitleClicked += _SelectMonth;
			this.cpvCalendar.OnMonthChanged += ( object sender, CalendarPickerView.ChangeDirectionEnum direction ) => {
				// The enum's default value counts as moving forward one month. Any other value
				// moves back one month.
				DateTime month = direction == default( CalendarPickerView.ChangeDirectionEnum )
					? this.cpvCalendar.ActiveMonth.AddMonths( 1 )
					: this.cpvCalendar.ActiveMonth.AddMonths( -1 );
				this.activeMonth = month;
				minDate = new DateTime( month.Year, month.Month, 1 );
				maxDate_ = minDate.AddDays( DateTime.DaysInMonth( month.Year, month.Month ) + 7 ); // FIX CalendarPickerView (end <= start)
				if ( this.maxDate.HasValue && ( this.maxDate.Value < maxDate_ ) )
					maxDate_ = this.maxDate.Value;
				this.cpvCalendar.Init( minDate, maxDate_, this.mDaysWithEvents );
			};
			this.cpvCalendar.OnDateSelectable += _DateSelectable;
		}

		private void _DateChanged( object sender, DateTime date )
		{
			DateTime minDate = new DateTime( date.Year, date.Month, 1 );
			DateTime maxDate = minDate.AddDays( DateTime.DaysInMonth( date.Year, date.Month ) + 7 ); // FIX CalendarPickerView (end <= start)
			if ( this.maxDate.HasValue && ( this.maxDate.Value < maxDate ) )
				maxDate = this.maxDate.Value;
			// Stores the whole picked date and not the 1st of the month, so the month/year dialog
			// opens on that date next time.
			this.activeMonth = date;
			this.cpvCalendar.Init( minDate, maxDate, this.mDaysWithEvents );
		}

		private void _DateSelected( object sender, DateSelectedEventArgs eventArgs )
		{
			Intent i = new Intent( this, typeof( DateSelectScreen ) );
			// Uses the same CURRENT_DATE key that OnCreate reads, so the caller gets its answer in
			// the same form it sent.
			i.PutExtra( Constants.IntentExtra.CURRENT_DATE, Utils.ConvertToUnixTimestamp( eventArgs.SelectedDate, 0L ) );
			this.SetResult( Result.Ok, i );
			this.Finish();
		}
		
		private void _SelectMonth( object sender, EventArgs e )
		{
			MonthYearDialogFragment myd = new MonthYearDialogFragment( this.GetString(Resource.String.selectDate), this.activeMonth ){
				Cancelable = false
			};
			myd.DateSelected += _DateChanged;
			myd.Show( this.SupportFragmentManager, Constants.Fragments.MONTH_YEAR_DIALOG );
		}
		
		private bool _DateSelectable( DateTime date )
		{
			// With a max date and a list of available days, only the listed days are selectable,
			// matched by exact DateTime, and the max date is not checked. With only a max date,
			// any day up to it is selectable. With no max date, every day is.
			if ( this.maxDate.HasValue )
			{
				if ( this.mDaysWithEvents != null )
					return this.mDaysWithEvents.ContainsKey( date );
				return ( date <= this.maxDate.GetValueOrDefault() );
			}
			return true;
		}
	}
}
