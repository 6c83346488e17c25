using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Championships as groups and their events as children, both in the dictionaries'
    /// enumeration order. Group ids are championship ids and child ids event ids. Subclasses give
    /// the event rows of their screens by overriding GetChildView.
    /// </summary>
    public class ChampionshipsExpandableListAdapter : BaseExpandableListAdapter
    {
        protected Context context;
        protected Dictionary<long, Championship> championships;

        public ChampionshipsExpandableListAdapter(Context context, Dictionary<long, Championship> championships)
        {
            this.context = context;
            this.championships = championships ?? new Dictionary<long, Championship>();
        }

        /// <summary>
        /// The adapter keeps the dictionary itself, not a copy; NotifyDataSetChanged shows it.
        /// </summary>
        public virtual void SetData(Dictionary<long, Championship> championships)
        {
            this.championships = championships ?? new Dictionary<long, Championship>();
        }

        public override int GroupCount
        {
            get { return championships.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return championships.ElementAt(groupPosition).Value.Name;
        }

        public override long GetGroupId(int groupPosition)
        {
            return championships.ElementAt(groupPosition).Key;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return championships.ElementAt(groupPosition).Value.Events.Count;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return championships.ElementAt(groupPosition).Value.Events.ElementAt(childPosition).Value.Name;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return championships.ElementAt(groupPosition).Value.Events.ElementAt(childPosition).Key;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// The championship's name and the number of its events.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            Championship championship = championships.ElementAt(groupPosition).Value;

            if (convertView == null)
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ChampionshipsGroupItem, null);

            convertView.FindViewById<TextView>(Resource.Id.ChampionshipName).Text = championship.Name;
            convertView.FindViewById<TextView>(Resource.Id.tvItemsCount).Text = championship.Events.Count.ToString();

            return convertView;
        }

        /// <summary>
        /// The event's start time and date, its name, and its score with the intermediate scores.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            SportEvent sportEvent = championships.ElementAt(groupPosition).Value.Events.ElementAt(childPosition).Value;

            if (convertView == null)
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ChampionshipsChildItem, null);

            convertView.FindViewById<TextView>(Resource.Id.event_begin_time).Text = sportEvent.BeginTime.ToString("HH:mm");
            convertView.FindViewById<TextView>(Resource.Id.event_begin_date).Text = sportEvent.BeginTime.ToString("dd.MM");
            convertView.FindViewById<TextView>(Resource.Id.event_name).Text = sportEvent.Name;

            TextView score = convertView.FindViewById<TextView>(Resource.Id.event_score);
            if (string.IsNullOrWhiteSpace(sportEvent.Score))
            {
                score.Visibility = ViewStates.Gone;
            }
            else
            {
                string scoreText = string.Format("<b>{0}</b>", sportEvent.Score);
                if (!string.IsNullOrWhiteSpace(sportEvent.IntermediateScores))
                    scoreText += string.Format(" <i>{0}</i>", sportEvent.IntermediateScores);
                score.TextFormatted = Html.FromHtml(scoreText);
                score.Visibility = ViewStates.Visible;
            }

            // This row has no extra scores to open.
            convertView.FindViewById<View>(Resource.Id.event_expander_image_view).Visibility = ViewStates.Gone;
            convertView.FindViewById<View>(Resource.Id.event_extra_score).Visibility = ViewStates.Gone;

            return convertView;
        }

        /// <summary>
        /// Stops any animation still running on a row that leaves the screen, so the row starts
        /// still when it is reused.
        /// </summary>
        public class RecyclerListener : Java.Lang.Object, AbsListView.IRecyclerListener
        {
            public RecyclerListener()
            {
            }

            public void OnMovedToScrapHeap(View view)
            {
                view.Animation = null;
            }
        }
    }
}
