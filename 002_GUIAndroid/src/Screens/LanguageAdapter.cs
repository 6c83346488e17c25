/*
 * Fills a list with languages from a key-to-name dictionary. Each row shows the name as text and a
 * flag image whose drawable is found by the key. Rows are addressed only by position.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Linq;
using System;

namespace GUIAndroid.Screens
{
    public class LanguageAdapter : BaseAdapter
    {

        Activity context;
        Dictionary<string, string> items = new Dictionary<string, string>();
		string initial;

		public LanguageAdapter(Activity context, Dictionary<string, string> items, string initial) : base()
		{
			this.context = context;
			this.items = items;
			this.initial = initial;
		}
		//---------------------------------------------------

		//Dispose everything used in this view layout
		protected override void Dispose(bool disposing) 
		{
			base.Dispose (disposing);
		}

		//---------------------------------------------------
		public override int Count
		{
			get { return items.Count; }
		}
		//---------------------------------------------------

		public override Java.Lang.Object GetItem(int position)
		{
			// Items cannot be fetched through the adapter, so callers must map the position back
			// to their own dictionary.
			throw new NotSupportedException();
		}
		//---------------------------------------------------

		public override long GetItemId(int position)
		{
			return position;
		}
		//---------------------------------------------------
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView; // re-use an existing view, if one is available
			if (view == null) // otherwise create a new one
				view = context.LayoutInflater.Inflate(Resource.Layout.language_adapter, null);

            // ElementAt walks the dictionary in its enumeration order for every row. Positions
            // therefore follow that order.
            view.FindViewById<TextView>(Resource.Id.text).Text = items.ElementAt(position).Value;

            var imageView = view.FindViewById<ImageView>(Resource.Id.flag);
            // The drawable is looked up by the name "flag_" plus the key. GetIdentifier returns 0
            // when no drawable has that name.
            var drawId = context.Resources.GetIdentifier(string.Format("flag_{0}", items.ElementAt(position).Key), "drawable", context.PackageName);
            imageView.SetImageResource(drawId);

			return view;
		}
	}
};
