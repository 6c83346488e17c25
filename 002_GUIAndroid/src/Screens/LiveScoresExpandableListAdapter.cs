using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Live scores: the championship rows of the base adapter, with the event's current period or
    /// minute in place of its start date while it is being played.
    /// </summary>
    public class LiveScoresExpandableListAdapter : ChampionshipsExpandableListAdapter
    {
        public LiveScoresExpandableListAdapter(Activity context, Dictionary<long, Championship> championships)
            : base(context, championships)
        {
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = base.GetChildView(groupPosition, childPosition, isLastChild, convertView, parent);
            SportEvent sportEvent = championships.ElementAt(groupPosition).Value.Events.ElementAt(childPosition).Value;

            // The period and minute the service gives (its comment) are shown when there are some,
            // else the minute, else the date.
            TextView period = view.FindViewById<TextView>(Resource.Id.event_begin_date);
            if (!string.IsNullOrWhiteSpace(sportEvent.Comment))
                period.Text = sportEvent.Comment;
            else if (sportEvent.CurrentMinute > 0)
                period.Text = sportEvent.CurrentMinute + context.GetString(Resource.String.live_bets_minutes_postfix);

            return view;
        }
    }
}
