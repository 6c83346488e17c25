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
    /// Sports as groups and their championships as children, both in the dictionaries'
    /// enumeration order. Group ids are sport ids and child ids championship ids; each
    /// championship row has a check box. The checked championship ids are kept apart from the
    /// data, so they survive SetData.
    /// </summary>
    public class SportTypesExpandableListAdapter : BaseExpandableListAdapter
    {
        private readonly Activity context;
        private Dictionary<long, SportType> sportTypes;
        private readonly CheckedItemIds checkedIds = new CheckedItemIds();

        /// <summary>
        /// Raised when the user checks or unchecks a championship; the argument is the adapter.
        /// </summary>
        public event Action<object> ItemsSelectionChanged;

        /// <summary>
        /// The key of Championship.EventsCountByPeriod whose count the rows show; null shows the
        /// championship's whole EventsCount.
        /// </summary>
        public string PeriodFilterKey { get; set; }

        public SportTypesExpandableListAdapter(Activity context, Dictionary<long, SportType> sportTypes)
        {
            this.context = context;
            this.sportTypes = sportTypes ?? new Dictionary<long, SportType>();
        }

        public void SetData(Dictionary<long, SportType> sportTypes)
        {
            this.sportTypes = sportTypes ?? new Dictionary<long, SportType>();
        }

        public long[] GetCheckedItemIds()
        {
            return checkedIds.ToArray();
        }

        /// <summary>
        /// Replaces the checked championship ids; null checks nothing.
        /// </summary>
        public void SetCheckedItemIds(long[] ids)
        {
            checkedIds.Set(ids);
        }

        public void SelectAllItems()
        {
            checkedIds.Add(sportTypes.Values.SelectMany(s => s.Championships.Keys));
        }

        public void DeselectAllItems()
        {
            checkedIds.Clear();
        }

        public override int GroupCount
        {
            get { return sportTypes.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return sportTypes.ElementAt(groupPosition).Value.Name;
        }

        public override long GetGroupId(int groupPosition)
        {
            return sportTypes.ElementAt(groupPosition).Key;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return sportTypes.ElementAt(groupPosition).Value.Championships.Count;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return sportTypes.ElementAt(groupPosition).Value.Championships.ElementAt(childPosition).Value.Name;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return sportTypes.ElementAt(groupPosition).Value.Championships.ElementAt(childPosition).Key;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// The sport's icon, its name and the number of its championships shown.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            SportType sportType = sportTypes.ElementAt(groupPosition).Value;
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.SportItemGroup, null);

            view.FindViewById<ImageView>(Resource.Id.ivSportIcon).SetImageResource(GUIAndroid.Screens.SportTypesAdapter.SportIcon(context, sportType.Id));

            view.FindViewById<TextView>(Resource.Id.SportName).Text = sportType.Name;
            view.FindViewById<TextView>(Resource.Id.tvItemsCount).Text = sportType.Championships.Count.ToString();

            return view;
        }

        /// <summary>
        /// The championship's name, its number of events and its check box.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            Championship championship = sportTypes.ElementAt(groupPosition).Value.Championships.ElementAt(childPosition).Value;
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ElementSelectorFilter, null);
            CompoundButton check = view.FindViewById<CompoundButton>(Resource.Id.checkbox);
            // Attached once per inflated row; the handler reads the championship id from Tag.
            if (convertView == null)
                check.Click += OnCheckClick;

            checkedIds.Show(check, championship.Id);

            view.FindViewById<TextView>(Resource.Id.tvElementName).Text = championship.Name;
            view.FindViewById<TextView>(Resource.Id.tvItemsCount).Text = EventsCount(championship).ToString();

            return view;
        }

        private long EventsCount(Championship championship)
        {
            long count;
            if (PeriodFilterKey != null && championship.EventsCountByPeriod.TryGetValue(PeriodFilterKey, out count))
                return count;
            return championship.EventsCount;
        }

        private void OnCheckClick(object sender, EventArgs e)
        {
            checkedIds.Follow((CompoundButton)sender);
            Action<object> handler = ItemsSelectionChanged;
            if (handler != null)
                handler(this);
        }

        /// <summary>
        /// Stops any animation still running on a row that leaves the screen.
        /// </summary>
        public class RecyclerListener : GUIAndroid.Screens.ChampionshipsExpandableListAdapter.RecyclerListener
        {
        }
    }
}
