/*
 * Shows a dialog for picking a month and a year, and reports the first day of the chosen month to
 * subscribers of DateSelected when the positive button is pressed. The constructor stores the
 * title and starting date, and OnCreateDialog builds the pickers and the AlertDialog from them.
 * Scrolling the month picker across the December/January boundary moves the year picker with it.
 * Both buttons dismiss the fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using fastJSON;
using System.Net.Http;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.App;

namespace GUIAndroid.Screens
{
    public class MonthYearDialogFragment : Android.Support.V4.App.DialogFragment
    {
        private NumberPicker monthPicker;
        private NumberPicker yearPicker;
        private string dialogTitle;
        private AlertDialog dialog;
        private DateTime initialDate;
        /// <summary>
        /// Starts as an empty delegate so ChangeDate can invoke it without a null check when nobody
        /// has subscribed.
        /// </summary>
        private EventHandler<DateTime> _dateSelected = delegate { };

        public event EventHandler<DateTime> DateSelected
        {
            add { _dateSelected += value; }
            remove { _dateSelected -= value; }
        }

        public MonthYearDialogFragment(string title, DateTime initialDate)
        {
            this.dialogTitle = title;
            this.initialDate = initialDate;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialogView = Activity.LayoutInflater.Inflate(Resource.Layout.MonthYearPickerDialog, null);

            var months = new List<string>();
            // Month names come from the current culture's "MMMM" format; the year 1970 only
            // supplies a valid date.
            for (int i = 1; i <= 12; i++)
                months.Add(new DateTime(1970, i, 1).ToString("MMMM"));

            monthPicker = dialogView.FindViewById<NumberPicker>(Resource.Id.pickerMonth);
            // Picker values 1 to 12 match DateTime month numbers, so Value can be passed straight
            // to the DateTime constructor.
            monthPicker.MaxValue = 12;
            monthPicker.MinValue = 1;
            monthPicker.SetDisplayedValues(months.ToArray());
            monthPicker.ValueChanged += MonthPicker_ValueChanged;
            monthPicker.Value = initialDate.Month;

            yearPicker = dialogView.FindViewById<NumberPicker>(Resource.Id.pickerYear);
            yearPicker.MinValue = 1000;
            yearPicker.MaxValue = 3000;
            yearPicker.Value = initialDate.Year;

            var builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(dialogTitle)
                .SetView(dialogView)
                .SetPositiveButton(this.GetString(Resource.String.Ok), ChangeDate)
                .SetNegativeButton(this.GetString(Resource.String.Cancel), CancelFilter);

            dialog = builder.Create();

            return dialog;
        }

        public override void OnResume()
        {
            base.OnResume();
        }



        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void ChangeDate(object sender, DialogClickEventArgs e)
        {
            // The day is always 1, so the result is the first day of the chosen month, for example
            // year 2021 and month 3 give 1 March 2021.
            this._dateSelected(this, new DateTime(yearPicker.Value, monthPicker.Value, 1));
            this.Dismiss();
        }

        private void CancelFilter(object sender, DialogClickEventArgs e)
        {
            this.Dismiss();
        }

        private void MonthPicker_ValueChanged(object sender, NumberPicker.ValueChangeEventArgs e)
        {
            // A change from 12 to 1 means the user scrolled past December. For example, December
            // 2020 becomes January 2021. The reverse change from 1 to 12 moves the year back by
            // one.
            if (e.NewVal == 1)
            {
                if (e.OldVal == 12)
                    yearPicker.Value++;
            }
            if (e.NewVal == 12)
            {
                if (e.OldVal == 1)
                    yearPicker.Value--;
            }
        }
    }
}
