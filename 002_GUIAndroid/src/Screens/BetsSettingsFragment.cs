using System;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The user's settings, kept in the default shared preferences: keep the screen on, show the
    /// period of live events, and the refresh intervals of live bets and live scores (whole
    /// seconds, kept as strings; a value that is not a whole number is not stored).
    /// </summary>
    public class BetsSettingsFragment : Fragment
    {
        /// <summary>
        /// bool, default true: live event rows show the event's period (SportEvent.TimeName).
        /// </summary>
        public const string EVENT_GIV_SORT_SETTING = "event_giv_sort";

        /// <summary>
        /// The refresh interval of live scores, as LiveScoresEventsListFragment reads it.
        /// </summary>
        private const string LIVE_SCORES_AUTOREFRESH_SETTING = "autoRefreshLiveScores";
        private const string LIVE_SCORES_AUTOREFRESH_DEFAULT = "10";

        private ISharedPreferences preferences;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.BetsSettingsLayout, container, false);
            preferences = PreferenceManager.GetDefaultSharedPreferences(Activity);

            BindSwitch(view.FindViewById<CompoundButton>(Resource.Id.cbKeepScreenOn), PreferencesManager.KEEP_SCREEN_ON_KEY, false);
            BindSwitch(view.FindViewById<CompoundButton>(Resource.Id.cbShowPeriodName), EVENT_GIV_SORT_SETTING, true);
            BindInterval(view.FindViewById<EditText>(Resource.Id.etBetsRefreshPeriod), PreferenceKeys.AutorefreshRate, GetString(Resource.String.autorefreshRate_default));
            BindInterval(view.FindViewById<EditText>(Resource.Id.etScoresRefreshPeriod), LIVE_SCORES_AUTOREFRESH_SETTING, LIVE_SCORES_AUTOREFRESH_DEFAULT);

            return view;
        }

        private void BindSwitch(CompoundButton button, string key, bool defaultValue)
        {
            button.Checked = preferences.GetBoolean(key, defaultValue);
            button.Click += (sender, e) => preferences.Edit().PutBoolean(key, button.Checked).Apply();
        }

        private void BindInterval(EditText text, string key, string defaultValue)
        {
            text.Text = preferences.GetString(key, defaultValue);
            // Attached after the text is set, so showing the stored value writes nothing.
            text.AfterTextChanged += (sender, e) =>
            {
                int seconds;
                if (int.TryParse(text.Text, out seconds) && seconds > 0)
                    preferences.Edit().PutString(key, seconds.ToString()).Apply();
            };
        }
    }
}
