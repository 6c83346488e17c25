// Host-facing API of the Android stand-in (no Android type here): what a host such as stubs/Phone
// or a test uses to play the device's part. It hands the app's resources to the stand-in, starts
// the application and the launcher activity, acts as the user (taps, list items, menu items,
// typing, back), runs the UI queue and prints the screen.
// Each command runs on the thread that called Initialize, does its work at once, carries out the
// activity and fragment changes it caused, and lets an exception from app code reach the caller.
// Await continuations and posted work wait in the UI queue until Pump or PumpUntilIdle runs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    public static class Host
    {
        // Takes the app's Resource class (ids by field name), the folder of its resources (values/,
        // layout/, menu/; the manifest is read from ../Properties/AndroidManifest.xml if present) and
        // a folder for the device's files. Makes the calling thread the UI thread.
        public static void Initialize(System.Type resourceType, string resourcesFolder, string dataFolder)
        {
            UiQueue.Attach();
            string packageName = "app";
            int versionCode = 1;
            string versionName = "1.0";
            string manifest = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(resourcesFolder).TrimEnd(Path.DirectorySeparatorChar)), "Properties", "AndroidManifest.xml");
            if (File.Exists(manifest))
            {
                XElement root = XDocument.Load(manifest).Root;
                packageName = (string)root.Attribute("package") ?? packageName;
                versionCode = (int?)root.Attribute(ResourceTable.AndroidNs + "versionCode") ?? versionCode;
                versionName = (string)root.Attribute(ResourceTable.AndroidNs + "versionName") ?? versionName;
            }
            Directory.CreateDirectory(dataFolder);
            Device.Reset(new ResourceTable(resourceType, resourcesFolder), dataFolder, packageName, versionCode, versionName);
        }

        // Creates the [Application] class through its (IntPtr, JniHandleOwnership) constructor and
        // calls OnCreate.
        public static Application StartApplication(System.Type applicationType)
        {
            UiQueue.Enter();
            Application application = (Application)Device.Create(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            Device.Application = application;
            application.OnCreate();
            Device.Navigator.Settle();
            return application;
        }

        // Starts the assembly's [Activity(MainLauncher = true)] class as the launcher would.
        public static Activity StartLauncher(Assembly assembly)
        {
            System.Type[] launchers = assembly.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>(false) != null && t.GetCustomAttribute<ActivityAttribute>(false).MainLauncher)
                .ToArray();
            if (launchers.Length != 1)
            {
                throw new InvalidOperationException(assembly.GetName().Name + " has " + launchers.Length + " [Activity(MainLauncher = true)] classes; one is needed.");
            }
            Intent intent = new Intent(Application.Context, launchers[0])
                .SetAction(Intent.ActionMain)
                .AddCategory("android.intent.category.LAUNCHER")
                .AddFlags(ActivityFlags.NewTask);
            return Start(intent);
        }

        // Starts the activity an intent names, as another app would.
        public static Activity Start(Intent intent)
        {
            UiQueue.Enter();
            Device.Navigator.Start(intent, null, -1);
            Device.Navigator.Settle();
            return CurrentActivity;
        }

        public static Activity CurrentActivity
        {
            get { return Device.Navigator.Current; }
        }

        // The activity stack, bottom first.
        public static IReadOnlyList<Activity> Activities
        {
            get { return Device.Navigator.Stack; }
        }

        // The dialog open over the current activity, if any.
        public static Dialog CurrentDialog
        {
            get { return Device.TopDialog(CurrentActivity); }
        }

        public static string LastToast
        {
            get { return Device.LastToast; }
        }

        // The folder Context.GetExternalFilesDir(null) gives.
        public static string ExternalFilesFolder
        {
            get { return Device.ExternalFilesFolder; }
        }

        public static IReadOnlyList<string> Alarms
        {
            get { return Device.Snapshot(Device.Alarms).Select(a => a.ToString()).ToArray(); }
        }

        // "start <intent>" and "stop <intent>" for each StartService and StopService.
        public static IReadOnlyList<string> ServiceLog
        {
            get { return Device.Snapshot(Device.ServiceLog); }
        }

        // Intents for other apps (mail, browser, market): recorded, not carried out.
        public static IReadOnlyList<Intent> ExternalIntents
        {
            get { return Device.Snapshot(Device.ExternalIntents); }
        }

        public static IReadOnlyList<int> CancelledNotifications
        {
            get { return Device.Snapshot(Device.CancelledNotifications); }
        }

        public static IReadOnlyList<int> PostedNotifications
        {
            get { return Device.Snapshot(Device.PostedNotifications); }
        }

        // The Resource.Id fields by name.
        public static IReadOnlyDictionary<string, int> Ids
        {
            get { return Device.Table.Fields("Id"); }
        }

        // Resource.Id.<name>.
        public static int Id(string name)
        {
            return ResourceId("Id", name);
        }

        // Resource.<className>.<name>, e.g. ResourceId("Layout", "AppMain").
        public static int ResourceId(string className, string name)
        {
            int id;
            if (!Device.Table.TryGetId(className, name, out id))
            {
                throw new ArgumentException("The app has no Resource." + className + "." + name + ".");
            }
            return id;
        }

        // An id's Resource.Id field name, or a description ("Layout.x", "0x...") when it is none.
        public static string IdName(int id)
        {
            return ScreenDump.IdName(id);
        }

        // "Class.field" for any resource id of the app.
        public static string ResourceName(int id)
        {
            return Device.Table.Describe(id);
        }

        // A tap on the visible view with that id: its click listener, or that of the nearest
        // clickable view around it; inside a list row, the row's item click. While a dialog is open
        // only its views can be tapped.
        public static void Tap(int viewId)
        {
            UiQueue.Enter();
            Finder finder = Finder.On(viewId);
            View target = finder.Found;
            if (!target.Enabled)
            {
                throw new InvalidOperationException(IdName(viewId) + " is disabled.");
            }
            CompoundButton button = target as CompoundButton;
            MonoDroid.TimesSquare.CalendarPickerView calendar = target as MonoDroid.TimesSquare.CalendarPickerView;
            if (button != null)
            {
                button.Checked = !button.Checked;
                button.PerformClick();
            }
            else if (calendar != null)
            {
                calendar.ClickTitle();
            }
            else
            {
                finder.Click(target);
            }
            Device.Navigator.Settle();
        }

        // A button of the open dialog: "positive", "negative" or "neutral".
        public static void TapDialogButton(string which)
        {
            UiQueue.Enter();
            Dialog dialog = OpenDialog();
            View button = Finder.Named(dialog.Content, which);
            if (button == null)
            {
                throw new InvalidOperationException("The open dialog has no " + which + " button.");
            }
            if (!button.Enabled)
            {
                throw new InvalidOperationException("The dialog's " + which + " button is disabled.");
            }
            button.PerformClick();
            Device.Navigator.Settle();
        }

        // The item click on a row of a ListView or RecyclerView, or the choice of a Spinner item.
        public static void Item(int listId, int position)
        {
            UiQueue.Enter();
            View list = Finder.On(listId).Found;
            Spinner spinner = list as Spinner;
            if (list is ExpandableListView)
            {
                throw new InvalidOperationException(IdName(listId) + " is an ExpandableListView: use Group or Child.");
            }
            if (spinner != null)
            {
                spinner.Select(position, false);
            }
            else
            {
                RowAt(list, listId, position).Click();
            }
            Device.Navigator.Settle();
        }

        // The item click on a row of the open dialog's list.
        public static void DialogItem(int position)
        {
            UiQueue.Enter();
            View list = Finder.Named(OpenDialog().Content, "items");
            if (list == null)
            {
                throw new InvalidOperationException("The open dialog has no list.");
            }
            RowAt(list, 0, position).Click();
            Device.Navigator.Settle();
        }

        // A click on a group of an ExpandableListView (it opens or closes unless the app handles it).
        public static void Group(int listId, int group)
        {
            UiQueue.Enter();
            ExpandableList(listId).ClickGroup(group);
            Device.Navigator.Settle();
        }

        // A click on a child of an expanded group of an ExpandableListView; a negative child clicks
        // the group. A child row whose own view has a click listener takes the tap itself, as on a
        // device.
        public static void Child(int listId, int group, int child)
        {
            if (child < 0)
            {
                Group(listId, group);
                return;
            }
            UiQueue.Enter();
            ExpandableListView list = ExpandableList(listId);
            ListRow row = list.Rows().FirstOrDefault(r => r.Label == "child " + group + "." + child);
            if (row != null && row.View.Clickable)
            {
                row.View.PerformClick();
            }
            else
            {
                list.ClickChild(group, child);
            }
            Device.Navigator.Settle();
        }

        // An options menu item: the activity's OnOptionsItemSelected, then its fragments'. An item
        // shown as an action view gets the tap on that view instead.
        public static void Menu(int itemId)
        {
            UiQueue.Enter();
            Activity activity = RequireActivity();
            if (Device.TopDialog(activity) != null)
            {
                throw new InvalidOperationException("A dialog is open: close it first.");
            }
            if (activity.optionsMenu == null)
            {
                Device.Navigator.BuildOptionsMenu(activity);
            }
            MenuItem item = activity.optionsMenu.FindItem(itemId) as MenuItem;
            if (item == null)
            {
                throw new InvalidOperationException("The options menu has no item " + IdName(itemId) + ".");
            }
            if (!item.IsVisible || !item.IsEnabled)
            {
                throw new InvalidOperationException("The menu item " + IdName(itemId) + " is " + (item.IsVisible ? "disabled." : "hidden."));
            }
            if (item.ActionView != null)
            {
                if (!item.ActionView.PerformClick())
                {
                    throw new InvalidOperationException("The menu item " + IdName(itemId) + " shows an action view without a click listener.");
                }
            }
            else
            {
                activity.DispatchOptionsItemSelected(item);
            }
            Device.Navigator.Settle();
        }

        // Replaces the text of a visible EditText, as typing would; its text watchers hear of it.
        public static void Type(int viewId, string text)
        {
            UiQueue.Enter();
            EditText edit = Finder.On(viewId).Found as EditText;
            if (edit == null)
            {
                throw new InvalidOperationException(IdName(viewId) + " is not an EditText.");
            }
            if (!edit.Enabled)
            {
                throw new InvalidOperationException(IdName(viewId) + " is disabled.");
            }
            edit.Text = text;
            Device.Navigator.Settle();
        }

        // Replaces the text of the open dialog's own view without an id (shown as [view]), an
        // EditText given with SetView.
        public static void TypeInDialog(string text)
        {
            UiQueue.Enter();
            EditText edit = Finder.Named(OpenDialog().Content, "view") as EditText;
            if (edit == null)
            {
                throw new InvalidOperationException("The open dialog has no text field without an id.");
            }
            if (!edit.Enabled)
            {
                throw new InvalidOperationException("The dialog's text field is disabled.");
            }
            edit.Text = text;
            Device.Navigator.Settle();
        }

        // Turns a NumberPicker to a value; its listener hears of the change.
        public static void Pick(int viewId, int value)
        {
            UiQueue.Enter();
            NumberPicker picker = Finder.On(viewId).Found as NumberPicker;
            if (picker == null)
            {
                throw new InvalidOperationException(IdName(viewId) + " is not a NumberPicker.");
            }
            picker.Pick(value);
            Device.Navigator.Settle();
        }

        // Taps a date of a CalendarPickerView: OnDateSelected for a selectable date in its range,
        // OnInvalidDateSelected otherwise. (Tap on the calendar taps its title.)
        public static void SelectDate(int viewId, DateTime date)
        {
            UiQueue.Enter();
            Calendar(viewId).Select(date);
            Device.Navigator.Settle();
        }

        // Swipes a CalendarPickerView to the next (forward) or previous month.
        public static void TurnMonth(int viewId, bool forward)
        {
            UiQueue.Enter();
            Calendar(viewId).TurnMonth(forward ? MonoDroid.TimesSquare.CalendarPickerView.ChangeDirectionEnum.Right : MonoDroid.TimesSquare.CalendarPickerView.ChangeDirectionEnum.Left);
            Device.Navigator.Settle();
        }

        // Pulls a SwipeRefreshLayout down: it shows its spinner and tells its Refresh listener.
        public static void Refresh(int viewId)
        {
            UiQueue.Enter();
            Android.Support.V4.Widget.SwipeRefreshLayout layout = Finder.On(viewId).Found as Android.Support.V4.Widget.SwipeRefreshLayout;
            if (layout == null)
            {
                throw new InvalidOperationException(IdName(viewId) + " is not a SwipeRefreshLayout.");
            }
            layout.Pull();
            Device.Navigator.Settle();
        }

        // Opens or closes the current activity's drawer (the first DrawerLayout on the screen).
        public static void Drawer(bool open)
        {
            UiQueue.Enter();
            Android.Support.V4.Widget.DrawerLayout drawer = Finder.First<Android.Support.V4.Widget.DrawerLayout>(RequireActivity().Decor);
            if (drawer == null)
            {
                throw new InvalidOperationException("The screen has no drawer.");
            }
            drawer.SetOpen(open);
            Device.Navigator.Settle();
        }

        // The back key: closes a cancelable dialog, else goes to the activity's OnBackPressed.
        public static void Back()
        {
            UiQueue.Enter();
            Activity activity = RequireActivity();
            Dialog dialog = Device.TopDialog(activity);
            if (dialog != null)
            {
                if (dialog.cancelable)
                {
                    dialog.Dismiss();
                }
            }
            else
            {
                activity.OnBackPressed();
            }
            Device.Navigator.Settle();
        }

        // Runs the UI queue for that long.
        public static void Pump(TimeSpan duration)
        {
            UiQueue.Enter();
            DateTime end = DateTime.UtcNow + duration;
            for (TimeSpan left = duration; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
            {
                UiQueue.RunOne(left);
            }
            Device.Navigator.Settle();
        }

        // Runs the UI queue until it has stayed empty for a short while with no async void work of
        // the UI thread still going, for at most ten seconds; false if that cap was reached.
        public static bool PumpUntilIdle()
        {
            return PumpUntilIdle(TimeSpan.FromSeconds(10));
        }

        public static bool PumpUntilIdle(TimeSpan cap)
        {
            UiQueue.Enter();
            TimeSpan quiet = TimeSpan.FromMilliseconds(150);
            DateTime end = DateTime.UtcNow + cap;
            DateTime lastWork = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                if (UiQueue.RunOne(TimeSpan.FromMilliseconds(20)))
                {
                    lastWork = DateTime.UtcNow;
                }
                else if (UiQueue.operations <= 0 && DateTime.UtcNow - lastWork >= quiet)
                {
                    Device.Navigator.Settle();
                    if (UiQueue.IsEmpty)
                    {
                        return true;
                    }
                }
            }
            Device.Navigator.Settle();
            return false;
        }

        // The screen as text: activity, options menu, visible views with list rows, open dialog,
        // toast.
        public static string Screen()
        {
            UiQueue.Enter();
            return ScreenDump.Render();
        }

        private static Activity RequireActivity()
        {
            Activity activity = CurrentActivity;
            if (activity == null)
            {
                throw new InvalidOperationException("No activity is running.");
            }
            return activity;
        }

        private static Dialog OpenDialog()
        {
            Dialog dialog = Device.TopDialog(CurrentActivity);
            if (dialog == null || dialog.Content == null)
            {
                throw new InvalidOperationException("No dialog is open.");
            }
            return dialog;
        }

        private static ListRow RowAt(View list, int listId, int position)
        {
            IList<ListRow> rows = list.Rows();
            if (rows == null)
            {
                throw new InvalidOperationException(IdName(listId) + " is not a list.");
            }
            if (position < 0 || position >= rows.Count)
            {
                throw new ArgumentOutOfRangeException("position", IdName(listId) + " has " + rows.Count + " rows, not a row " + position + ".");
            }
            return rows[position];
        }

        private static ExpandableListView ExpandableList(int listId)
        {
            ExpandableListView list = Finder.On(listId).Found as ExpandableListView;
            if (list == null)
            {
                throw new InvalidOperationException(IdName(listId) + " is not an ExpandableListView.");
            }
            return list;
        }

        private static MonoDroid.TimesSquare.CalendarPickerView Calendar(int viewId)
        {
            MonoDroid.TimesSquare.CalendarPickerView calendar = Finder.On(viewId).Found as MonoDroid.TimesSquare.CalendarPickerView;
            if (calendar == null)
            {
                throw new InvalidOperationException(IdName(viewId) + " is not a CalendarPickerView.");
            }
            return calendar;
        }

        // Finds a visible view on the screen (in the open dialog if there is one, else in the
        // activity and its menu's action views), list rows included, and knows which row holds it.
        private sealed class Finder
        {
            private readonly Dictionary<View, ListRow> rows = new Dictionary<View, ListRow>();
            private readonly int id;

            private Finder(int id)
            {
                this.id = id;
            }

            internal View Found { get; private set; }

            internal static Finder On(int id)
            {
                Activity activity = RequireActivity();
                Finder finder = new Finder(id);
                Dialog dialog = Device.TopDialog(activity);
                List<View> roots = new List<View>();
                if (dialog != null)
                {
                    if (dialog.Content != null)
                    {
                        roots.Add(dialog.Content);
                    }
                }
                else
                {
                    roots.Add(activity.Decor);
                    Menu menu = activity.optionsMenu as Menu;
                    if (menu != null)
                    {
                        roots.AddRange(menu.items.Where(i => i.IsVisible && i.ActionView != null).Select(i => i.ActionView));
                    }
                }
                foreach (View root in roots)
                {
                    finder.Found = finder.Search(root);
                    if (finder.Found != null)
                    {
                        return finder;
                    }
                }
                bool hidden = roots.Any(r => r.FindViewById(id) != null);
                throw new InvalidOperationException(IdName(id) + (hidden ? " is not visible." : " is not on the screen" + (dialog != null ? " (a dialog is open)." : ".")));
            }

            private View Search(View view)
            {
                if (view.Visibility != ViewStates.Visible)
                {
                    return null;
                }
                if (view.Id == id)
                {
                    return view;
                }
                ViewGroup group = view as ViewGroup;
                if (group != null)
                {
                    foreach (View child in group.children)
                    {
                        View found = Search(child);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
                IList<ListRow> list = view.Rows();
                if (list != null)
                {
                    foreach (ListRow row in list)
                    {
                        rows[row.View] = row;
                        View found = Search(row.View);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
                return null;
            }

            // The nearest clickable view from the target outwards takes the tap; a row's root
            // passes it to the list as an item click. When none does, the tap lands on the first
            // visible clickable view inside the target, as a touch on it lands on a child.
            internal void Click(View target)
            {
                for (View view = target; view != null; view = view.parent)
                {
                    if (view.Clickable)
                    {
                        if (!view.Enabled)
                        {
                            throw new InvalidOperationException(IdName(id) + " sits in a disabled clickable view.");
                        }
                        view.PerformClick();
                        return;
                    }
                    ListRow row;
                    if (view.parent == null && rows.TryGetValue(view, out row))
                    {
                        row.Click();
                        return;
                    }
                }
                View inner = Inside(target);
                if (inner != null)
                {
                    if (!inner.Enabled)
                    {
                        throw new InvalidOperationException(IdName(id) + ": the view inside it that takes the tap is disabled.");
                    }
                    inner.PerformClick();
                    return;
                }
                throw new InvalidOperationException(IdName(id) + " does not react to a tap: no click listener on it, around it or inside it.");
            }

            private static View Inside(View view)
            {
                ViewGroup group = view as ViewGroup;
                if (group == null)
                {
                    return null;
                }
                foreach (View child in group.children.Where(c => c.Visibility == ViewStates.Visible))
                {
                    View found = child.Clickable ? child : Inside(child);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }

            internal static View Named(View root, string name)
            {
                if (root == null)
                {
                    return null;
                }
                if (root.standInName == name && root.Visibility == ViewStates.Visible)
                {
                    return root;
                }
                ViewGroup group = root as ViewGroup;
                return group == null ? null : group.children.Select(c => Named(c, name)).FirstOrDefault(v => v != null);
            }

            internal static T First<T>(View root)
                where T : View
            {
                T match = root as T;
                if (match != null)
                {
                    return match;
                }
                ViewGroup group = root as ViewGroup;
                return group == null ? null : group.children.Select(First<T>).FirstOrDefault(v => v != null);
            }
        }
    }
}
