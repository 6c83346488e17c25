/*
 * Shows a multi-select list of bet-type groups and reports the chosen ids to the hosting activity,
 * which must implement IFilterableByBetTypes. The groups dictionary is binary-serialized into a
 * byte array so it can be stored in the arguments and saved-state Bundles, while the selected ids
 * travel as a long array. OnCreateView restores both, preferring saved state, and seeds
 * VisualGroupsAdapter with the selected ids. The apply button sends the adapter's checked ids, a
 * direct row tap sends only that row's id, and cancel calls OnFilterCanceled. Two options-menu
 * items call the adapter's select-all and deselect-all methods and are hidden while the host's
 * drawer is open.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using System.Collections.Generic;
using Core.BL;
using System.Diagnostics;
using Core;

namespace GUIAndroid.Screens
{
    public class FilterByBetTypeFragment : Android.Support.V4.App.Fragment
    {
        private ListView _list;
        private VisualGroupsAdapter _adapter;
        /// <summary>
        /// Kept after OnCreateView so OnSaveInstanceState can serialize the same groups again.
        /// </summary>
        private Dictionary<VisualGroup, long> _items;
        private Button _cancelBtn;
        private Button _applyBtn;
        private IMenuItem menu_select_all;
        private IMenuItem menu_unselect_all;
        /// <summary>
        /// Selection read in OnCreateView; it is saved as-is only while no adapter exists, after
        /// which the adapter's checked ids are saved instead.
        /// </summary>
        private long[] _selectedItems;

        protected const string EXTRA_ITEMS = "ITEMS";
        protected const string EXTRA_SELECTED = "SELECTED";

        /// <summary>
        /// Gets instance of the FilterByBetTypeFragment with defined arguments
        /// </summary>
        /// <param name="vGroups">Items that should be present on filter list</param>
        /// <param name="selectedItems">Ids of items that should be selected</param>
        public static FilterByBetTypeFragment NewInstance(Dictionary<VisualGroup, long> vGroups, long[] selectedItems)
        {
            var frag = new FilterByBetTypeFragment { Arguments = new Bundle() };
            frag.Arguments.PutByteArray(EXTRA_ITEMS, Serializer.BinarySerializeObject(vGroups));
            frag.Arguments.PutLongArray(EXTRA_SELECTED, selectedItems);
            return frag;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutByteArray(EXTRA_ITEMS, Serializer.BinarySerializeObject(_items));
            // Before OnCreateView has built the adapter, the originally supplied selection is
            // saved unchanged, so it is not lost if state is saved early.
            outState.PutLongArray(EXTRA_SELECTED, _adapter != null ? _adapter.GetCheckedItemIds() : _selectedItems);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Needed for the framework to call OnCreateOptionsMenu and OnOptionsItemSelected on
            // this fragment.
            this.HasOptionsMenu = true;

            View root = inflater.Inflate(Resource.Layout.fragment_filter_by_betType, container, false);

            if (savedInstanceState != null)
            {
                _items = Serializer.BinaryDeserializeObject<Dictionary<VisualGroup, long>>(savedInstanceState.GetByteArray(EXTRA_ITEMS));
                _selectedItems = savedInstanceState.GetLongArray(EXTRA_SELECTED);
            }
            else
            {
                _items = Serializer.BinaryDeserializeObject<Dictionary<VisualGroup, long>>(base.Arguments.GetByteArray(EXTRA_ITEMS));
                _selectedItems = base.Arguments.GetLongArray(EXTRA_SELECTED);
            }

            _adapter = new VisualGroupsAdapter(this.Activity, _items);
            // A null selection leaves the adapter in the checked state it starts with.
            if (_selectedItems != null) _adapter.SetCheckedItemIds(_selectedItems);
            _list = root.FindViewById<ListView>(Resource.Id.frag_filter_bytype_list);
            _list.Adapter = _adapter;
            _list.ItemClick += (a, param) =>
                {
                    // A row id of long.MinValue sends an empty array; any other id sends a
                    // one-element array, e.g. id 7 gives { 7 }, regardless of the checked rows.
                    if (param.Id != long.MinValue) (this.Activity as IFilterableByBetTypes).OnFilterChanged(new long[] { param.Id });
                    else (this.Activity as IFilterableByBetTypes).OnFilterChanged(new long[] { });
                };

            _cancelBtn = root.FindViewById<Button>(Resource.Id.frag_filter_bytype_cancelbtn);
            _cancelBtn.Click += (a, param) =>
                {
                    (this.Activity as IFilterableByBetTypes).OnFilterCanceled();
                };

            _applyBtn = root.FindViewById<Button>(Resource.Id.frag_filter_bytype_applybtn);
            _applyBtn.Click += (a, param) =>
                {
                    (this.Activity as IFilterableByBetTypes).OnFilterChanged(_adapter.GetCheckedItemIds());
                };

            return root;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.filter_by_bettype_actions, menu);

            // Without an activity the menu is still inflated, but the two menu fields stay unset
            // and no drawer callbacks are registered.
            if (this.Activity != null)
            {
                menu_select_all = menu.FindItem(Resource.Id.menu_select_all);
                menu_unselect_all = menu.FindItem(Resource.Id.menu_unselect_all);

                (this.Activity as CommonFragmentScreen).DrawerOpened = new Action(() => 
                {
                    menu_unselect_all.SetVisible(false);
                    menu_select_all.SetVisible(false);

                });
                (this.Activity as CommonFragmentScreen).DrawerClosed = new Action(() =>
                {
                    menu_unselect_all.SetVisible(true);
                    menu_select_all.SetVisible(true);
                });
            }
            base.OnCreateOptionsMenu(menu, inflater);
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_select_all:
                    Core.Logging.Log("select_all");
                    _adapter.SelectAllItems();
                    // Redraws the visible rows so their check marks reflect the changed selection.
                    _adapter.NotifyDataSetChanged();
                    return true;
                case Resource.Id.menu_unselect_all:
                    Core.Logging.Log("unselect_all");
                    _adapter.DeselectAllItems();
                    _adapter.NotifyDataSetChanged();
                    return true;
                default:
                    // If we don't handle it, the system will try.
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Rejecting other hosts here lets the click handlers cast this.Activity to
            // IFilterableByBetTypes.
            if (!(context is IFilterableByBetTypes)) throw new System.NotImplementedException();
        }
    }
}
