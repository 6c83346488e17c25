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
    /// Sports with their icon, name, number of events and a check box, in the dictionary's
    /// enumeration order; the row id is the sport id. The checked ids are kept apart from the
    /// data, so they survive SetData, including ids of sports the data no longer holds.
    /// </summary>
    public class SportTypesAdapter : BaseAdapter
    {
        private readonly Activity context;
        private Dictionary<long, SportType> sportTypes;
        private readonly CheckedItemIds checkedIds = new CheckedItemIds();

        /// <summary>
        /// Raised when the user checks or unchecks a row; the argument is the adapter.
        /// </summary>
        public event Action<object> ItemsSelectionChanged;

        /// <summary>
        /// The key of SportType.EventsCountByPeriod whose count the rows show; null shows the
        /// sport's whole EventsCount.
        /// </summary>
        public string PeriodFilterKey { get; set; }

        public SportTypesAdapter(Activity context, Dictionary<long, SportType> sportTypes)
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
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.SportItem, null);
            CompoundButton check = view.FindViewById<CompoundButton>(Resource.Id.checkbox);
            // Attached once per inflated row; the handler reads the sport id from Tag.
            if (convertView == null)
                check.Click += OnCheckClick;

            checkedIds.Show(check, sportType.Id);

            view.FindViewById<ImageView>(Resource.Id.ivSportIcon).SetImageResource(SportIcon(context, sportType.Id));

            view.FindViewById<TextView>(Resource.Id.SportName).Text = sportType.Name;
            view.FindViewById<TextView>(Resource.Id.tvItemsCount).Text = EventsCount(sportType).ToString();

            return view;
        }

        /// <summary>
        /// The sport's icon, found by name, "ic_<sport id>_24"; GetIdentifier gives 0 when there is
        /// none, and the generic icon is used.
        /// </summary>
        internal static int SportIcon(Activity context, long sportId)
        {
            int icon = context.Resources.GetIdentifier(string.Format("ic_{0}_24", sportId), "drawable", context.PackageName);
            return icon > 0 ? icon : Resource.Drawable.ic_sport_generic;
        }

        private long EventsCount(SportType sportType)
        {
            long count;
            if (PeriodFilterKey != null && sportType.EventsCountByPeriod.TryGetValue(PeriodFilterKey, out count))
                return count;
            return sportType.EventsCount;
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
        public class RecyclerListener : ChampionshipsExpandableListAdapter.RecyclerListener
        {
        }
    }
}
