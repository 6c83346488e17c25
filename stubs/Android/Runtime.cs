// Host machinery of the Android stand-in (no Android type here): the one UI queue and its
// SynchronizationContext, the device's shared state (application, services, preferences, dialogs,
// toasts, alarms), the activity stack, and small helpers the stand-in types share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal enum ActivityState
    {
        Initial,
        Created,
        Started,
        Resumed,
        Stopped,
        Destroyed
    }

    internal enum FragmentState
    {
        Initial = 0,
        Created = 1,
        ViewCreated = 2,
        Started = 3,
        Resumed = 4
    }

    internal enum FragmentOpKind
    {
        Add,
        Replace,
        Remove
    }

    internal sealed class FragmentOp
    {
        internal FragmentOp(FragmentOpKind kind, Android.Support.V4.App.Fragment fragment, int containerId, string tag)
        {
            Kind = kind;
            Fragment = fragment;
            ContainerId = containerId;
            Tag = tag;
            Removed = new List<Android.Support.V4.App.Fragment>();
        }

        internal FragmentOpKind Kind { get; private set; }

        internal Android.Support.V4.App.Fragment Fragment { get; private set; }

        internal int ContainerId { get; private set; }

        internal string Tag { get; private set; }

        // The fragments a replace took out, put back when the transaction is popped.
        internal List<Android.Support.V4.App.Fragment> Removed { get; set; }
    }

    // One row of a list as the screen shows it, and what a tap on it does.
    internal sealed class ListRow
    {
        internal ListRow(string label, View view, Action click)
        {
            Label = label;
            View = view;
            Click = click;
        }

        internal string Label { get; private set; }

        internal View View { get; private set; }

        internal Action Click { get; private set; }
    }

    /// <summary>
    /// Holds plain text only; no spans are kept, unlike a real ISpanned.
    /// </summary>
    internal sealed class CharSequence : Java.Lang.Object, Android.Text.ISpanned
    {
        private readonly string text;

        internal CharSequence(string text)
        {
            this.text = text ?? "";
        }

        public override string ToString()
        {
            return text;
        }
    }

    internal static class JavaValue
    {
        internal static Java.Lang.Object Wrap(object value)
        {
            Java.Lang.Object java = value as Java.Lang.Object;
            return java ?? (value == null ? null : new Java.Lang.Object { value = value });
        }
    }

    // The single UI thread's work queue. RunOnUiThread, Handler.Post, posted transactions and
    // await continuations (through UiContext) all come here; the host runs the queue.
    internal static class UiQueue
    {
        private static readonly object gate = new object();
        private static readonly Queue<Action> items = new Queue<Action>();
        private static Thread uiThread;
        private static UiContext context;
        internal static int operations;

        internal static void Attach()
        {
            lock (gate)
            {
                items.Clear();
            }
            operations = 0;
            uiThread = Thread.CurrentThread;
            context = new UiContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        // Checks that the caller is the host's UI thread and that its context is still installed.
        internal static void Enter()
        {
            if (uiThread == null)
            {
                throw new InvalidOperationException("Host.Initialize has not been called.");
            }
            if (Thread.CurrentThread != uiThread)
            {
                throw new InvalidOperationException("Host commands must run on the thread that called Host.Initialize.");
            }
            if (SynchronizationContext.Current != context)
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        internal static bool IsUiThread
        {
            get { return Thread.CurrentThread == uiThread; }
        }

        internal static void Post(Action action)
        {
            lock (gate)
            {
                items.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        internal static void RunOnUiThread(Action action)
        {
            if (IsUiThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        // Runs one item, waiting for one up to the given time; false when none came.
        internal static bool RunOne(TimeSpan wait)
        {
            Action action;
            lock (gate)
            {
                if (items.Count == 0 && wait > TimeSpan.Zero)
                {
                    Monitor.Wait(gate, wait);
                }
                if (items.Count == 0)
                {
                    return false;
                }
                action = items.Dequeue();
            }
            action();
            return true;
        }

        internal static bool IsEmpty
        {
            get
            {
                lock (gate)
                {
                    return items.Count == 0;
                }
            }
        }

        private sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                UiQueue.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread)
                {
                    d(state);
                    return;
                }
                ExceptionDispatchInfo error = null;
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    UiQueue.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception e)
                        {
                            error = ExceptionDispatchInfo.Capture(e);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
                if (error != null)
                {
                    error.Throw();
                }
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref operations);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref operations);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    // The plain context behind every Activity, Service and Application (ContextWrapper.BaseContext).
    internal sealed class BaseContextImpl : Context
    {
    }

    // One preferences file, kept in the device's data folder as on a device: an XML map of typed
    // entries, read when the preferences are first asked for and written on each Apply.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly string file;

        internal SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file))
            {
                return;
            }
            foreach (XElement entry in XDocument.Load(file).Root.Elements())
            {
                string key = (string)entry.Attribute("name");
                switch (entry.Name.LocalName)
                {
                    case "boolean":
                        values[key] = (bool)entry.Attribute("value");
                        break;
                    case "long":
                        values[key] = (long)entry.Attribute("value");
                        break;
                    default:
                        values[key] = entry.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Only string, boolean and long entries are written; a device's file can also hold int,
        /// float and string-set entries.
        /// </summary>
        private void Save()
        {
            XElement map = new XElement("map", values.Where(v => v.Value != null).Select(v => v.Value is string
                ? new XElement("string", new XAttribute("name", v.Key), v.Value)
                : new XElement(v.Value is bool ? "boolean" : "long", new XAttribute("name", v.Key), new XAttribute("value", v.Value))));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            map.Save(file);
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        private T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                object value;
                if (!values.TryGetValue(key, out value))
                {
                    return defValue;
                }
                if (!(value is T))
                {
                    throw new InvalidCastException("Preference " + key + " holds a " + value.GetType().Name + ", not a " + typeof(T).Name + ".");
                }
                return (T)value;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return Get(key, defValue);
        }

        public long GetLong(string key, long defValue)
        {
            return Get(key, defValue);
        }

        public string GetString(string key, string defValue)
        {
            return Get(key, defValue);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences owner;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            internal Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Writes the file before returning, unlike Android, where Apply updates memory at once
            /// and writes to disk in the background.
            /// </summary>
            public void Apply()
            {
                lock (owner.values)
                {
                    foreach (KeyValuePair<string, object> change in changes)
                    {
                        owner.values[change.Key] = change.Value;
                    }
                    owner.Save();
                }
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutLong(string key, long value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value;
                return this;
            }
        }
    }

    // What an AlertDialog.Builder collects, for either AlertDialog (framework or support).
    internal sealed class AlertSpec
    {
        private readonly List<Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>>> buttons =
            new List<Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>>>();

        internal AlertSpec()
        {
            Cancelable = true;
        }

        internal string Title { get; set; }

        internal string Message { get; set; }

        internal View View { get; set; }

        internal bool Cancelable { get; set; }

        internal IListAdapter Adapter { get; set; }

        internal EventHandler<DialogClickEventArgs> ItemHandler { get; set; }

        internal void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons.RemoveAll(b => b.Item1 == which);
            buttons.Add(Tuple.Create(which, text, handler));
        }

        internal void ApplyTo(Dialog dialog, AlertContent content)
        {
            dialog.cancelable = Cancelable;
            content.Title = Title;
            content.Message = Message;
            content.SetView(View);
            content.Adapter = Adapter;
            content.ItemHandler = ItemHandler;
            foreach (DialogButtonType which in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
            {
                Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>> button = buttons.FirstOrDefault(b => b.Item1 == which);
                if (button != null)
                {
                    content.Buttons.Add(button);
                }
            }
        }
    }

    // An alert's view tree: title, message, custom view, item list and buttons. A button or an
    // item tells its handler, then the dialog closes, as on a device.
    internal sealed class AlertContent
    {
        private readonly Dialog dialog;
        private readonly Context context;
        private readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button>();
        private LinearLayout root;
        private View custom;

        internal AlertContent(Dialog dialog, Context context)
        {
            this.dialog = dialog;
            this.context = context;
            Buttons = new List<Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>>>();
        }

        internal string Title { get; set; }

        internal string Message { get; set; }

        internal IListAdapter Adapter { get; set; }

        internal EventHandler<DialogClickEventArgs> ItemHandler { get; set; }

        internal List<Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>>> Buttons { get; private set; }

        internal View Root
        {
            get { return root ?? Build(); }
        }

        internal void SetView(View view)
        {
            custom = view;
            root = null;
        }

        internal Button GetButton(int whichButton)
        {
            if (root == null)
            {
                Build();
            }
            Button button;
            return buttonViews.TryGetValue(whichButton, out button) ? button : null;
        }

        private View Build()
        {
            if (custom != null && custom.parent != null)
            {
                custom.parent.RemoveChild(custom);
            }
            buttonViews.Clear();
            root = new LinearLayout(context);
            if (Title != null)
            {
                root.AddView(new TextView(context) { Text = Title, standInName = "title" });
            }
            if (Message != null)
            {
                root.AddView(new TextView(context) { Text = Message, standInName = "message" });
            }
            if (custom != null)
            {
                // A view without an id is named "view", so the host can type into it.
                if (custom.Id == View.NoId && custom.standInName == null)
                {
                    custom.standInName = "view";
                }
                root.AddView(custom);
            }
            if (Adapter != null)
            {
                ListView list = new ListView(context) { Adapter = Adapter, standInName = "items" };
                list.ItemClick += (sender, e) =>
                {
                    if (ItemHandler != null)
                    {
                        ItemHandler(dialog, new DialogClickEventArgs(e.Position));
                    }
                    dialog.Dismiss();
                };
                root.AddView(list);
            }
            foreach (Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>> spec in Buttons)
            {
                DialogButtonType which = spec.Item1;
                EventHandler<DialogClickEventArgs> handler = spec.Item3;
                Button button = new Button(context) { Text = spec.Item2 ?? "", standInName = which.ToString().ToLowerInvariant() };
                button.Click += (sender, e) =>
                {
                    if (handler != null)
                    {
                        handler(dialog, new DialogClickEventArgs((int)which));
                    }
                    dialog.Dismiss();
                };
                buttonViews[(int)which] = button;
                root.AddView(button);
            }
            return root;
        }
    }

    internal sealed class Alarm
    {
        internal AlarmType Type { get; set; }

        internal long TriggerAtMillis { get; set; }

        internal PendingIntent Operation { get; set; }

        public override string ToString()
        {
            return Type + " at " + TriggerAtMillis + " ms: " + Operation;
        }
    }

    // The device's shared state, reset by Host.Initialize.
    internal static class Device
    {
        private static readonly object gate = new object();
        private static ResourceTable table;
        private static Application application;
        private static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
        private static readonly Dictionary<Type, IntentService> services = new Dictionary<Type, IntentService>();
        private static readonly Dictionary<Type, Task> serviceWork = new Dictionary<Type, Task>();
        private static readonly List<PendingIntent> pendingIntents = new List<PendingIntent>();

        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<Alarm> Alarms = new List<Alarm>();
        internal static readonly List<string> ServiceLog = new List<string>();
        internal static readonly List<Intent> ExternalIntents = new List<Intent>();
        internal static readonly List<int> CancelledNotifications = new List<int>();
        internal static readonly List<int> PostedNotifications = new List<int>();

        internal static readonly Context BaseContext = new BaseContextImpl();
        internal static readonly ContentResolver ContentResolver = new ContentResolver();
        internal static readonly Android.Content.PM.PackageManager PackageManager = new Android.Content.PM.PackageManager();
        internal static readonly Android.Net.ConnectivityManager ConnectivityManager = new Android.Net.ConnectivityManager();
        internal static readonly NotificationManager NotificationManager = new NotificationManager();
        internal static readonly Android.Telephony.TelephonyManager TelephonyManager = new Android.Telephony.TelephonyManager();
        internal static readonly AlarmManager AlarmManager = new AlarmManager();

        internal static Android.Content.Res.Resources Resources { get; private set; }

        internal static Navigator Navigator { get; private set; }

        internal static string DataFolder { get; private set; }

        internal static string PackageName { get; private set; }

        internal static int VersionCode { get; private set; }

        internal static string VersionName { get; private set; }

        /// <summary>
        /// A fixed value here; on a device it differs from one device to another.
        /// </summary>
        internal static string AndroidId
        {
            get { return "5a3c1e7f0b2d4968"; }
        }

        internal static string LastToast { get; private set; }

        internal static DateTime LastToastUntil { get; private set; }

        static Device()
        {
            Resources = new Android.Content.Res.Resources();
            Navigator = new Navigator();
            PackageName = "app";
            VersionCode = 1;
            VersionName = "1.0";
        }

        internal static ResourceTable Table
        {
            get
            {
                if (table == null)
                {
                    throw new InvalidOperationException("Host.Initialize has not been called: the app's resources are unknown.");
                }
                return table;
            }
        }

        internal static Application Application
        {
            get { return application ?? (application = new Application()); }
            set { application = value; }
        }

        internal static string ExternalStorageFolder
        {
            get { return Path.Combine(DataFolder ?? Path.GetTempPath(), "external"); }
        }

        internal static string ExternalFilesFolder
        {
            get { return Path.Combine(ExternalStorageFolder, "Android", "data", PackageName, "files"); }
        }

        internal static void Reset(ResourceTable resources, string dataFolder, string packageName, int versionCode, string versionName)
        {
            table = resources;
            DataFolder = dataFolder;
            PackageName = packageName;
            VersionCode = versionCode;
            VersionName = versionName;
            application = null;
            Java.Util.Locale.current = null;
            Resources = new Android.Content.Res.Resources();
            Navigator = new Navigator();
            LastToast = null;
            lock (gate)
            {
                preferences.Clear();
                services.Clear();
                serviceWork.Clear();
                pendingIntents.Clear();
                Dialogs.Clear();
                Alarms.Clear();
                ServiceLog.Clear();
                ExternalIntents.Clear();
                CancelledNotifications.Clear();
                PostedNotifications.Clear();
            }
        }

        /// <summary>
        /// Only these names give a manager here; any other name gives null, though a device
        /// supplies many more services.
        /// </summary>
        internal static Java.Lang.Object GetSystemService(Context context, string name)
        {
            switch (name)
            {
                case Context.ConnectivityService:
                    return ConnectivityManager;
                case Context.LayoutInflaterService:
                    return new LayoutInflater(context);
                case Context.NotificationService:
                    return NotificationManager;
                case "phone":
                    return TelephonyManager;
                case "alarm":
                    return AlarmManager;
                default:
                    return null;
            }
        }

        internal static ISharedPreferences GetPreferences(string name)
        {
            lock (gate)
            {
                SharedPreferences prefs;
                if (!preferences.TryGetValue(name, out prefs))
                {
                    prefs = new SharedPreferences(Path.Combine(DataFolder ?? Path.GetTempPath(), "shared_prefs", name + ".xml"));
                    preferences[name] = prefs;
                }
                return prefs;
            }
        }

        // An IntentService handles its intents one by one on a worker of its own. An exception
        // that escapes is rethrown on the UI queue, where the host sees it.
        internal static ComponentName StartService(Intent intent)
        {
            Type type = intent.Component;
            lock (gate)
            {
                ServiceLog.Add("start " + intent);
            }
            // An intent without a class is logged and gives null here; Android rejects an implicit
            // service intent with an exception.
            if (type == null)
            {
                return null;
            }
            if (!typeof(IntentService).IsAssignableFrom(type))
            {
                throw new InvalidOperationException(type.FullName + " is not an IntentService.");
            }
            lock (gate)
            {
                IntentService service;
                if (!services.TryGetValue(type, out service))
                {
                    service = (IntentService)Create(type);
                    services[type] = service;
                }
                Task previous;
                serviceWork.TryGetValue(type, out previous);
                Action work = () => service.HandleIntent(intent);
                serviceWork[type] = previous == null
                    ? Task.Run(() => Guard(work))
                    : previous.ContinueWith(t => Guard(work), TaskScheduler.Default);
            }
            return new ComponentName(type);
        }

        /// <summary>
        /// Only logs the stop and reports whether an instance was ever created; the instance stays
        /// and its queued intents still run, whereas Android destroys a running IntentService and
        /// drops its remaining intents.
        /// </summary>
        internal static bool StopService(Intent intent)
        {
            lock (gate)
            {
                ServiceLog.Add("stop " + intent);
                return intent.Component != null && services.ContainsKey(intent.Component);
            }
        }

        internal static void RunInBackground(Action action)
        {
            Task.Run(() => Guard(action));
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ExceptionDispatchInfo error = ExceptionDispatchInfo.Capture(e);
                UiQueue.Post(error.Throw);
            }
        }

        // Creates an app class through its parameterless constructor; its own exception surfaces.
        internal static object Create(Type type, params object[] args)
        {
            try
            {
                return Activator.CreateInstance(type, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static void ShowDialog(Dialog dialog)
        {
            lock (gate)
            {
                Dialogs.Remove(dialog);
                Dialogs.Add(dialog);
            }
        }

        internal static void HideDialog(Dialog dialog)
        {
            lock (gate)
            {
                Dialogs.Remove(dialog);
            }
        }

        // The dialog on top of the given activity's window, if any.
        internal static Dialog TopDialog(Activity activity)
        {
            lock (gate)
            {
                return Dialogs.LastOrDefault(d => OwnerOf(d) == activity || !(OwnerOf(d) is Activity));
            }
        }

        internal static Activity OwnerOf(Dialog dialog)
        {
            return dialog.OwnerContext as Activity;
        }

        internal static void DropDialogs(Activity activity)
        {
            lock (gate)
            {
                Dialogs.RemoveAll(d => OwnerOf(d) == activity);
            }
        }

        /// <summary>
        /// Only the latest toast is kept, so a new one replaces the old at once; Android queues
        /// toasts and shows them one after another.
        /// </summary>
        internal static void ShowToast(string text, ToastLength duration)
        {
            lock (gate)
            {
                LastToast = text;
                LastToastUntil = DateTime.UtcNow.AddSeconds(duration == ToastLength.Long ? 3.5 : 2);
            }
        }

        internal static PendingIntent GetPendingIntent(string kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (gate)
            {
                PendingIntent existing = pendingIntents.FirstOrDefault(p => p.Kind == kind && p.RequestCode == requestCode && FilterEquals(p.Intent, intent));
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                    {
                        existing.Intent = intent;
                    }
                    return existing;
                }
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                {
                    return null;
                }
                PendingIntent created = new PendingIntent(kind, requestCode, intent);
                pendingIntents.Add(created);
                return created;
            }
        }

        // Two intents match when action, data, type, class and categories agree; extras do not count.
        private static bool FilterEquals(Intent a, Intent b)
        {
            return a.Action == b.Action
                && Convert.ToString(a.Data) == Convert.ToString(b.Data)
                && a.mimeType == b.mimeType
                && a.Component == b.Component
                && a.categories.OrderBy(c => c).SequenceEqual(b.categories.OrderBy(c => c));
        }

        internal static void SetAlarm(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            lock (gate)
            {
                Alarms.RemoveAll(a => a.Operation == operation);
                Alarms.Add(new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, Operation = operation });
            }
        }

        internal static void CancelAlarm(PendingIntent operation)
        {
            lock (gate)
            {
                Alarms.RemoveAll(a => a.Operation == operation);
            }
        }

        internal static void CancelNotification(int id)
        {
            lock (gate)
            {
                CancelledNotifications.Add(id);
            }
        }

        internal static void PostNotification(int id)
        {
            lock (gate)
            {
                PostedNotifications.Add(id);
            }
        }

        internal static T[] Snapshot<T>(List<T> list)
        {
            lock (gate)
            {
                return list.ToArray();
            }
        }
    }

    // The activity stack. StartActivity and Finish are queued, as on a device, and carried out
    // together by Settle: the old top pauses, new activities are created, the new top resumes,
    // then the old top stops and finished ones are destroyed.
    internal sealed class Navigator
    {
        private readonly object gate = new object();
        private readonly List<Activity> stack = new List<Activity>();
        private readonly List<Tuple<Intent, Activity, int, Activity>> pending = new List<Tuple<Intent, Activity, int, Activity>>();
        private readonly Dictionary<Activity, List<Tuple<int, Result, Intent>>> results = new Dictionary<Activity, List<Tuple<int, Result, Intent>>>();
        private bool scheduled;

        internal Activity Current
        {
            get { return stack.LastOrDefault(); }
        }

        internal IReadOnlyList<Activity> Stack
        {
            get { return stack.ToArray(); }
        }

        internal void Start(Intent intent, Activity from, int requestCode)
        {
            Add(Tuple.Create(intent, from, requestCode, (Activity)null));
        }

        internal void Finish(Activity activity)
        {
            activity.finishing = true;
            Add(Tuple.Create((Intent)null, (Activity)null, -1, activity));
        }

        private void Add(Tuple<Intent, Activity, int, Activity> op)
        {
            lock (gate)
            {
                pending.Add(op);
                if (scheduled)
                {
                    return;
                }
                scheduled = true;
            }
            UiQueue.Post(Settle);
        }

        // Carries out every queued start and finish, and the fragment transactions they leave.
        internal void Settle()
        {
            while (true)
            {
                List<Tuple<Intent, Activity, int, Activity>> ops;
                lock (gate)
                {
                    ops = pending.ToList();
                    pending.Clear();
                    scheduled = false;
                }
                if (ops.Count > 0)
                {
                    Apply(ops);
                    continue;
                }
                Android.Support.V4.App.FragmentActivity host = Current as Android.Support.V4.App.FragmentActivity;
                if (host != null && host.SupportFragmentManager.HasPending)
                {
                    host.SupportFragmentManager.ExecutePending();
                    continue;
                }
                return;
            }
        }

        private void Apply(List<Tuple<Intent, Activity, int, Activity>> ops)
        {
            Activity oldTop = Current;
            List<Activity> created = new List<Activity>();
            List<Activity> destroyed = new List<Activity>();
            foreach (Tuple<Intent, Activity, int, Activity> op in ops)
            {
                if (op.Item4 != null)
                {
                    Remove(op.Item4, destroyed);
                    continue;
                }
                Intent intent = op.Item1;
                Type type = intent.Component;
                if (type == null)
                {
                    lock (Device.ExternalIntents)
                    {
                        Device.ExternalIntents.Add(intent);
                    }
                    continue;
                }
                if (!typeof(Activity).IsAssignableFrom(type))
                {
                    throw new InvalidOperationException(type.FullName + " is not an activity.");
                }
                ActivityFlags flags = intent.Flags;
                if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
                {
                    foreach (Activity activity in stack.AsEnumerable().Reverse().ToList())
                    {
                        Remove(activity, destroyed);
                    }
                }
                else if ((flags & ActivityFlags.ClearTop) != 0)
                {
                    int index = stack.FindLastIndex(a => a.GetType() == type);
                    while (index >= 0 && stack.Count > index)
                    {
                        Remove(stack[stack.Count - 1], destroyed);
                    }
                }
                else if ((flags & ActivityFlags.ReorderToFront) != 0)
                {
                    Activity existing = stack.LastOrDefault(a => a.GetType() == type);
                    if (existing != null)
                    {
                        stack.Remove(existing);
                        stack.Add(existing);
                        continue;
                    }
                }
                Activity started = (Activity)Device.Create(type);
                started.Intent = intent;
                if (op.Item3 >= 0 && op.Item2 != null)
                {
                    started.resultTo = op.Item2;
                    started.requestCode = op.Item3;
                }
                stack.Add(started);
                created.Add(started);
            }

            if (oldTop != null && oldTop.state == ActivityState.Resumed && oldTop != Current)
            {
                oldTop.PerformPause();
            }
            foreach (Activity activity in created)
            {
                activity.PerformCreate();
                if (!activity.finishing)
                {
                    activity.PerformStart();
                    activity.PerformPostCreate();
                }
                if (activity.finishing)
                {
                    if (stack.Contains(activity))
                    {
                        Remove(activity, destroyed);
                    }
                }
                else if (activity != Current)
                {
                    activity.PerformStop();
                }
            }
            Activity top = Current;
            if (top != null && top.state != ActivityState.Resumed)
            {
                if (top.state == ActivityState.Stopped)
                {
                    top.PerformStart();
                }
                List<Tuple<int, Result, Intent>> delivered;
                if (results.TryGetValue(top, out delivered))
                {
                    results.Remove(top);
                    foreach (Tuple<int, Result, Intent> result in delivered)
                    {
                        top.PerformActivityResult(result.Item1, result.Item2, result.Item3);
                    }
                }
                top.PerformResume();
                if (top.optionsMenu == null)
                {
                    BuildOptionsMenu(top);
                }
            }
            if (oldTop != null && oldTop != top && stack.Contains(oldTop) && oldTop.state == ActivityState.Started)
            {
                oldTop.PerformSaveInstanceState();
                oldTop.PerformStop();
            }
            foreach (Activity activity in destroyed)
            {
                if (activity.state == ActivityState.Resumed)
                {
                    activity.PerformPause();
                }
                if (activity.state == ActivityState.Started)
                {
                    activity.PerformStop();
                }
                if (activity.state != ActivityState.Destroyed)
                {
                    activity.PerformDestroy();
                }
                Device.DropDialogs(activity);
                results.Remove(activity);
            }
        }

        private void Remove(Activity activity, List<Activity> destroyed)
        {
            if (!stack.Remove(activity))
            {
                return;
            }
            activity.finishing = true;
            destroyed.Add(activity);
            if (activity.resultTo != null && stack.Contains(activity.resultTo))
            {
                List<Tuple<int, Result, Intent>> list;
                if (!results.TryGetValue(activity.resultTo, out list))
                {
                    list = new List<Tuple<int, Result, Intent>>();
                    results[activity.resultTo] = list;
                }
                list.Add(Tuple.Create(activity.requestCode, activity.resultCode, activity.resultData));
            }
        }

        // The options menu: the activity's items, then those of its fragments that have a menu.
        internal void BuildOptionsMenu(Activity activity)
        {
            Menu menu = new Menu(activity);
            activity.optionsMenu = menu;
            activity.DispatchCreateOptionsMenu(menu);
        }

        internal void RebuildOptionsMenu(Activity activity)
        {
            if (activity == null || activity.optionsMenu == null)
            {
                return;
            }
            if (activity.state == ActivityState.Resumed)
            {
                BuildOptionsMenu(activity);
            }
            else
            {
                activity.optionsMenu = null;
            }
        }
    }
}
