/*
 * ScrollView subclass that raises ScrollChanged after the base class has handled each
 * scroll-position change, passing the new and old offsets. It also reports zero top and bottom
 * fading-edge strength on platform versions before Honeycomb while fadingEdge is true.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace GUIAndroid
{
    /// <summary>
    /// A ScrollView that allows an observer to be notified
    /// when it scrolls.
    /// </summary>
    public class NotifyingScrollView : ScrollView
    {
        /// <summary>
        /// While true, fading edges are hidden on versions before Honeycomb. Honeycomb and later
        /// always use the base strengths.
        /// </summary>
        private bool fadingEdge = true;
        public delegate void OnScrollChangedHandler(ScrollView who, int l, int t, int oldl, int oldt);
        public event OnScrollChangedHandler ScrollChanged;

        public NotifyingScrollView(Context context)
            : base(context)
        {
        }

        public NotifyingScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public NotifyingScrollView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            // The base call comes first so listeners see the view already at its new scroll
            // offset.
            base.OnScrollChanged(l, t, oldl, oldt);

            if (ScrollChanged != null)
            {
                ScrollChanged(this, l, t, oldl, oldt);
            }
        }

        protected override float TopFadingEdgeStrength
        {
            get {
                // Example: with fadingEdge true on an SDK below Honeycomb both tests fail and the
                // strength is 0. On Honeycomb or later the base value is returned.
                if (!fadingEdge || (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Honeycomb) 
                {
                    return base.TopFadingEdgeStrength;
                }
                else
                {
                    return 0;
                }
            }
        }

        protected override float BottomFadingEdgeStrength
        {
            get
            {
                if (!fadingEdge || (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Honeycomb)
                {
                    return base.BottomFadingEdgeStrength;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
