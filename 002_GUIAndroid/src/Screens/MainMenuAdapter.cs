/*
 * Supplies an Android list with one row per menu dictionary entry, showing its icon and title.
 * Each position selects the entry at that index in the dictionary's enumeration, so id, item and
 * row all describe the same entry.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;

namespace GUIAndroid.Screens
{
	public class MainMenuAdapter : BaseAdapter
	{
		Dictionary<MenuItemId, IconMenuItem> mMap;
		Activity mContext;

        public MainMenuAdapter(Activity context, Dictionary<MenuItemId, IconMenuItem> items)
        {
            mContext = context;
            mMap = items;
        }

        public override long GetItemId(int position)
        {
            // The id is the entry's key cast to int, which lets HasStableIds report true.
            return (int)(mMap.ElementAt(position).Key);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return mMap.ElementAt(position).Value.Title;
        }

		public override int Count
		{
			get { return mMap.Count; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            var item = mMap.ElementAt(position);
			View view = convertView;
			// Only a missing recycled row is inflated; either way, this entry's image and title
			// are then set.
			if (view == null)
			{
				view = mContext.LayoutInflater.Inflate(Resource.Layout.MainMenuItemLayout, null);
			}

            view.FindViewById<ImageView>(Resource.Id.MenuItemImage).SetImageResource(item.Value.ImageResourceId);
            view.FindViewById<TextView>(Resource.Id.MenuItemTitle).Text = item.Value.Title;

			return view;
		}

		public override bool HasStableIds
		{
			get { return true; }
		}
	}
}
