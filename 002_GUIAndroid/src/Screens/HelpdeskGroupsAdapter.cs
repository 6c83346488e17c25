/*
 * Binds a list of helpdesk message groups to the platform's one-line list rows, one row per group.
 * Each row shows the group's Name, and the row's item id is the group's Id.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Screens
{
	public class HelpdeskGroupsAdapter : BaseAdapter<HelpdeskMessageGroup>
	{
		List<HelpdeskMessageGroup> mItems;
		Activity mContext;

		public HelpdeskGroupsAdapter(Activity context, List<HelpdeskMessageGroup> items)
		{
			mContext = context;
			mItems = items;
		}

		public override long GetItemId(int position)
		{
			// On a List, ElementAt indexes directly and throws for a position outside 0..Count-1.
			return mItems.ElementAt(position).Id;
		}
		public override HelpdeskMessageGroup this[int position]
		{
			get { return mItems.ElementAt(position); }
		}
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			HelpdeskMessageGroup item = mItems.ElementAt(position);
			View view = convertView;
			// A recycled row is reused and only its text is replaced. A new row is inflated only
			// when none is supplied.
			if (view == null)
				view = mContext.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
			view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Name;
			return view;
		}
		public override int Count
		{
			get { return mItems.Count; }
		}
	}
}
