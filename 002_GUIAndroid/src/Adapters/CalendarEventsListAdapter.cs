using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Adapters
{
    /// <summary>
    /// Days as groups and their events as children, in the dictionary's and lists' order. A tap
    /// on an event row goes to EventClicked.
    /// </summary>
    public class CalendarEventsListAdapter : BaseExpandableListAdapter
    {
        private readonly Activity context;
        private Dictionary<DateTime, List<SportEvent>> eventsByDate;

        /// <summary>
        /// Called with the event of the row the user taps.
        /// </summary>
        public Action<SportEvent> EventClicked = delegate { };

        public CalendarEventsListAdapter(Activity context, Dictionary<DateTime, List<SportEvent>> eventsByDate)
        {
            this.context = context;
            this.eventsByDate = eventsByDate ?? new Dictionary<DateTime, List<SportEvent>>();
        }

        public void SetData(Dictionary<DateTime, List<SportEvent>> eventsByDate)
        {
            this.eventsByDate = eventsByDate ?? new Dictionary<DateTime, List<SportEvent>>();
        }

        public override int GroupCount
        {
            get { return eventsByDate.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return eventsByDate.ElementAt(groupPosition).Key.ToString("D");
        }

        /// <summary>
        /// The day's number (its Ticks divided by a day's), unique for each date.
        /// </summary>
        public override long GetGroupId(int groupPosition)
        {
            return eventsByDate.ElementAt(groupPosition).Key.Ticks / TimeSpan.TicksPerDay;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return eventsByDate.ElementAt(groupPosition).Value.Count;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return eventsByDate.ElementAt(groupPosition).Value[childPosition].Name;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return eventsByDate.ElementAt(groupPosition).Value[childPosition].Id;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// The date and the number of events on that day.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            KeyValuePair<DateTime, List<SportEvent>> day = eventsByDate.ElementAt(groupPosition);
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.EventCalendarGroup, null);

            view.FindViewById<TextView>(Resource.Id.tvDate).Text = day.Key.ToString("D");
            view.FindViewById<TextView>(Resource.Id.tvItemsCount).Text = day.Value.Count.ToString();

            return view;
        }

        /// <summary>
        /// The event's start time, name and championship.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            SportEvent sportEvent = eventsByDate.ElementAt(groupPosition).Value[childPosition];
            View view = convertView;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.CalendarEventItem, null);
                // Attached once per inflated row; the handler reads the event id from Tag,
                // because a reused row shows another event.
                view.Click += OnEventRowClick;
            }

            view.Tag = sportEvent.Id;

            view.FindViewById<TextView>(Resource.Id.tvBeginTime).Text = sportEvent.BeginTime.ToString("HH:mm");
            view.FindViewById<TextView>(Resource.Id.tvEventName).Text = sportEvent.Name;
            view.FindViewById<TextView>(Resource.Id.tvChampionship).Text = sportEvent.Parent != null ? sportEvent.Parent.Name : "";

            return view;
        }

        private void OnEventRowClick(object sender, EventArgs e)
        {
            long id = (long)((View)sender).Tag;
            SportEvent sportEvent = eventsByDate.Values.SelectMany(events => events).FirstOrDefault(ev => ev.Id == id);

            if (sportEvent != null)
                EventClicked(sportEvent);
        }
    }
}
