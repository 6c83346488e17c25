// Stand-in for Mono.Android's Android.App types that the app calls: Activity with its lifecycle,
// Application, IntentService, dialogs, the manifest attributes, alarms, pending intents and
// notifications. The activity stack itself lives in the host (Navigator).
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; private set; }
    }

    public class Application : ContextWrapper
    {
        public Application()
        {
        }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        // The application object the host started, or a plain one when it started none.
        public static Context Context
        {
            get { return Device.Application; }
        }

        public virtual void OnCreate()
        {
        }
    }

    public abstract class Service : ContextWrapper
    {
    }

    public abstract class IntentService : Service
    {
        /// <summary>
        /// The name is ignored in this stub, while Android names the worker thread with it.
        /// </summary>
        public IntentService(string name)
        {
        }

        protected abstract void OnHandleIntent(Intent intent);

        internal void HandleIntent(Intent intent)
        {
            OnHandleIntent(intent);
        }
    }

    public class Activity : ContextWrapper
    {
        internal ActivityState state;
        internal bool finishing;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        internal Activity resultTo;
        internal int requestCode = -1;
        internal IMenu optionsMenu;
        private FrameLayout decor;
        private LayoutInflater layoutInflater;
        private MenuInflater menuInflater;
        private Window window;
        private string title;
        private bool titleSet;

        public Activity()
        {
        }

        // The window's content root: the layout given to SetContentView goes in here.
        internal FrameLayout Decor
        {
            get { return decor ?? (decor = new FrameLayout(this)); }
        }

        public Intent Intent { get; set; }

        public LayoutInflater LayoutInflater
        {
            get { return layoutInflater ?? (layoutInflater = new LayoutInflater(this)); }
        }

        public MenuInflater MenuInflater
        {
            get { return menuInflater ?? (menuInflater = new MenuInflater(this)); }
        }

        public string Title
        {
            get { return titleSet ? title : Device.Table.LabelOf(GetType()); }
            set
            {
                title = value;
                titleSet = true;
            }
        }

        public Window Window
        {
            get { return window ?? (window = new Window()); }
        }

        public View FindViewById(int id)
        {
            return Decor.FindViewById(id);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return (T)FindViewById(id);
        }

        public virtual void SetContentView(int layoutResID)
        {
            Decor.RemoveAllChildren();
            LayoutInflater.Inflate(layoutResID, Decor, true);
        }

        public virtual void SetTitle(int titleId)
        {
            Title = GetString(titleId);
        }

        public void Finish()
        {
            Device.Navigator.Finish(this);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.Navigator.Start(intent, this, requestCode);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        /// <summary>
        /// This does nothing in this stub, while Android plays these animations on the next
        /// activity switch.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void RunOnUiThread(Action action)
        {
            UiQueue.RunOnUiThread(action);
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        // The host drives the lifecycle through these; FragmentActivity moves its fragments along.
        internal virtual void MoveFragments(ActivityState target)
        {
        }

        internal virtual void DispatchCreateOptionsMenu(IMenu menu)
        {
            OnCreateOptionsMenu(menu);
        }

        internal virtual bool DispatchOptionsItemSelected(IMenuItem item)
        {
            return OnOptionsItemSelected(item);
        }

        internal void PerformCreate()
        {
            state = ActivityState.Created;
            // This stub always passes a null bundle, while Android hands a recreated activity the
            // state saved for it.
            OnCreate(null);
            MoveFragments(ActivityState.Created);
        }

        internal void PerformStart()
        {
            state = ActivityState.Started;
            OnStart();
            MoveFragments(ActivityState.Started);
        }

        internal void PerformPostCreate()
        {
            OnPostCreate(null);
        }

        internal void PerformResume()
        {
            state = ActivityState.Resumed;
            OnResume();
            MoveFragments(ActivityState.Resumed);
        }

        internal void PerformPause()
        {
            MoveFragments(ActivityState.Started);
            state = ActivityState.Started;
            OnPause();
        }

        internal virtual void SaveFragments(Bundle outState)
        {
        }

        internal void PerformSaveInstanceState()
        {
            Bundle outState = new Bundle();
            OnSaveInstanceState(outState);
            // The filled bundle is dropped in this stub, while Android keeps it for recreating the
            // activity.
            SaveFragments(outState);
        }

        internal void PerformStop()
        {
            MoveFragments(ActivityState.Stopped);
            state = ActivityState.Stopped;
            OnStop();
        }

        internal void PerformDestroy()
        {
            MoveFragments(ActivityState.Destroyed);
            state = ActivityState.Destroyed;
            OnDestroy();
        }

        internal void PerformActivityResult(int code, Result result, Intent data)
        {
            OnActivityResult(code, result, data);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal bool cancelable = true;

        // Told when the dialog closes (a DialogFragment then removes itself).
        internal Action dismissed;

        private readonly Context context;
        private View contentView;

        public Dialog(Context context)
        {
            this.context = context;
        }

        public event EventHandler DismissEvent;

        internal Context OwnerContext
        {
            get { return context; }
        }

        internal bool IsShowing { get; private set; }

        // The dialog's view tree as the screen shows it.
        internal virtual View Content
        {
            get { return contentView; }
        }

        internal virtual string DialogTitle
        {
            get { return null; }
        }

        internal void SetContent(View view)
        {
            contentView = view;
        }

        public void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                Device.ShowDialog(this);
            }
        }

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                Device.HideDialog(this);
                if (dismissed != null)
                {
                    dismissed();
                }
                UiQueue.Post(() =>
                {
                    EventHandler handler = DismissEvent;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                });
            }
        }
    }

    public class AlertDialog : Dialog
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

        public Button GetButton(int whichButton)
        {
            return alert.GetButton(whichButton);
        }

        public void SetView(View view)
        {
            alert.SetView(view);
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

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context)
            : base(context)
        {
        }
    }

    public enum AlarmType
    {
        ElapsedRealtimeWakeup = 2
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        NoCreate = 0x20000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal PendingIntent(string kind, int requestCode, Intent intent)
        {
            Kind = kind;
            RequestCode = requestCode;
            Intent = intent;
        }

        internal string Kind { get; private set; }

        internal int RequestCode { get; private set; }

        internal Intent Intent { get; set; }

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Device.GetPendingIntent("service", requestCode, intent, flags);
        }

        public override string ToString()
        {
            return "PendingIntent { " + Kind + " #" + RequestCode + " " + Intent + " }";
        }
    }

    // Alarms are recorded, not fired: the host can list them.
    public class AlarmManager : Java.Lang.Object
    {
        internal AlarmManager()
        {
        }

        public static AlarmManager FromContext(Context context)
        {
            return Device.AlarmManager;
        }

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Device.SetAlarm(type, triggerAtMillis, operation);
        }

        public void Cancel(PendingIntent operation)
        {
            Device.CancelAlarm(operation);
        }
    }

    // Notifications are recorded: the host can list the ids posted and cancelled.
    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager()
        {
        }

        public void Cancel(int id)
        {
            Device.CancelNotification(id);
        }

        public void Notify(int id, Notification notification)
        {
            // Only the id is recorded in this stub and the notification itself is ignored, while
            // Android shows it.
            Device.PostNotification(id);
        }
    }

    public class Notification : Java.Lang.Object
    {
        private Notification()
        {
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            /// <summary>
            /// The setters ignore their values in this stub, so Build gives an empty notification;
            /// Android's builder keeps them.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel)
            {
                return this;
            }

            public Builder SetContentText(string text)
            {
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Notification Build()
            {
                return notification;
            }
        }
    }
}
