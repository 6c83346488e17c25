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
    /// The sports of the sport filter, each with a check box, in the dictionary's enumeration
    /// order; the row id is the sport id. Every sport starts checked, as no filter shows them all.
    /// </summary>
    public class SportTypesFilterAdapter : BaseAdapter
    {
        private readonly Activity context;
        private readonly Dictionary<long, SportType> sportTypes;
        private readonly CheckedItemIds checkedIds;

        public SportTypesFilterAdapter(Activity context, Dictionary<long, SportType> sportTypes)
        {
            this.context = context;
            this.sportTypes = sportTypes ?? new Dictionary<long, SportType>();
            checkedIds = new CheckedItemIds(this.sportTypes.Keys);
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
            checkedIds.Add(sportTypes.Keys);
        }

        public void DeselectAllItems()
        {
            checkedIds.Clear();
        }

        public override int Count
        {
            get { return sportTypes.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return sportTypes.ElementAt(position).Value.Name;
        }

        public override long GetItemId(int position)
        {
            return sportTypes.ElementAt(position).Key;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            SportType sportType = sportTypes.ElementAt(position).Value;
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.FilterSportItem, null);
            CompoundButton check = view.FindViewById<CompoundButton>(Resource.Id.checkbox);
            // Attached once per inflated row; the handler reads the sport id from Tag.
            if (convertView == null)
                check.Click += OnCheckClick;

            checkedIds.Show(check, sportType.Id);
            view.FindViewById<TextView>(Resource.Id.SportItemTextView).Text = sportType.Name;

            return view;
        }

        private void OnCheckClick(object sender, EventArgs e)
        {
            checkedIds.Follow((CompoundButton)sender);
        }

        /// <summary>
        /// Stops any animation still running on a row that leaves the screen.
        /// </summary>
        public class RecyclerListener : ChampionshipsExpandableListAdapter.RecyclerListener
        {
        }
    }
}
