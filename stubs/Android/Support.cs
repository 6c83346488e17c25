// Stand-in for the Android support libraries' types that the app calls: V4 fragments with their
// manager, transactions and back stack, ContextCompat, LocalBroadcastManager, DrawerLayout and
// SwipeRefreshLayout; V7 AppCompatActivity, AlertDialog, ActionBarDrawerToggle, Toolbar and
// RecyclerView; the design library's FloatingActionButton.
// Inside Android.Support.V4.* the name View can mean a namespace on a device, so each namespace
// here names Android.Views.View through an alias.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.V4.App
{
    using View = global::Android.Views.View;

    public class ActivityCompat
    {
        protected ActivityCompat()
        {
        }

        public interface IOnRequestPermissionsResultCallback : Android.Runtime.IJavaObject
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults);
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal FragmentState state;
        internal FragmentActivity host;
        internal FragmentManager manager;
        internal int containerId;
        internal string tag;
        private bool hasOptionsMenu;

        public Fragment()
        {
        }

        public FragmentActivity Activity
        {
            get { return host; }
        }

        public Context Context
        {
            get { return host; }
        }

        public Bundle Arguments { get; set; }

        public bool HasOptionsMenu
        {
            get
            {
                return hasOptionsMenu;
            }
            set
            {
                if (hasOptionsMenu != value)
                {
                    hasOptionsMenu = value;
                    if (manager != null && manager.added.Contains(this))
                    {
                        FragmentActivity activity = host;
                        UiQueue.Post(() => Device.Navigator.RebuildOptionsMenu(activity));
                    }
                }
            }
        }

        public Android.Content.Res.Resources Resources
        {
            get { return AttachedActivity.Resources; }
        }

        public View View { get; internal set; }

        private FragmentActivity AttachedActivity
        {
            get
            {
                if (host == null)
                {
                    throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to Activity");
                }
                return host;
            }
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public void StartActivity(Intent intent)
        {
            AttachedActivity.StartActivity(intent);
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        // Steps the fragment manager takes around the public callbacks; DialogFragment uses them.
        internal virtual void BeforeCreateView()
        {
        }

        internal virtual void AfterActivityCreated()
        {
        }

        internal virtual void AfterStart()
        {
        }

        internal virtual void BeforeDestroyView()
        {
        }
    }

    public class DialogFragment : Fragment
    {
        private Android.App.Dialog dialog;
        private bool cancelable = true;
        private bool removing;

        public DialogFragment()
        {
        }

        public bool Cancelable
        {
            get
            {
                return cancelable;
            }
            set
            {
                cancelable = value;
                if (dialog != null)
                {
                    dialog.cancelable = value;
                }
            }
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Android.App.Dialog(Activity);
        }

        public void Show(FragmentManager manager, string tag)
        {
            removing = false;
            FragmentTransaction transaction = manager.BeginTransaction();
            transaction.AddOp(0, this, tag);
            transaction.Commit();
        }

        public void Dismiss()
        {
            if (dialog != null)
            {
                dialog.Dismiss();
            }
            RemoveSelf();
        }

        private void RemoveSelf()
        {
            if (!removing && manager != null && manager.added.Contains(this))
            {
                removing = true;
                FragmentTransaction transaction = manager.BeginTransaction();
                transaction.RemoveOp(this);
                transaction.Commit();
            }
        }

        internal override void BeforeCreateView()
        {
            dialog = OnCreateDialog(null);
            dialog.cancelable = cancelable;
            dialog.dismissed = RemoveSelf;
        }

        internal override void AfterActivityCreated()
        {
            if (View != null)
            {
                dialog.SetContent(View);
            }
        }

        internal override void AfterStart()
        {
            dialog.Show();
        }

        internal override void BeforeDestroyView()
        {
            if (dialog != null)
            {
                Android.App.Dialog shown = dialog;
                dialog = null;
                shown.dismissed = null;
                shown.Dismiss();
            }
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager fragmentManager;

        public FragmentActivity()
        {
        }

        public FragmentManager SupportFragmentManager
        {
            get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); }
        }

        // Back pops the fragment back stack first, and finishes the activity when it is empty.
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        internal override void MoveFragments(ActivityState target)
        {
            SupportFragmentManager.MoveTo(target);
        }

        internal override void SaveFragments(Bundle outState)
        {
            // Each fragment writes into a fresh bundle that is then dropped, and fragments are
            // always created with a null saved state. The support library instead keeps fragment
            // state in the activity's bundle and hands it back on re-creation.
            SupportFragmentManager.SaveState();
        }

        internal override void DispatchCreateOptionsMenu(IMenu menu)
        {
            OnCreateOptionsMenu(menu);
            foreach (Fragment fragment in SupportFragmentManager.added.ToList())
            {
                if (fragment.HasOptionsMenu && fragment.state >= FragmentState.Created)
                {
                    fragment.OnCreateOptionsMenu(menu, MenuInflater);
                }
            }
        }

        internal override bool DispatchOptionsItemSelected(IMenuItem item)
        {
            if (OnOptionsItemSelected(item))
            {
                return true;
            }
            foreach (Fragment fragment in SupportFragmentManager.added.ToList())
            {
                if (fragment.HasOptionsMenu && fragment.state >= FragmentState.Created && fragment.OnOptionsItemSelected(item))
                {
                    return true;
                }
            }
            return false;
        }
    }

    // Transactions run on the UI queue after Commit, or at once through PopBackStackImmediate and
    // when the activity starts. Fragments follow their activity's state.
    public class FragmentManager : Java.Lang.Object
    {
        internal readonly List<Fragment> added = new List<Fragment>();
        private readonly List<Fragment> active = new List<Fragment>();
        private readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        private readonly FragmentActivity activity;
        private FragmentState current;
        private int nextIndex;

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public int BackStackEntryCount
        {
            get { return backStack.Count; }
        }

        public IList<Fragment> Fragments
        {
            get { return added.ToList(); }
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentById(int id)
        {
            return added.LastOrDefault(f => f.containerId == id || (f.View != null && f.View.Id == id))
                ?? active.LastOrDefault(f => f.containerId == id);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            if (tag == null)
            {
                return null;
            }
            return added.LastOrDefault(f => f.tag == tag) ?? active.LastOrDefault(f => f.tag == tag);
        }

        public bool PopBackStackImmediate()
        {
            ExecutePending();
            if (backStack.Count == 0)
            {
                return false;
            }
            FragmentTransaction transaction = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            Run(transaction, true);
            return true;
        }

        internal int Enqueue(FragmentTransaction transaction)
        {
            pending.Add(transaction);
            UiQueue.Post(ExecutePending);
            return transaction.addToBackStack ? nextIndex++ : -1;
        }

        internal bool HasPending
        {
            get { return pending.Count > 0 && current > FragmentState.Initial; }
        }

        internal void ExecutePending()
        {
            if (current == FragmentState.Initial && activity.state != ActivityState.Created)
            {
                return;
            }
            while (pending.Count > 0)
            {
                FragmentTransaction transaction = pending[0];
                pending.RemoveAt(0);
                Run(transaction, false);
                if (transaction.addToBackStack)
                {
                    backStack.Add(transaction);
                }
            }
        }

        private void Run(FragmentTransaction transaction, bool pop)
        {
            bool menuChanged = false;
            IEnumerable<FragmentOp> ops = pop ? transaction.ops.AsEnumerable().Reverse() : transaction.ops;
            foreach (FragmentOp op in ops)
            {
                menuChanged |= op.Fragment.HasOptionsMenu;
                if (!pop)
                {
                    if (op.Kind == FragmentOpKind.Replace)
                    {
                        op.Removed = added.Where(f => f.containerId == op.ContainerId && f != op.Fragment).ToList();
                        foreach (Fragment old in op.Removed)
                        {
                            menuChanged |= old.HasOptionsMenu;
                            Remove(old, transaction.addToBackStack);
                        }
                    }
                    if (op.Kind == FragmentOpKind.Remove)
                    {
                        Remove(op.Fragment, transaction.addToBackStack);
                    }
                    else if (!(op.Kind == FragmentOpKind.Replace && added.Contains(op.Fragment)))
                    {
                        Add(op.Fragment, op.ContainerId, op.Tag);
                    }
                }
                else
                {
                    if (op.Kind == FragmentOpKind.Remove)
                    {
                        Add(op.Fragment, op.Fragment.containerId, op.Fragment.tag);
                    }
                    else
                    {
                        Remove(op.Fragment, false);
                    }
                    foreach (Fragment old in op.Removed)
                    {
                        menuChanged |= old.HasOptionsMenu;
                        Add(old, old.containerId, old.tag);
                    }
                }
            }
            if (menuChanged)
            {
                Device.Navigator.RebuildOptionsMenu(activity);
            }
        }

        private void Add(Fragment fragment, int containerId, string tag)
        {
            if (added.Contains(fragment))
            {
                throw new InvalidOperationException("Fragment already added: " + fragment.GetType().Name);
            }
            fragment.containerId = containerId;
            fragment.tag = tag ?? fragment.tag;
            fragment.manager = this;
            added.Add(fragment);
            if (!active.Contains(fragment))
            {
                active.Add(fragment);
            }
            Move(fragment, current);
        }

        // A fragment kept for the back stack loses only its view; otherwise it goes entirely.
        private void Remove(Fragment fragment, bool keep)
        {
            added.Remove(fragment);
            Move(fragment, keep ? FragmentState.Created : FragmentState.Initial);
            if (!keep)
            {
                active.Remove(fragment);
            }
        }

        internal void MoveTo(ActivityState target)
        {
            switch (target)
            {
                case ActivityState.Created:
                    current = FragmentState.Created;
                    break;
                case ActivityState.Started:
                    current = FragmentState.Started;
                    ExecutePending();
                    break;
                case ActivityState.Resumed:
                    current = FragmentState.Resumed;
                    break;
                case ActivityState.Stopped:
                    current = FragmentState.ViewCreated;
                    break;
                default:
                    current = FragmentState.Initial;
                    break;
            }
            foreach (Fragment fragment in added.ToList())
            {
                Move(fragment, current);
            }
            if (current == FragmentState.Initial)
            {
                foreach (Fragment fragment in active.ToList())
                {
                    Move(fragment, FragmentState.Initial);
                }
                active.Clear();
                added.Clear();
                backStack.Clear();
                pending.Clear();
            }
        }

        internal void SaveState()
        {
            foreach (Fragment fragment in added.ToList())
            {
                fragment.OnSaveInstanceState(new Bundle());
            }
        }

        private void Move(Fragment f, FragmentState target)
        {
            if (f.state < FragmentState.Created && target >= FragmentState.Created)
            {
                f.host = activity;
                f.OnAttach(activity);
                f.state = FragmentState.Created;
                f.OnCreate(null);
            }
            if (f.state < FragmentState.ViewCreated && target >= FragmentState.ViewCreated)
            {
                ViewGroup container = null;
                if (f.containerId != 0)
                {
                    container = activity.FindViewById(f.containerId) as ViewGroup;
                    if (container == null)
                    {
                        throw new InvalidOperationException("No view found for id " + Device.Table.Describe(f.containerId) + " for fragment " + f.GetType().Name);
                    }
                }
                f.BeforeCreateView();
                View view = f.OnCreateView(activity.LayoutInflater, container, null);
                f.View = view;
                if (view != null)
                {
                    if (container != null)
                    {
                        container.AddView(view);
                    }
                    f.OnViewCreated(view, null);
                }
                f.state = FragmentState.ViewCreated;
                f.OnActivityCreated(null);
                f.AfterActivityCreated();
            }
            if (f.state < FragmentState.Started && target >= FragmentState.Started)
            {
                f.state = FragmentState.Started;
                f.OnStart();
                f.AfterStart();
            }
            if (f.state < FragmentState.Resumed && target >= FragmentState.Resumed)
            {
                f.state = FragmentState.Resumed;
                f.OnResume();
            }
            if (f.state >= FragmentState.Resumed && target < FragmentState.Resumed)
            {
                f.state = FragmentState.Started;
                f.OnPause();
            }
            if (f.state >= FragmentState.Started && target < FragmentState.Started)
            {
                f.state = FragmentState.ViewCreated;
                f.OnStop();
            }
            if (f.state >= FragmentState.ViewCreated && target < FragmentState.ViewCreated)
            {
                f.BeforeDestroyView();
                f.OnDestroyView();
                if (f.View != null && f.View.parent != null)
                {
                    f.View.parent.RemoveChild(f.View);
                }
                f.View = null;
                f.state = FragmentState.Created;
            }
            if (f.state >= FragmentState.Created && target < FragmentState.Created)
            {
                f.OnDestroy();
                f.OnDetach();
                f.state = FragmentState.Initial;
                f.host = null;
                f.manager = null;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal readonly List<FragmentOp> ops = new List<FragmentOp>();
        internal bool addToBackStack;
        private readonly FragmentManager manager;
        private bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is ignored here, whereas the support library keeps it on the back stack
            // entry so PopBackStack can return to it by name.
            addToBackStack = true;
            return this;
        }

        /// <summary>
        /// Nothing checks whether the activity state has already been saved, unlike the support
        /// library, which throws an IllegalStateException on a commit after OnSaveInstanceState.
        /// </summary>
        public int Commit()
        {
            if (committed)
            {
                throw new InvalidOperationException("Transaction already committed.");
            }
            committed = true;
            return manager.Enqueue(this);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            AddOp(containerViewId, fragment, tag);
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            return Replace(containerViewId, fragment, null);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(new FragmentOp(FragmentOpKind.Replace, fragment, containerViewId, tag));
            return this;
        }

        /// <summary>
        /// The animations are ignored and fragments change at once, whereas the support library
        /// plays them.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit)
        {
            return this;
        }

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
        {
            return this;
        }

        internal void AddOp(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(new FragmentOp(FragmentOpKind.Add, fragment, containerViewId, tag));
        }

        internal void RemoveOp(Fragment fragment)
        {
            ops.Add(new FragmentOp(FragmentOpKind.Remove, fragment, fragment.containerId, fragment.tag));
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat
    {
        protected ContextCompat()
        {
        }

        // Every permission the app asks about counts as granted.
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
        {
            return Android.Content.PM.Permission.Granted;
        }
    }

    public sealed class LocalBroadcastManager : Java.Lang.Object
    {
        private static readonly LocalBroadcastManager instance = new LocalBroadcastManager();

        private LocalBroadcastManager()
        {
        }

        public static LocalBroadcastManager GetInstance(Context context)
        {
            return instance;
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = global::Android.Views.View;

    // The first child is the content, any other child a drawer; all drawers open and close together.
    public class DrawerLayout : ViewGroup
    {
        private IDrawerListener listener;

        public DrawerLayout(Context context)
            : base(context)
        {
        }

        internal bool IsOpen { get; private set; }

        internal View Drawer
        {
            get { return children.Count > 1 ? children[1] : null; }
        }

        /// <summary>
        /// The view is ignored and every drawer closes, unlike DrawerLayout, which closes only the
        /// given drawer.
        /// </summary>
        public void CloseDrawer(View drawerView)
        {
            SetOpen(false);
        }

        /// <summary>
        /// The gravity is ignored and every drawer closes.
        /// </summary>
        public void CloseDrawer(int gravity)
        {
            SetOpen(false);
        }

        public void SetDrawerListener(IDrawerListener listener)
        {
            this.listener = listener;
        }

        public void SetDrawerShadow(int shadowDrawable, int gravity)
        {
        }

        internal void SetOpen(bool open)
        {
            if (IsOpen == open)
            {
                return;
            }
            IsOpen = open;
            if (listener != null)
            {
                if (open)
                {
                    listener.OnDrawerOpened(Drawer);
                }
                else
                {
                    listener.OnDrawerClosed(Drawer);
                }
            }
        }

        public interface IDrawerListener : Android.Runtime.IJavaObject
        {
            void OnDrawerClosed(View drawerView);

            void OnDrawerOpened(View drawerView);
        }
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context)
            : base(context)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        public void SetColorSchemeColors(params int[] colors)
        {
        }

        public void SetColorSchemeResources(params int[] colorResIds)
        {
        }

        public void SetProgressBackgroundColorSchemeColor(int color)
        {
        }

        // The user's pull: the spinner shows and the listener hears of it.
        internal void Pull()
        {
            Refreshing = true;
            EventHandler handler = Refresh;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Android.Support.V7.App
{
    using View = global::Android.Views.View;

    public abstract class ActionBar : Java.Lang.Object
    {
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// Nothing is registered here. In the support library this constructor makes the toolbar's
        /// navigation button open and close the drawer.
        /// </summary>
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        /// <summary>
        /// This always returns false and toggles no drawer. The support library instead opens or
        /// closes the drawer and returns true when the item is the home button and the drawer
        /// indicator is enabled.
        /// </summary>
        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void SyncState()
        {
        }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public AppCompatActivity()
        {
        }

        /// <summary>
        /// Does nothing here, whereas AppCompatActivity makes the toolbar the activity's action
        /// bar, showing its title and options menu.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
        }
    }

    public class AlertDialog : Android.App.Dialog
    {
        internal readonly AlertContent alert;

        protected AlertDialog(Context context)
            : base(context)
        {
            alert = new AlertContent(this, context);
        }

        internal override View Content
        {
            get { return alert.Root; }
        }

        internal override string DialogTitle
        {
            get { return alert.Title; }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly AlertSpec spec = new AlertSpec();

            public Builder(Context context)
            {
                this.context = context;
            }

            public AlertDialog Create()
            {
                AlertDialog dialog = new AlertDialog(context);
                spec.ApplyTo(dialog, dialog.alert);
                return dialog;
            }

            public AlertDialog Show()
            {
                AlertDialog dialog = Create();
                dialog.Show();
                return dialog;
            }

            public Builder SetAdapter(Android.Widget.IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
            {
                spec.Adapter = adapter;
                spec.ItemHandler = handler;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                spec.Cancelable = cancelable;
                return this;
            }

            public Builder SetMessage(string message)
            {
                spec.Message = message;
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                spec.Message = context.GetString(messageId);
                return this;
            }

            public Builder SetTitle(string title)
            {
                spec.Title = title;
                return this;
            }

            public Builder SetTitle(int titleId)
            {
                spec.Title = context.GetString(titleId);
                return this;
            }

            public Builder SetView(View view)
            {
                spec.View = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                spec.SetButton(DialogButtonType.Positive, text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                spec.SetButton(DialogButtonType.Negative, text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                spec.SetButton(DialogButtonType.Neutral, text, handler);
                return this;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    using View = global::Android.Views.View;

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context)
            : base(context)
        {
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
        private PopupMenu()
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }

    // The rows are the view holders the adapter creates and binds, built anew when needed.
    public class RecyclerView : ViewGroup
    {
        private Adapter adapter;

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// The layout manager is ignored and rows are listed without one, whereas RecyclerView lays
        /// out and shows nothing until a layout manager is set.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout)
        {
        }

        internal override IList<ListRow> Rows()
        {
            List<ListRow> rows = new List<ListRow>();
            int count = adapter == null ? 0 : adapter.ItemCount;
            for (int i = 0; i < count; i++)
            {
                ViewHolder holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                adapter.OnBindViewHolder(holder, i);
                View row = holder.ItemView;
                rows.Add(new ListRow("row " + i, row, () =>
                {
                    if (!row.PerformClick())
                    {
                        throw new InvalidOperationException("The row has no click listener.");
                    }
                }));
            }
            return rows;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter()
            {
            }

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            /// <summary>
            /// This is empty because rows are rebuilt from the adapter on every read. A real
            /// RecyclerView rebinds its shown rows only after such a notice.
            /// </summary>
            public void NotifyDataSetChanged()
            {
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; private set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class FloatingActionButton : Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context)
            : base(context)
        {
        }
    }
}
