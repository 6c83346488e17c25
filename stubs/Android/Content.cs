// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res,
// Android.Preferences, Android.Provider, Android.Net, Android.Telephony and Android.OS types that
// the app calls: contexts, intents, bundles, preferences, package info, resources and device facts.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext
        {
            get { return Android.App.Application.Context; }
        }

        public virtual ContentResolver ContentResolver
        {
            get { return Device.ContentResolver; }
        }

        public virtual Android.Content.PM.PackageManager PackageManager
        {
            get { return Device.PackageManager; }
        }

        public virtual string PackageName
        {
            get { return Device.PackageName; }
        }

        public virtual Android.Content.Res.Resources Resources
        {
            get { return Device.Resources; }
        }

        public virtual Android.Content.Res.Resources.Theme Theme
        {
            get { return new Android.Content.Res.Resources.Theme(); }
        }

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            string path = Device.ExternalFilesFolder;
            if (!string.IsNullOrEmpty(type))
            {
                path = System.IO.Path.Combine(path, type);
            }
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return Device.GetSystemService(this, name);
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.Navigator.Start(intent, this as Android.App.Activity, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual ComponentName StartService(Intent service)
        {
            return Device.StartService(service);
        }

        public virtual bool StopService(Intent name)
        {
            return Device.StopService(name);
        }
    }

    public class ContextWrapper : Context
    {
        public Context BaseContext
        {
            get { return Device.BaseContext; }
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        private readonly string className;

        internal ComponentName(Type type)
        {
            className = type.FullName;
        }

        public override string ToString()
        {
            return className;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x00008000,
        ReorderToFront = 0x00020000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";

        internal readonly Android.OS.Bundle extras = new Android.OS.Bundle();
        internal readonly List<string> categories = new List<string>();
        internal string mimeType;

        public Intent()
        {
        }

        /// <summary>
        /// packageContext is ignored here; on Android the component also takes the package of that
        /// context.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        // The class the intent names explicitly, or null for an implicit intent.
        internal Type Component { get; private set; }

        public string Action { get; set; }

        internal Android.Net.Uri Data { get; private set; }

        internal ActivityFlags Flags { get; private set; }

        public Intent AddCategory(string category)
        {
            categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            mimeType = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            mimeType = type;
            return this;
        }

        public Intent SetType(string type)
        {
            Data = null;
            mimeType = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, long[] value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, byte[] value)
        {
            extras.Put(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.GetString(name);
        }

        public long GetLongExtra(string name, long defaultValue)
        {
            return extras.GetLong(name, defaultValue);
        }

        public long[] GetLongArrayExtra(string name)
        {
            return extras.GetLongArray(name);
        }

        public byte[] GetByteArrayExtra(string name)
        {
            return extras.GetByteArray(name);
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            if (Action != null)
            {
                parts.Add("act=" + Action);
            }
            if (categories.Count > 0)
            {
                parts.Add("cat=" + string.Join(",", categories));
            }
            if (Data != null)
            {
                parts.Add("dat=" + Data);
            }
            if (mimeType != null)
            {
                parts.Add("typ=" + mimeType);
            }
            if (Flags != 0)
            {
                parts.Add("flg=" + Flags);
            }
            if (Component != null)
            {
                parts.Add("cmp=" + Component.FullName);
            }
            if (extras.Count > 0)
            {
                parts.Add("extras=" + string.Join(",", extras.Keys));
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; private set; }
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor Edit();

        bool GetBoolean(string key, bool defValue);

        long GetLong(string key, long defValue);

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        void Apply();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutString(string key, string value);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public enum Permission
    {
        Granted = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; set; }

        public string VersionName { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Device.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo
            {
                VersionCode = Device.VersionCode,
                VersionName = Device.VersionName
            };
        }

        // No other app is installed here, so no activity answers an intent from outside the app.
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            return new List<ResolveInfo>();
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; }
    }

    public class Resources : Java.Lang.Object
    {
        private readonly Configuration configuration = new Configuration();
        private readonly Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();

        internal Resources()
        {
        }

        public Configuration Configuration
        {
            get
            {
                configuration.Locale = configuration.Locale ?? Java.Util.Locale.Default;
                return configuration;
            }
        }

        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get { return displayMetrics; }
        }

        public Android.Graphics.Color GetColor(int id)
        {
            return Android.Graphics.Color.ParseColor(Device.Table.GetValue("Color", "color", id));
        }

        public int GetDimensionPixelSize(int id)
        {
            string text = Device.Table.GetValue("Dimension", "dimen", id).Trim();
            string number = new string(text.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            float value = float.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
            // Every unit but px is scaled as dp here, so sp, pt, in and mm values come out wrong;
            // on Android each unit has its own scale.
            if (!text.EndsWith("px", StringComparison.Ordinal))
            {
                value = value * (int)displayMetrics.DensityDpi / 160f;
            }
            // Math.Round rounds halves to even, so 10.5 gives 10 where Android gives 11. Android
            // also turns a nonzero size below one pixel into 1 or -1, and this stub returns 0.
            return (int)Math.Round(value);
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return Device.Table.GetIdentifier(name, defType, defPackage);
        }

        public int GetInteger(int id)
        {
            return int.Parse(Device.Table.GetValue("Integer", "integer", id), System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetString(int id)
        {
            return Device.Table.GetString(id);
        }

        public string[] GetStringArray(int id)
        {
            return Device.Table.GetStringArray(id);
        }

        public string GetText(int id)
        {
            return Device.Table.GetString(id);
        }

        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics)
        {
            // Only the locale is taken over here, and the metrics are ignored; on Android,
            // UpdateConfiguration applies the whole configuration and the new display metrics.
            if (config != null && config.Locale != null)
            {
                configuration.Locale = config.Locale;
            }
        }

        // The app's theme: an attribute's value is the <item type="attr" name="..."> of that name
        // in the values files (a colour, or a reference to one). As on a device, an attribute the
        // theme does not give resolves to false.
        public class Theme : Java.Lang.Object
        {
            internal Theme()
            {
            }

            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                string value;
                try
                {
                    value = Device.Table.GetValue("Attribute", "attr", resid);
                }
                catch (NotFoundException)
                {
                    return false;
                }
                outValue.Data = Android.Graphics.Color.ParseColor(value).ToArgb();
                return true;
            }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
        {
            return Device.GetPreferences(Device.PackageName + "_preferences");
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // Every name but android_id gives null in this stub; on Android, Secure.GetString
                // returns any stored secure setting.
                return name == "android_id" ? Device.AndroidId : null;
            }
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + file.Path);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public bool IsConnectedOrConnecting
        {
            get { return true; }
        }
    }

    // The machine counts as always connected: one network, connected.
    public class ConnectivityManager : Java.Lang.Object
    {
        private readonly NetworkInfo network = new NetworkInfo();

        internal ConnectivityManager()
        {
        }

        public NetworkInfo ActiveNetworkInfo
        {
            get { return network; }
        }

        public NetworkInfo[] GetAllNetworkInfo()
        {
            return new[] { network };
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        internal TelephonyManager()
        {
        }

        public string DeviceId
        {
            // A fixed string is returned without a permission check; on Android, reading this
            // without READ_PHONE_STATE throws SecurityException.
            get { return "000000000000000"; }
        }

        public string SimSerialNumber
        {
            get { return "89000000000000000000"; }
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal int Count
        {
            get { return values.Count; }
        }

        internal IEnumerable<string> Keys
        {
            get { return values.Keys; }
        }

        internal void Put(string key, object value)
        {
            values[key] = value;
        }

        private T Get<T>(string key, T defaultValue)
        {
            object value;
            if (key != null && values.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return defaultValue;
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            return Get(key, defaultValue);
        }

        public byte[] GetByteArray(string key)
        {
            return Get<byte[]>(key, null);
        }

        public int GetInt(string key)
        {
            return Get(key, 0);
        }

        public int[] GetIntArray(string key)
        {
            return Get<int[]>(key, null);
        }

        internal long GetLong(string key, long defaultValue)
        {
            return Get(key, defaultValue);
        }

        public long[] GetLongArray(string key)
        {
            return Get<long[]>(key, null);
        }

        public string GetString(string key)
        {
            return Get<string>(key, null);
        }

        public string[] GetStringArray(string key)
        {
            return Get<string[]>(key, null);
        }

        public void PutBoolean(string key, bool value)
        {
            Put(key, value);
        }

        public void PutByteArray(string key, byte[] value)
        {
            Put(key, value);
        }

        public void PutInt(string key, int value)
        {
            Put(key, value);
        }

        public void PutIntArray(string key, int[] value)
        {
            Put(key, value);
        }

        public void PutLongArray(string key, long[] value)
        {
            Put(key, value);
        }

        public void PutString(string key, string value)
        {
            Put(key, value);
        }

        public void PutStringArray(string key, string[] value)
        {
            Put(key, value);
        }
    }

    public enum BuildVersionCodes
    {
        GingerbreadMr1 = 10,
        Honeycomb = 11,
        P = 28
    }

    public static class Build
    {
        public static string CpuAbi
        {
            get { return "x86_64"; }
        }

        public static string Manufacturer
        {
            get { return "StandIn"; }
        }

        public static string Model
        {
            get { return "StandIn Phone"; }
        }

        public static class VERSION
        {
            public static string Release
            {
                get { return "9"; }
            }

            public static BuildVersionCodes SdkInt
            {
                // Always P here, whatever API level the code targets; on Android this is the
                // running device's level.
                get { return BuildVersionCodes.P; }
            }
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                System.IO.Directory.CreateDirectory(Device.ExternalStorageFolder);
                return new Java.IO.File(Device.ExternalStorageFolder);
            }
        }
    }

    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper main = new Looper();

        private Looper()
        {
        }

        public static Looper MainLooper
        {
            get { return main; }
        }
    }

    // Every looper here is the main one: a post goes to the host's single UI queue.
    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
        }

        /// <summary>
        /// Always true here; on Android, Post returns false when the looper is quitting.
        /// </summary>
        public bool Post(Action action)
        {
            UiQueue.Post(action);
            return true;
        }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime()
        {
            return System.Environment.TickCount64;
        }
    }
}
