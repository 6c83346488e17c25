/*
 * Fills the child rows of an expandable list of live sport events grouped by championship, reading
 * the inherited championship dictionary and each championship's Events dictionary by position.
 * GetChildView inflates or reuses a row, works out one enabled flag from the event's betting
 * status, and then sets the text, enabled state and visibility of each field. GetEventTimeString
 * supplies the clock text. The shared preferences read in the constructor decide whether the time
 * name label is shown, and scores that changed in the last six seconds blink.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GUIAndroid.Screens
{
    public class LiveBetsChampionshipsExpandableListAdapter : ChampionshipsExpandableListAdapter
    {
        /// <summary>
        /// Default shared preferences for the context; GetChildView reads EVENT_GIV_SORT_SETTING
        /// from it on every row, treating a missing key as true.
        /// </summary>
        private ISharedPreferences prefs;
        public LiveBetsChampionshipsExpandableListAdapter(Context context, Dictionary<long, Core.BL.Championship> championships)
            : base(context, championships)
        {
            prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
        }

        /// <summary>
        /// Builds the clock text: empty for None, the minute plus a postfix for CurrentMinute, and
        /// elapsed minutes:seconds for BeginTime or any other value. An empty result makes
        /// GetChildView hide the time view.
        /// </summary>
        private string GetEventTimeString(Core.BL.SportEvent evt)
        {
            if (evt.TimeType == Core.BL.SportEvent.TimeTypesEnum.None)
                return "";
            switch (evt.TimeType)
            {
                case Core.BL.SportEvent.TimeTypesEnum.CurrentMinute:
                    long cm = evt.CurrentMinute;
                    return cm.ToString() + context.GetString(Resource.String.live_bets_minutes_postfix);

                case Core.BL.SportEvent.TimeTypesEnum.BeginTime:
                default:
                    DateTime dtNow = DateTime.Now;
                    // Shifts local time back by BetsManager.TimeShift seconds before measuring
                    // elapsed time from the start stamp.
                    dtNow = dtNow.AddSeconds(-Core.DAL.BetsManager.TimeShift);
                    DateTime dtEvt = evt.StartTimeStamp;
                    // A year of 1 is the default DateTime, so a start time that was never set
                    // yields no text instead of a huge elapsed value.
                    if (dtEvt.Year == 1)
                        return "";
                    // CurrentMinute is added as whole minutes on top of the elapsed time. Example:
                    // corrected now 20:30:05, start 20:00:00 and CurrentMinute 0 give 30 minutes 5
                    // seconds, shown as "30:05".
                    dtNow = dtNow.AddMinutes(evt.CurrentMinute);
                    TimeSpan ts = dtNow - evt.StartTimeStamp;
                    // Minutes are truncated from TotalMinutes and are not wrapped into hours, so
                    // 75 minutes shows as "75:00".
                    return String.Format("{0}:{1}", (int)ts.TotalMinutes, ts.Seconds.ToString("D2"));
            }
        }

        /// <summary>
        /// Every field sets its visibility in each branch, so a recycled row never keeps the state
        /// of the event it showed before.
        /// </summary>
        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            DateTime refreshTime = DateTime.Now;
            // Cut-off six seconds back; a score whose modify date is later than this gets the
            // blink animation.
            refreshTime = refreshTime.AddSeconds(-6);
            // ElementAt walks the dictionary in its enumeration order, so group and child
            // positions depend on that order staying the same between calls.
            KeyValuePair<long, Core.BL.Championship> kvpChampionship = championships.ElementAt(groupPosition);
            KeyValuePair<long, Core.BL.SportEvent> kvp = kvpChampionship.Value.Events.ElementAt(childPosition);
            Core.BL.SportEvent evt = kvp.Value;
            TextView t;
            if (convertView == null)
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.live_bets_child_item, null);
            // Rows for Closed, CheckingResults or Blocked events are drawn disabled; any other
            // status leaves them enabled.
            bool enabled = evt.BettingStatus != Core.BL.SportEvent.EventBettingStatus.Closed && evt.BettingStatus != Core.BL.SportEvent.EventBettingStatus.CheckingResults && evt.BettingStatus != Core.BL.SportEvent.EventBettingStatus.Blocked;

            t = convertView.FindViewById<TextView>(Resource.Id.begin_time);
            t.Text = String.Format("{0}:{1}", evt.BeginTime.Hour.ToString("D2"), evt.BeginTime.Minute.ToString("D2"));
            t.Enabled = enabled;

            t = convertView.FindViewById<TextView>(Resource.Id.live_bets_child_event_no_time);
            t.Enabled = enabled; t.Text = evt.TimeName;
            // Hidden when the time name is blank or the preference is switched off.
            t.Visibility = String.IsNullOrWhiteSpace(evt.TimeName) || !prefs.GetBoolean(BetsSettingsFragment.EVENT_GIV_SORT_SETTING, true) ? ViewStates.Gone : ViewStates.Visible;

            t = convertView.FindViewById<TextView>(Resource.Id.time);
            t.Text = GetEventTimeString(evt);
            t.Enabled = enabled;
            t.Visibility = String.IsNullOrWhiteSpace(t.Text) ? ViewStates.Gone : ViewStates.Visible;

            Core.BL.SportEvent.CurrentGivesStatusEnum cgs = evt.CurrentGivesStatus;
            t = convertView.FindViewById<TextView>(Resource.Id.event_name);
            t.Enabled = enabled;
            // A bullet before the name marks the serving side and a bullet after it marks the
            // receiving side.
            if (cgs == Core.BL.SportEvent.CurrentGivesStatusEnum.Sergving)
            {
                t.Text = "• " + evt.Name;
            }
            else if (cgs == Core.BL.SportEvent.CurrentGivesStatusEnum.Receiving)
            {
                t.Text = evt.Name + " •";
            }
            else
                t.Text = evt.Name;

            t.Enabled = enabled;
            // The comment and TV channel are joined with ", ", and blank entries are skipped, so
            // one value alone gets no separator.
            List<string> tvsChannels = new List<string>();
            tvsChannels.Add(evt.Comment);
            tvsChannels.Add(evt.TvChannel);
            string strTvsCh = null;
            
            t = convertView.FindViewById<TextView>(Resource.Id.event_children);
            t.Enabled = enabled;
            strTvsCh = String.Join(", ", tvsChannels.Where(a => !String.IsNullOrWhiteSpace(a)));
            // With nothing to join, the line shows only for Closed events, with just the
            // not-available text; otherwise that text is appended after " • ".
            if (String.IsNullOrWhiteSpace(strTvsCh))
            {
                if (evt.BettingStatus == Core.BL.SportEvent.EventBettingStatus.Closed)
                {
                    t.Text = context.GetString(Resource.String.live_bets_not_available);
                    t.Visibility = ViewStates.Visible;
                }
                else
                    t.Visibility = ViewStates.Gone;
            }
            else
            {
                t.Text = strTvsCh;
                t.Visibility = ViewStates.Visible;
                if (evt.BettingStatus == Core.BL.SportEvent.EventBettingStatus.Closed)
                {
                    t.Text = t.Text + " • " + context.GetString(Resource.String.live_bets_not_available);
                    t.Visibility = ViewStates.Visible;
                }
            }

            t = convertView.FindViewById<TextView>(Resource.Id.event_info_icon);
            t.Visibility = evt.IsOdinarsOnly ? ViewStates.Visible : ViewStates.Gone;
            t.Enabled = enabled;

            // Unlike the other fields, the online icon does not follow the enabled flag.
            t = convertView.FindViewById<TextView>(Resource.Id.is_online_icon);
            t.Visibility = evt.IsOnline ? ViewStates.Visible : ViewStates.Gone;

            t = convertView.FindViewById<TextView>(Resource.Id.score);
            if (!String.IsNullOrWhiteSpace(evt.Score))
            {
                t.Text = evt.Score;
                t.Visibility = ViewStates.Visible;
                // ObjectAnimator exists only from Honeycomb on, so older devices show changed
                // scores without blinking.
                if(Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    if(evt.ScoreModifyDate > refreshTime)
                    {
                        // Fades between full and 0.35 opacity over 500 ms, with 5 reversing
                        // repeats: six passes, about three seconds, ending back at full opacity.
                        var a = ObjectAnimator.OfFloat(t, "alpha", 1.0f, 0.35f);
                        a.SetDuration(500);
                        a.RepeatCount = 5;
                        a.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                        a.Start();
                    }
                }
            }
            else
            {
                t.Visibility = ViewStates.Gone;
            }
            t.Enabled = enabled;

            t = convertView.FindViewById<TextView>(Resource.Id.intermediate_scores);
            t.Enabled = enabled;
            if (!String.IsNullOrWhiteSpace(evt.IntermediateScores))
            {
                t.Text = String.Format(context.GetString(Resource.String.live_bets_intermediate_score), evt.IntermediateScores);
                t.Visibility = ViewStates.Visible;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    // Same blink as the main score, triggered by the intermediate scores' own
                    // modify date.
                    if(evt.IntermediateScoresModifyDate > refreshTime)
                    {
                        var a = ObjectAnimator.OfFloat(t, "alpha", 1.0f, 0.35f);
                        a.SetDuration(500);
                        a.RepeatCount = 5;
                        a.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                        a.Start();
                    }
                }
            }
            else
            {
                t.Visibility = ViewStates.Gone;
            }
            t = convertView.FindViewById<TextView>(Resource.Id.additional_scores);
            t.Enabled = enabled;
            if(!String.IsNullOrWhiteSpace(evt.AdditionalScore))
            {
                t.Text = evt.AdditionalScore;
                t.Visibility = ViewStates.Visible;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    // Same blink again, keyed on the additional score's modify date.
                    if(evt.AdditionalScoreModifyDate > refreshTime)
                    {
                        var a = ObjectAnimator.OfFloat(t, "alpha", 1.0f, 0.35f);
                        a.SetDuration(500);
                        a.RepeatCount = 5;
                        a.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                        a.Start();
                    }
                }
            }
            else
            {
                t.Visibility = ViewStates.Gone;
            }

            t = convertView.FindViewById<TextView>(Resource.Id.main_bets_count);
            t.Enabled = enabled;
            // This count's visibility follows whether a main score is present; its text is not set
            // here.
            if (!String.IsNullOrWhiteSpace(evt.Score))
            {
                t.Visibility = ViewStates.Visible;
            }
            else
            {
                t.Visibility = ViewStates.Gone;
            }

            // Even and odd child positions alternate between two backgrounds to stripe the rows.
            if (childPosition%2 == 0)
                convertView.SetBackgroundResource(Resource.Drawable.live_bets_event_items_bg_1);
            else
                convertView.SetBackgroundResource(Resource.Drawable.live_bets_event_items_bg_2);

            t = convertView.FindViewById<TextView>(Resource.Id.side_bets_count);
            // The extras count is shown with a fixed prefix only when it is above zero.
            if (evt.ExtrasCount > 0)
            {
                t.Text = "Б. " + evt.ExtrasCount.ToString();
                t.Visibility = ViewStates.Visible;
            }
            else
            {
                t.Visibility = ViewStates.Gone;
            }

            View ll = convertView.FindViewById<View>(Resource.Id.additional_template_time_block);
            // A positive AdditionalTime shows the block, formatted from a template with the value
            // and the same minutes postfix used for the live minute.
            if(evt.AdditionalTime > 0)
            {
                ll.Visibility = ViewStates.Visible;
                t = ll.FindViewById<TextView>(Resource.Id.additional_time);
                t.Text = String.Format(context.GetString(Resource.String.live_bets_additional_time_template), evt.AdditionalTime, context.GetString(Resource.String.live_bets_minutes_postfix));
            }
            else
            {
                ll.Visibility = ViewStates.Gone;
            }
            

            return convertView;
        }
    }
}
