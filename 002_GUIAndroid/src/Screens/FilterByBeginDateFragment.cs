/*
 * Shows a single-choice list of begin-date filter options and reports the user's pick to the
 * hosting activity, which must implement IFilterableByBeginDate. NewInstance stores the option
 * strings and the preselected index in the fragment arguments. OnViewCreated reads them back,
 * preferring saved instance state when it exists, and hands them to BeginDateFilterAdapter, which
 * checks the radio button only on the row at that index. Because the adapter uses row positions as
 * ids, a tap sends the tapped position to OnFilterChanged, while the cancel button calls
 * OnFilterCanceled.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Core.BL;

namespace GUIAndroid.Screens
{
    public class FilterByBeginDateFragment : Android.Support.V4.App.Fragment
    {
        ListView _list;
        BeginDateFilterAdapter _adapter;
        private string[] _items;
        Button _cancelBtn;
        /// <summary> Currently selected item </summary>
        int _selected;

        private const string EXTRA_ITEMS = "ITEMS";
        private const string EXTRA_SELECTED = "SELECTED";

        /// <summary> Creates new instance of the FilterByBeginDateFragment with defined arguments</summary>
        /// <param name="items">Items that should be present on filter list</param>
        /// <param name="defaultItem">Item that should be preselected in filter (is saved even if user changes the selection)</param>
        public static FilterByBeginDateFragment NewInstance(string[] items, int defaultItem)
        {
            // Storing the values in Arguments lets OnViewCreated read them back after the fragment
            // has been constructed.
            var frag = new FilterByBeginDateFragment { Arguments = new Bundle() };
            frag.Arguments.PutStringArray(EXTRA_ITEMS, items);
            frag.Arguments.PutInt(EXTRA_SELECTED, defaultItem);
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = inflater.Inflate(Resource.Layout.fragment_filter_by_beginTime, container, false);
            return root;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Saved state takes precedence over the creation arguments, so after re-creation the
            // values written in OnSaveInstanceState are used.
            if (savedInstanceState != null)
            {
                _selected = savedInstanceState.GetInt(EXTRA_SELECTED);
                _items = savedInstanceState.GetStringArray(EXTRA_ITEMS);
            }
            else
            {
                _selected = base.Arguments.GetInt(EXTRA_SELECTED);
                _items = base.Arguments.GetStringArray(EXTRA_ITEMS);
            }

            _adapter = new BeginDateFilterAdapter(this.Activity, _items, _selected);
            _list = View.FindViewById<ListView>(Resource.Id.fragment_filter_by_begintime_list);
            _list.Adapter = _adapter;
            // param.Id comes from GetItemId, which returns the row position, so tapping the third
            // row reports 2.
            _list.ItemClick += (a, param) =>
                {
                    ((this.Activity as IFilterableByBeginDate)).OnFilterChanged((int)param.Id);
                };

            _cancelBtn = View.FindViewById<Button>(Resource.Id.fragment_filter_by_beginTime_cancel);
            _cancelBtn.Click += (a, param) =>
                {
                    ((this.Activity as IFilterableByBeginDate)).OnFilterCanceled();
                };
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt(EXTRA_SELECTED, _selected);
            outState.PutStringArray(EXTRA_ITEMS, _items);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Rejecting other hosts here lets the click handlers cast this.Activity to
            // IFilterableByBeginDate.
            if (!(context is IFilterableByBeginDate)) throw new System.NotImplementedException();
        }
    }

    public class BeginDateFilterAdapter : BaseAdapter<string>
    {
        protected string[] _items;
        protected Android.App.Activity _context;
        /// <summary>
        /// Row index whose radio button is checked, compared directly with the row position in
        /// GetView.
        /// </summary>
        protected long _default;

        public BeginDateFilterAdapter(Android.App.Activity context, string[] items, long defaultItem) 
        {
            _context = context;
            _items = items; 
            _default = defaultItem;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            string item = _items[position];
            View view = convertView;
            // A recycled row from convertView keeps the previous row's text, check state and
            // background, so each of them is set again below on every call.
            if (view == null) view = _context.LayoutInflater.Inflate(Resource.Layout.listitem_filter_by_betType, null);
            view.FindViewById<TextView>(Resource.Id.listitem_filter_content).SetText(item, TextView.BufferType.Normal);
            // Only the row at the default index is checked; with a default of 1, only the second
            // row shows a checked radio button.
            view.FindViewById<RadioButton>(Resource.Id.listitem_filter_radiobtn_status).Checked = position == _default;

            // For list alternate background
            if (position % 2 != 0)
                view.SetBackgroundResource(Resource.Drawable.odd_bet_list_drawer);
            else
                view.SetBackgroundResource(Resource.Drawable.even_bet_list_drawer);

            return view;
        }

        #region BaseAdapter<string> Members

        public override long GetItemId(int position)
        {
            // The id equals the position, which is what the fragment's click handler passes on as
            // the selected index.
            return position;
        }

        public override string this[int position]
        {
            get { return _items[position]; }
        }

        #endregion

        public override int Count
        {
            // LINQ Count() on the array, giving its length.
            get { return _items.Count(); }
        }
    }
}
