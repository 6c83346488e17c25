/*
 * Shows the available sport types as a checkable list and reports the user's choice to the host
 * activity through IFilterableBySportTypes. NewInstance clones the sport types, orders them by
 * Name, keys them by Id and stores them as bytes in the arguments bundle. OnCreateView reads them
 * back from the arguments on first creation, or from saved state after recreation. Apply sends
 * every checked Id, tapping a row sends only that row's Id, and cancel reports a cancelled filter.
 * The select-all and reset menu items are hidden while the host's drawer is open.
 */
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core;
using System;
using System.Collections.Generic;

namespace GUIAndroid.Screens
{
	public class FilterBySportTypeFragment : Fragment
	{
		protected const string EXTRA_ITEMS = "ITEMS";
		protected const string EXTRA_SELECTED = "SELECTED";
		private ListView _list;
		private SportTypesFilterAdapter _adapter;
		private Dictionary<long, SportType> _items;
		private Button _cancelButton;
		private Button _applyButton;
		private IMenuItem _resetItem;
		private IMenuItem _selectItem;

		public static FilterBySportTypeFragment NewInstance(SportType[] availableSportTypes, long[] checkedIds)
		{
			var f = new FilterBySportTypeFragment { Arguments = new Bundle() };
			// ToDictionary throws if two sport types share an Id. Cloning means the serialized
			// copy is built from new instances rather than the caller's objects.
			f.Arguments.PutByteArray(EXTRA_ITEMS, Serializer.BinarySerializeObject(availableSportTypes.Select(x=>(SportType)x.Clone()).OrderBy(x=>x.Name).ToDictionary(x => x.Id)));
			f.Arguments.PutLongArray(EXTRA_SELECTED, checkedIds);
			return f;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// The adapter's current checked Ids are saved, not the ones passed in, so a recreated
			// view keeps the user's unapplied selection.
			outState.PutByteArray(EXTRA_ITEMS,Serializer.BinarySerializeObject(_items));
			outState.PutLongArray(EXTRA_SELECTED,_adapter.GetCheckedItemIds());
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);
			// Without this flag, OnCreateOptionsMenu is not called for this fragment.
			HasOptionsMenu = true;
			view = inflater.Inflate(Resource.Layout.filter_by_sport_type_activity, container, false);

			Dictionary<long, SportType> items;
			long[] selected;
			// A null bundle means first creation, so the arguments are read. Otherwise the saved
			// state wins.
			if (savedInstanceState == null)
			{
				items = Serializer.BinaryDeserializeObject<Dictionary<long, SportType>>(Arguments.GetByteArray(EXTRA_ITEMS));
				selected = Arguments.GetLongArray(EXTRA_SELECTED);
			}
			else
			{
				items = Serializer.BinaryDeserializeObject<Dictionary<long, SportType>>(savedInstanceState.GetByteArray(EXTRA_ITEMS));
				selected = savedInstanceState.GetLongArray(EXTRA_SELECTED);
			}

			_items = items;
			_adapter = new SportTypesFilterAdapter(Activity, items);
			// When no array is present, the adapter keeps whatever checked state it starts with.
			if (selected != null)
				_adapter.SetCheckedItemIds(selected);
			_list = view.FindViewById<ListView>(Resource.Id.listView);
			_cancelButton = view.FindViewById<Button>(Resource.Id.button_cancel);
			_applyButton = view.FindViewById<Button>(Resource.Id.button_ok);

			_list.SetRecyclerListener(new SportTypesFilterAdapter.RecyclerListener());
			_cancelButton.Click += cancelButton_Click;
			_list.ItemClick += _list_ItemClick;
			_list.Adapter = _adapter;
			_applyButton.Click += applyButton_Click;
			return view;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.sport_types_filter_menu, menu);
			_resetItem = menu.FindItem(Resource.Id.action_reset_all);
			_selectItem = menu.FindItem(Resource.Id.action_select_all);
			// The drawer callbacks toggle the two menu items, so they must be assigned only after
			// the FindItem calls above.
			if (Activity != null)
			{
				(Activity as CommonFragmentScreen).DrawerOpened = DrawerOpened;
				(Activity as CommonFragmentScreen).DrawerClosed = DrawerClosed;
			}
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Both menu actions change the checked state and then call NotifyDataSetChanged,
				// so the visible checkboxes are redrawn.
				case Resource.Id.action_reset_all:
					Core.Logging.Log("Deselect all pressed");
					_adapter.DeselectAllItems();
					_adapter.NotifyDataSetChanged();
					break;
				case Resource.Id.action_select_all:
					Core.Logging.Log("Select all pressed");
					_adapter.SelectAllItems();
					_adapter.NotifyDataSetChanged();
					break;
				default:
					return base.OnOptionsItemSelected(item);
			}
			return true;
		}

		public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach(context);
			// This check lets the click handlers below cast Activity to IFilterableBySportTypes.
			if(!(context is IFilterableBySportTypes))
				throw new NotImplementedException();
		}

		/// <summary>
		/// A row tap applies a filter of just that row's Id and ignores the checkboxes.
		/// </summary>
		void _list_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			(Activity as IFilterableBySportTypes).OnFilterChanged(new[] { e.Id });
		}

		/// <summary>
		/// The filter is applied with every Id the adapter currently has checked.
		/// </summary>
		void applyButton_Click(object sender, EventArgs e)
		{
			(Activity as IFilterableBySportTypes).OnFilterChanged(_adapter.GetCheckedItemIds());
		}

		void cancelButton_Click(object sender, EventArgs e)
		{
			(Activity as IFilterableBySportTypes).OnFilterCanceled();
		}

		/// <summary>
		/// This callback relies on OnCreateOptionsMenu having run first, because that method
		/// assigns _resetItem and _selectItem.
		/// </summary>
		private void DrawerOpened()
		{
			_resetItem.SetVisible(false);
			_selectItem.SetVisible(false);
		}
		private void DrawerClosed()
		{
			_resetItem.SetVisible(true);
			_selectItem.SetVisible(true);
		}
	}
}
