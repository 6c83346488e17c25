// Stand-in for Mono.Android's Android.Views, Android.Views.Animations, Android.Animation,
// Android.Graphics, Android.Util, Android.Text and Android.Webkit types that the app calls, and the
// framework's own resource constants (Android.Resource). Views form a plain tree; animations do
// nothing but keep their final values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using AndroidStandIn;

namespace Android
{
    // The framework's own resources (android.R) that the app names.
    public sealed class Resource
    {
        public sealed class Color
        {
            public const int HoloBlueLight = 17170450;
            public const int HoloBlueDark = 17170451;
            public const int HoloRedLight = 17170454;
            public const int HoloOrangeLight = 17170456;
        }

        public sealed class Id
        {
            public const int Text1 = 16908308;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }

        public sealed class String
        {
            public const int Cancel = 17039360;
        }
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Start = 8388611
    }

    public enum TextAlignment
    {
        Center = 4
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80
    }

    public class View : Java.Lang.Object
    {
        internal const int NoId = -1;

        internal ViewGroup parent;

        // How the screen names a view the stand-in builds itself (a dialog's title or buttons).
        internal string standInName;

        internal int backgroundResource;

        private EventHandler click;

        public View(Context context)
        {
            Context = context;
            Id = NoId;
            Enabled = true;
            Alpha = 1f;
        }

        public View(Context context, Android.Util.IAttributeSet attrs)
            : this(context)
        {
        }

        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr)
            : this(context)
        {
        }

