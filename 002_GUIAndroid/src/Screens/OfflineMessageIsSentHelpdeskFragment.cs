/*
 * Shows the confirmation screen after an offline helpdesk message has been sent; its OK button
 * closes the host activity with a slide animation.
 */
using System;
using System.Net.Http;

using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;

using Core;
using Core.BL;
using Core.DL;
using Core.BL.Managers;
using Core.CoreUtils;

using GUIAndroid.Helpers;



namespace GUIAndroid.Screens
{
    public class OfflineMessageIsSentHelpdeskFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            var view = inflater.Inflate(Resource.Layout.OfflineHelpdeskMessageSentLayout, container, false);

            var btnOk = view.FindViewById<Button>(Resource.Id.btnOk);            
            btnOk.Click += OnButtonOkPressed;

            return view;
        }

        /// <summary>
        /// Finishes the whole host activity, not just this fragment. The transition applied right
        /// after Finish slides the returning screen in from the left and this one out to the right.
        /// </summary>
        private void OnButtonOkPressed(object sender, EventArgs e)
        {
            this.Activity.Finish();
            this.Activity.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }
    }
}
