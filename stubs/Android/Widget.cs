// Stand-in for Mono.Android's Android.Widget types that the app calls: text views, buttons, images,
// layouts, progress bars, number pickers, toasts, list views with their adapters (rows are built
// from the adapter whenever the screen or the host needs them) and filters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public class TextView : View
    {
        private string text = "";

        public TextView(Context context)
            : base(context)
        {
        }

        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

        // As on a device, every change of the text, typed or set by code, reaches the watchers.
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value ?? "";
                EventHandler<Android.Text.AfterTextChangedEventArgs> handler = AfterTextChanged;
                if (handler != null)
                {
                    handler(this, new Android.Text.AfterTextChangedEventArgs());
                }
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get { return new CharSequence(text); }
            set { Text = value == null ? "" : value.ToString(); }
        }

        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }

        public Android.Text.InputTypes InputType { get; set; }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetText(int resid)
        {
            Text = Context.GetString(resid);
        }

        /// <summary>
        /// This and the next two setters change nothing in this stub; on a device they set the text
        /// colour, the line limit and single-line mode.
        /// </summary>
        public void SetTextColor(Android.Graphics.Color color)
        {
        }

        public void SetMaxLines(int maxlines)
        {
        }

        public void SetSingleLine(bool singleLine)
        {
        }

        public enum BufferType
        {
            Normal = 0
        }
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context)
            : base(context)
        {
        }

        public bool Checked { get; set; }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context)
            : base(context)
        {
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        // The drawable is only recorded: no image is drawn here.
        internal int ImageResource { get; private set; }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context)
            : base(context)
        {
            Max = 100;
        }

        public bool Indeterminate { get; set; }

        public int Max { get; set; }

        public int Progress { get; set; }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public FrameLayout(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context)
            : base(context)
        {
        }

        public ScrollView(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ScrollView(Context context, Android.Util.IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }
    }

    public class NumberPicker : LinearLayout
    {
        private int value;
        private string[] displayedValues;

        public NumberPicker(Context context)
            : base(context)
        {
        }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        // Set by code the value only moves into range; the listener hears only the user's changes.
        public int Value
        {
            get { return Math.Min(Math.Max(value, MinValue), Math.Max(MinValue, MaxValue)); }
            set { this.value = value; }
        }

        public void SetDisplayedValues(string[] displayedValues)
        {
            this.displayedValues = displayedValues;
        }

        internal string DisplayedValue
        {
            get
            {
                int index = Value - MinValue;
                return displayedValues != null && index >= 0 && index < displayedValues.Length ? displayedValues[index] : null;
            }
        }

        internal void Pick(int newValue)
        {
            int oldValue = Value;
            Value = newValue;
            EventHandler<ValueChangeEventArgs> handler = ValueChanged;
            if (Value != oldValue && handler != null)
            {
                handler(this, new ValueChangeEventArgs(oldValue, Value));
            }
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(int oldVal, int newVal)
            {
                OldVal = oldVal;
                NewVal = newVal;
            }

            public int OldVal { get; private set; }

            public int NewVal { get; private set; }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    // A shown toast is recorded; the screen shows it for as long as it would stay on a device.
    public class Toast : Java.Lang.Object
    {
        private readonly string text;
        private readonly ToastLength duration;

        private Toast(string text, ToastLength duration)
        {
            this.text = text;
            this.duration = duration;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text, duration);
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return new Toast(context.GetString(resId), duration);
        }

        public void Show()
        {
            Device.ShowToast(text, duration);
        }
    }

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }

        bool HasStableIds { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public interface IExpandableListAdapter : Android.Runtime.IJavaObject
    {
        int GroupCount { get; }

        bool HasStableIds { get; }

        Java.Lang.Object GetChild(int groupPosition, int childPosition);

        long GetChildId(int groupPosition, int childPosition);

        int GetChildrenCount(int groupPosition);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        Java.Lang.Object GetGroup(int groupPosition);

        long GetGroupId(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    // Rows are asked for afresh each time they are needed, so a data change needs no notice.
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public virtual bool HasStableIds
        {
            get { return false; }
        }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return JavaValue.Wrap(this[position]);
        }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public BaseExpandableListAdapter()
        {
        }

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract int GetChildrenCount(int groupPosition);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        /// <summary>
        /// Does nothing here; expandable rows are rebuilt from the adapter on every Rows call.
        /// Android's tells registered observers.
        /// </summary>
        public void NotifyDataSetChanged()
        {
        }
    }

    // Each row is the given layout with the item's text in it (the layout's root TextView, or its
    // Android.Resource.Id.Text1).
    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly Context context;
        private readonly int resource;
        private readonly IList<T> objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            resource = textViewResourceId;
            this.objects = objects;
        }

        public override int Count
        {
            get { return objects.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return JavaValue.Wrap(objects[position]);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? new LayoutInflater(context).Inflate(resource, parent, false);
            // Android's ArrayAdapter with no field id needs the root itself to be a TextView. This
            // stub also accepts a non-TextView root holding Text1.
            TextView textView = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (textView == null)
            {
                throw new InvalidOperationException("ArrayAdapter needs a TextView as the row layout's root or with Android.Resource.Id.Text1.");
            }
            textView.Text = Convert.ToString(objects[position]);
            return view;
        }

        /// <summary>
        /// The drop-down layout is ignored in this stub. Android inflates it for the spinner's open
        /// list.
        /// </summary>
        public void SetDropDownViewResource(int resource)
        {
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context)
            : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        // As on a device, a list's children come from its adapter only.
        public override void AddView(View child)
        {
            throw new NotSupportedException("AddView(View) is not supported in AdapterView.");
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal void RaiseItemClick(int position, long id)
        {
            EventHandler<ItemClickEventArgs> handler = ItemClick;
            // Android's performItemClick just returns false when no listener is set. Here a click
            // nobody hears throws.
            if (handler == null)
            {
                throw new InvalidOperationException("Nothing listens to item clicks on this list.");
            }
            handler(this, new ItemClickEventArgs(position, id));
        }

        internal void RaiseItemSelected(int position, long id)
        {
            EventHandler<ItemSelectedEventArgs> handler = ItemSelected;
            if (handler != null)
            {
                handler(this, new ItemSelectedEventArgs(position, id));
            }
        }

        // The rows one adapter gives, built anew.
        internal static List<ListRow> AdapterRows(AdapterView list, IAdapter adapter, Action<int> click)
        {
            List<ListRow> rows = new List<ListRow>();
            int count = adapter == null ? 0 : adapter.Count;
            for (int i = 0; i < count; i++)
            {
                int position = i;
                View row = adapter.GetView(position, null, list);
                rows.Add(new ListRow("row " + position, row, () => click(position)));
            }
            return rows;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position, long id)
            {
                Position = position;
                Id = id;
            }

            public int Position { get; private set; }

            public long Id { get; private set; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position, long id)
            {
                Position = position;
                Id = id;
            }

            public int Position { get; private set; }

            public long Id { get; private set; }
        }
    }

    public abstract class AdapterView<T> : AdapterView
        where T : class, IAdapter
    {
        protected AdapterView(Context context)
            : base(context)
        {
        }

        public abstract T Adapter { get; set; }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        internal readonly HashSet<int> checkedPositions = new HashSet<int>();
        private IListAdapter adapter;

        protected AbsListView(Context context)
            : base(context)
        {
        }

        public override IListAdapter Adapter
        {
            get { return adapter; }
            set { adapter = value; }
        }

        /// <summary>
        /// Android ignores this when the list's choice mode is none, and in single-choice mode
        /// clears the previous check. This stub has no choice mode and always records the position.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (value)
            {
                checkedPositions.Add(position);
            }
            else
            {
                checkedPositions.Remove(position);
            }
        }

        /// <summary>
        /// The listener is dropped. Rows here are always built with a null convertView, so no view
        /// ever reaches a scrap heap.
        /// </summary>
        public void SetRecyclerListener(IRecyclerListener listener)
        {
        }

        public interface IRecyclerListener : Android.Runtime.IJavaObject
        {
            void OnMovedToScrapHeap(View view);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context)
            : base(context)
        {
        }

        public bool ItemsCanFocus { get; set; }

        internal override IList<ListRow> Rows()
        {
            return AdapterRows(this, Adapter, position => RaiseItemClick(position, Adapter.GetItemId(position)));
        }
    }

    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        private ISpinnerAdapter adapter;

        public Spinner(Context context)
            : base(context)
        {
        }

        internal int SelectedPosition { get; private set; }

        // As on a device, a spinner with items reports its first selection once it is laid out.
        public override ISpinnerAdapter Adapter
        {
            get
            {
                return adapter;
            }
            set
            {
                adapter = value;
                SelectedPosition = value != null && value.Count > 0 ? 0 : -1;
                if (SelectedPosition >= 0)
                {
                    UiQueue.Post(() =>
                    {
                        if (adapter == value && SelectedPosition >= 0 && SelectedPosition < value.Count)
                        {
                            Select(SelectedPosition, true);
                        }
                    });
                }
            }
        }

        internal void Select(int position, bool always)
        {
            if (adapter == null || position < 0 || position >= adapter.Count)
            {
                throw new ArgumentOutOfRangeException("position", "The spinner has no item " + position + ".");
            }
            bool changed = position != SelectedPosition;
            SelectedPosition = position;
            if (changed || always)
            {
                RaiseItemSelected(position, adapter.GetItemId(position));
            }
        }

        // The screen shows only the selected item; the host can pick any of them.
        internal override IList<ListRow> Rows()
        {
            List<ListRow> rows = new List<ListRow>();
            if (adapter != null && SelectedPosition >= 0 && SelectedPosition < adapter.Count)
            {
                int position = SelectedPosition;
                rows.Add(new ListRow("selected " + position + " of " + adapter.Count, adapter.GetView(position, null, this), () => Select(position, false)));
            }
            return rows;
        }
    }

    public class ExpandableListView : ListView
    {
        private readonly HashSet<int> expanded = new HashSet<int>();
        private IExpandableListAdapter expandableAdapter;

        public ExpandableListView(Context context)
            : base(context)
        {
        }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public event EventHandler<GroupClickEventArgs> GroupClick;

        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            expandableAdapter = adapter;
        }

        public bool ExpandGroup(int groupPos)
        {
            if (!expanded.Add(groupPos))
            {
                return false;
            }
            EventHandler<GroupExpandEventArgs> handler = GroupExpand;
            if (handler != null)
            {
                handler(this, new GroupExpandEventArgs(groupPos));
            }
            return true;
        }

        public bool CollapseGroup(int groupPos)
        {
            if (!expanded.Remove(groupPos))
            {
                return false;
            }
            EventHandler<GroupCollapseEventArgs> handler = GroupCollapse;
            if (handler != null)
            {
                handler(this, new GroupCollapseEventArgs(groupPos));
            }
            return true;
        }

        public bool IsGroupExpanded(int groupPosition)
        {
            return expanded.Contains(groupPosition);
        }

        /// <summary>
        /// Android selects the child and returns false when it cannot. This stub selects nothing
        /// and always returns true.
        /// </summary>
        public bool SetSelectedChild(int groupPosition, int childPosition, bool shouldExpandGroup)
        {
            if (shouldExpandGroup)
            {
                ExpandGroup(groupPosition);
            }
            return true;
        }

        public void SetSelectedGroup(int groupPosition)
        {
        }

        // A group click the app does not handle (no listener, or Handled set false) opens or
        // closes the group, as on a device.
        internal void ClickGroup(int groupPosition)
        {
            CheckGroup(groupPosition);
            EventHandler<GroupClickEventArgs> handler = GroupClick;
            if (handler != null)
            {
                GroupClickEventArgs args = new GroupClickEventArgs(groupPosition, expandableAdapter.GetGroupId(groupPosition));
                handler(this, args);
                if (args.Handled)
                {
                    return;
                }
            }
            if (IsGroupExpanded(groupPosition))
            {
                CollapseGroup(groupPosition);
            }
            else
            {
                ExpandGroup(groupPosition);
            }
        }

        internal void ClickChild(int groupPosition, int childPosition)
        {
            CheckGroup(groupPosition);
            if (!IsGroupExpanded(groupPosition))
            {
                throw new InvalidOperationException("Group " + groupPosition + " is collapsed: its children are not on the screen.");
            }
            if (childPosition < 0 || childPosition >= expandableAdapter.GetChildrenCount(groupPosition))
            {
                throw new ArgumentOutOfRangeException("childPosition", "Group " + groupPosition + " has no child " + childPosition + ".");
            }
            EventHandler<ChildClickEventArgs> handler = ChildClick;
            // Android returns false from a child click with no listener; here it throws.
            if (handler == null)
            {
                throw new InvalidOperationException("Nothing listens to child clicks on this list.");
            }
            handler(this, new ChildClickEventArgs(groupPosition, childPosition, expandableAdapter.GetChildId(groupPosition, childPosition)));
        }

        private void CheckGroup(int groupPosition)
        {
            if (expandableAdapter == null || groupPosition < 0 || groupPosition >= expandableAdapter.GroupCount)
            {
                throw new ArgumentOutOfRangeException("groupPosition", "The list has no group " + groupPosition + ".");
            }
        }

        internal override IList<ListRow> Rows()
        {
            List<ListRow> rows = new List<ListRow>();
            int groups = expandableAdapter == null ? 0 : expandableAdapter.GroupCount;
            for (int g = 0; g < groups; g++)
            {
                int group = g;
                bool isExpanded = IsGroupExpanded(group);
                View groupView = expandableAdapter.GetGroupView(group, isExpanded, null, this);
                rows.Add(new ListRow("group " + group + (isExpanded ? " (expanded)" : ""), groupView, () => ClickGroup(group)));
                if (!isExpanded)
                {
                    continue;
                }
                int children = expandableAdapter.GetChildrenCount(group);
                for (int c = 0; c < children; c++)
                {
                    int child = c;
                    View childView = expandableAdapter.GetChildView(group, child, child == children - 1, null, this);
                    rows.Add(new ListRow("child " + group + "." + child, childView, () => ClickChild(group, child)));
                }
            }
            return rows;
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(int groupPosition, int childPosition, long id)
            {
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
                Id = id;
                Handled = true;
            }

            public int GroupPosition { get; private set; }

            public int ChildPosition { get; private set; }

            public long Id { get; private set; }

            public bool Handled { get; set; }
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(int groupPosition, long id)
            {
                GroupPosition = groupPosition;
                Id = id;
                Handled = true;
            }

            public int GroupPosition { get; private set; }

            public long Id { get; private set; }

            public bool Handled { get; set; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int groupPosition)
            {
                GroupPosition = groupPosition;
            }

            public int GroupPosition { get; private set; }
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition)
            {
                GroupPosition = groupPosition;
            }

            public int GroupPosition { get; private set; }
        }
    }

    public interface IFilterable : Android.Runtime.IJavaObject
    {
        Filter Filter { get; }
    }

    // InvokeFilter runs PerformFiltering on a worker and PublishResults on the UI queue.
    public abstract class Filter : Java.Lang.Object
    {
        public Filter()
        {
        }

        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

        public void InvokeFilter(string constraint)
        {
            Java.Lang.ICharSequence text = constraint == null ? null : new CharSequence(constraint);
            // Every call is filtered and published. Android drops a request still waiting when a
            // newer one arrives.
            Device.RunInBackground(() =>
            {
                FilterResults results = PerformFiltering(text);
                UiQueue.Post(() => PublishResults(text, results));
            });
        }

        protected class FilterResults : Java.Lang.Object
        {
            public FilterResults()
            {
            }

            public int Count { get; set; }

            public Java.Lang.Object Values { get; set; }
        }
    }
}