        internal Context Context { get; private set; }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; }

        public bool Clickable { get; set; }

        public bool Selected { get; set; }

        public Java.Lang.Object Tag { get; set; }

        internal float Alpha { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public Android.Views.Animations.Animation Animation { get; set; }

        // Setting a click listener makes a view clickable, as on a device.
        public event EventHandler Click
        {
            add
            {
                Clickable = true;
                click += value;
            }
            remove
            {
                click -= value;
            }
        }

        internal bool HasClickHandler
        {
            get { return click != null; }
        }

        public ViewPropertyAnimator Animate()
        {
            return new ViewPropertyAnimator(this);
        }

        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        // The rows a list shows, built from its adapter; null for a view that is no list.
        internal virtual IList<ListRow> Rows()
        {
            return null;
        }

        public bool PerformClick()
        {
            EventHandler handler = click;
            if (handler == null)
            {
                return false;
            }
            handler(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// The color is dropped here and only the remembered background resource is reset to 0,
        /// whereas Android paints the view with the given color.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color)
        {
            backgroundResource = 0;
        }

        public void SetBackgroundResource(int resid)
        {
            backgroundResource = resid;
        }

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        protected virtual float TopFadingEdgeStrength
        {
            get { return 0f; }
        }

        protected virtual float BottomFadingEdgeStrength
        {
            get { return 0f; }
        }
    }

    public abstract class ViewGroup : View
    {
        internal readonly List<View> children = new List<View>();

        protected ViewGroup(Context context)
            : base(context)
        {
        }

        protected ViewGroup(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public virtual void AddView(View child)
        {
            if (child.parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. Remove it from its parent first.");
            }
            children.Add(child);
            child.parent = this;
        }

        internal void RemoveChild(View child)
        {
            if (children.Remove(child))
            {
                child.parent = null;
            }
        }

        public void RemoveAllViews()
        {
            RemoveAllChildren();
        }

        internal void RemoveAllChildren()
        {
            foreach (View child in children)
            {
                child.parent = null;
            }
            children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (View child in children)
            {
                View found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        internal Context Context { get; private set; }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return Inflater.Inflate(Context, resource, root, attachToRoot);
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context context;

        internal MenuInflater(Context context)
        {
            this.context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            Inflater.InflateMenu(context, menuRes, (Menu)menu);
        }
    }

    public interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        View ActionView { get; }

        bool IsEnabled { get; }

        int ItemId { get; }

        IMenuItem SetActionView(int resId);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetIcon(int iconRes);

        IMenuItem SetVisible(bool visible);
    }

    public class Window : Java.Lang.Object
    {
        internal Window()
        {
        }

        internal WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }
    }

    public class ViewConfiguration : Java.Lang.Object
    {
        private ViewConfiguration()
        {
        }

        public static ViewConfiguration Get(Context context)
        {
            return new ViewConfiguration();
        }

        /// <summary>
        /// Always false in this stub, while on a device it tells whether the hardware has a
        /// permanent menu key.
        /// </summary>
        public bool HasPermanentMenuKey
        {
            get { return false; }
        }
    }

    // Nothing moves here: each change takes its final value at once.
    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        public ViewPropertyAnimator Alpha(float value)
        {
            view.Alpha = value;
            return this;
        }

        public ViewPropertyAnimator SetDuration(long duration)
        {
            return this;
        }

        public void Start()
        {
        }

        public void Cancel()
        {
        }
    }
}

namespace Android.Views.Animations
{
    // A loaded animation is only remembered by the view that starts it; it never runs or ends.
    public class Animation : Java.Lang.Object
    {
        internal Animation(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; private set; }

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; private set; }
        }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            return new Animation(id);
        }
    }
}

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public virtual void Start()
        {
        }
    }

    public enum ValueAnimatorRepeatMode
    {
        Reverse = 2
    }

    public class ValueAnimator : Animator
    {
        public int RepeatCount { get; set; }

        public ValueAnimatorRepeatMode RepeatMode { get; set; }

        public ValueAnimator SetDuration(long duration)
        {
            return this;
        }
    }

    // Start sets the property to its end value at once; a repeating animation leaves it as it is.
    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object target;
        private string propertyName;
        private float[] values;

        private ObjectAnimator()
        {
        }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            return new ObjectAnimator { target = target, propertyName = propertyName, values = values };
        }

        public override void Start()
        {
            Android.Views.View view = target as Android.Views.View;
            if (RepeatCount == 0 && view != null && propertyName == "alpha" && values.Length > 0)
            {
                view.Alpha = values[values.Length - 1];
            }
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        /// <summary>
        /// Takes only "#RRGGBB" and "#AARRGGBB", and the six-digit form gets full alpha, so
        /// "#336699" becomes 0xFF336699. Android also accepts color names such as "red" and "gray",
        /// which throw here.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            string hex = colorString == null ? "" : colorString.Trim();
            uint value;
            if (hex.StartsWith("#", StringComparison.Ordinal)
                && (hex.Length == 7 || hex.Length == 9)
                && uint.TryParse(hex.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return new Color(hex.Length == 7 ? (int)(value | 0xFF000000) : (int)value);
            }
            throw new ArgumentException("Unknown color: " + colorString);
        }

        public int ToArgb()
        {
            return argb;
        }

        public override string ToString()
        {
            return "#" + ((uint)argb).ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
    }

    public enum DisplayMetricsDensity
    {
        Xxhigh = 480
    }

    public class TypedValue : Java.Lang.Object
    {
        public TypedValue()
        {
        }

        public int Data { get; set; }
    }

    // One fixed screen: 1080 x 1920 pixels at 480 dpi.
    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetricsDensity DensityDpi
        {
            get { return DisplayMetricsDensity.Xxhigh; }
        }

        public int HeightPixels
        {
            get { return 1920; }
        }

        public int WidthPixels
        {
            get { return 1080; }
        }
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    [Flags]
    public enum InputTypes
    {
        TextVariationEmailAddress = 0x20
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            private static readonly TruncateAt end = new TruncateAt();

            private TruncateAt()
            {
            }

            public static TruncateAt End
            {
                get { return end; }
            }
        }
    }

    // Html.FromHtml keeps the text and drops the markup: line breaks stay, tags go.
    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            string text = Regex.Replace(source ?? "", @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            return new CharSequence(WebUtility.HtmlDecode(text));
        }
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context)
            : base(context)
        {
        }

        // The page last loaded, kept as given.
        internal string Data { get; private set; }

        /// <summary>
        /// Only the data is kept here, and the base URL, MIME type, encoding and history URL are
        /// ignored. Nothing is rendered, unlike Android, which loads and shows the page.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Data = data;
        }
    }
}
