using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The drawer menu: one group per entry of the dictionary, in its enumeration order, and one
    /// child per entry of that item's subItems. Group and child ids are the MenuItemId values, so
    /// the click handlers can cast them back. The dictionary is read on every call, so changes to
    /// it show after NotifyDataSetChanged.
    /// </summary>
    public class IconsMenuAdapter : BaseExpandableListAdapter
    {
        private readonly Activity context;
        private readonly Dictionary<MenuItemId, IconMenuItem> items;

        public IconsMenuAdapter(Activity context, Dictionary<MenuItemId, IconMenuItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override int GroupCount
        {
            get { return items.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return items.ElementAt(groupPosition).Value.Title;
        }

        public override long GetGroupId(int groupPosition)
        {
            return (long)items.ElementAt(groupPosition).Key;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return items.ElementAt(groupPosition).Value.subItems.Count;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return items.ElementAt(groupPosition).Value.subItems.ElementAt(childPosition).Value.Title;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return (long)items.ElementAt(groupPosition).Value.subItems.ElementAt(childPosition).Key;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            return BindItem(items.ElementAt(groupPosition).Value, convertView);
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            return BindItem(items.ElementAt(groupPosition).Value.subItems.ElementAt(childPosition).Value, convertView);
        }

        private View BindItem(IconMenuItem item, View convertView)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.MainMenuItemLayout, null);

            view.FindViewById<ImageView>(Resource.Id.MenuItemImage).SetImageResource(item.ImageResourceId);
            view.FindViewById<TextView>(Resource.Id.MenuItemTitle).Text = item.Title;

            return view;
        }
    }
}
