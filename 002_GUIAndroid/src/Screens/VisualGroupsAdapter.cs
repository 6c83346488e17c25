using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Core.BL;
using GUIAndroid.Adapters;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The bet types (visual groups) of the bet type filter, by their Order, each with the number
    /// of markets that carry it and a check box. The first row, with id long.MinValue, stands for
    /// all bet types and has no check box; the other rows' ids are the visual group ids. Every bet
    /// type starts checked, as no filter shows them all.
    /// </summary>
    public class VisualGroupsAdapter : BaseAdapter
    {
        private const long ALL_ITEMS_ID = long.MinValue;

        private readonly Activity context;
        private readonly List<KeyValuePair<VisualGroup, long>> visualGroups;
        private readonly CheckedItemIds checkedIds;

        public VisualGroupsAdapter(Activity context, Dictionary<VisualGroup, long> visualGroups)
        {
            this.context = context;
            this.visualGroups = (visualGroups ?? new Dictionary<VisualGroup, long>()).OrderBy(g => g.Key.Order).ThenBy(g => g.Key.Name).ToList();
            checkedIds = new CheckedItemIds(this.visualGroups.Select(g => g.Key.Id));
        }

        public long[] GetCheckedItemIds()
        {
            return checkedIds.ToArray();
        }

        /// <summary>
        /// Replaces the checked ids; null checks nothing.
        /// </summary>
        public void SetCheckedItemIds(long[] ids)
        {
            checkedIds.Set(ids);
        }

        public void SelectAllItems()
        {
            checkedIds.Add(visualGroups.Select(g => g.Key.Id));
        }

        public void DeselectAllItems()
        {
            checkedIds.Clear();
        }

        public override int Count
        {
            get { return visualGroups.Count + 1; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position == 0 ? context.GetString(Resource.String.all_bet_types) : visualGroups[position - 1].Key.Name;
        }

        public override long GetItemId(int position)
        {
            return position == 0 ? ALL_ITEMS_ID : visualGroups[position - 1].Key.Id;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.listitem_filter_by_betType, null);
            CompoundButton check = view.FindViewById<CompoundButton>(Resource.Id.listitem_filter_radiobtn_status);
            // Attached once per inflated row; the handler reads the visual group id from Tag.
            if (convertView == null)
                check.Click += OnCheckClick;

            TextView content = view.FindViewById<TextView>(Resource.Id.listitem_filter_content);

            if (position == 0)
            {
                content.Text = context.GetString(Resource.String.all_bet_types);
                check.Visibility = ViewStates.Gone;
            }
            else
            {
                KeyValuePair<VisualGroup, long> visualGroup = visualGroups[position - 1];
                content.Text = string.Format("{0} ({1})", visualGroup.Key.Name, visualGroup.Value);
                checkedIds.Show(check, visualGroup.Key.Id);
                check.Visibility = ViewStates.Visible;
            }

            return view;
        }

        private void OnCheckClick(object sender, EventArgs e)
        {
            checkedIds.Follow((CompoundButton)sender);
        }
    }
}
