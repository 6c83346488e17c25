// Stand-in for Mono.Android's Java interop types that the app calls: Java.Lang.Object (a plain base
// class that can also carry a .NET value), ICharSequence, Java.IO.File, Java.Util.Locale and UUID,
// and Android.Runtime (JniHandleOwnership, IJavaObject, ResourceIdManager, AndroidEnvironment).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace Java.Lang
{
    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        // The .NET value this object stands for when it was made by a conversion or FromArray.
        internal object value;

        public Object()
        {
        }

        /// <summary>
        /// Both arguments are ignored here, while Mono.Android's constructor wraps the given JNI
        /// handle.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public IntPtr Handle
        {
            // Always zero in this stub. In Mono.Android a live object's handle is its JNI
            // reference.
            get { return IntPtr.Zero; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Empty in this stub, while Mono.Android releases the object's JNI reference here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public static Object FromArray<T>(T[] value)
        {
            return value == null ? null : new Object { value = value.ToArray() };
        }

        public T[] ToArray<T>()
        {
            if (!(value is IEnumerable items) || value is string)
            {
                throw new InvalidCastException("This Java.Lang.Object does not hold an array.");
            }
            return items.Cast<object>().Select(item => (T)item).ToArray();
        }

        public override string ToString()
        {
            return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : base.ToString();
        }

        private static Object Box(object v)
        {
            return new Object { value = v };
        }

        private static object Unbox(Object o)
        {
            if (o == null)
            {
                throw new InvalidCastException("Cannot convert a null Java.Lang.Object to a value.");
            }
            return o.value ?? o;
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : Box(value);
        }

        public static implicit operator Object(bool value)
        {
            return Box(value);
        }

        public static implicit operator Object(int value)
        {
            return Box(value);
        }

        public static implicit operator Object(long value)
        {
            return Box(value);
        }

        public static implicit operator Object(float value)
        {
            return Box(value);
        }

        public static implicit operator Object(double value)
        {
            return Box(value);
        }

        public static explicit operator string(Object value)
        {
            return value == null ? null : value.ToString();
        }

        public static explicit operator bool(Object value)
        {
            return Convert.ToBoolean(Unbox(value), CultureInfo.InvariantCulture);
        }

        public static explicit operator int(Object value)
        {
            return Convert.ToInt32(Unbox(value), CultureInfo.InvariantCulture);
        }

        public static explicit operator long(Object value)
        {
            return Convert.ToInt64(Unbox(value), CultureInfo.InvariantCulture);
        }

        public static explicit operator float(Object value)
        {
            return Convert.ToSingle(Unbox(value), CultureInfo.InvariantCulture);
        }

        public static explicit operator double(Object value)
        {
            return Convert.ToDouble(Unbox(value), CultureInfo.InvariantCulture);
        }
    }

    public interface ICharSequence : Android.Runtime.IJavaObject
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; private set; }

        public override string ToString()
        {
            return Path;
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        // The default locale; Host.Initialize forgets it.
        internal static Locale current;

        public Locale(string language, string country)
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
        }

        public static Locale Default
        {
            get
            {
                if (current == null)
                {
                    CultureInfo culture = CultureInfo.CurrentCulture;
                    current = culture.Equals(CultureInfo.InvariantCulture) || culture.Name.Length == 0
                        ? new Locale("en", "US")
                        : new Locale(culture.TwoLetterISOLanguageName, CountryOf(culture));
                }
                return current;
            }
            set
            {
                current = value;
            }
        }

        public string Language { get; private set; }

        public string Country { get; private set; }

        public string ISO3Language
        {
            get
            {
                try
                {
                    // An unknown language gives its two-letter code back here, while Java's
                    // getISO3Language throws MissingResourceException.
                    return new CultureInfo(Language).ThreeLetterISOLanguageName;
                }
                catch (CultureNotFoundException)
                {
                    return Language;
                }
            }
        }

        private static string CountryOf(CultureInfo culture)
        {
            try
            {
                return new RegionInfo(culture.Name).TwoLetterISORegionName;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        public override string ToString()
        {
            return Country.Length == 0 ? Language : Language + "_" + Country;
        }
    }

    public sealed class UUID : Java.Lang.Object
    {
        private readonly long mostSigBits;
        private readonly long leastSigBits;

        public UUID(long mostSigBits, long leastSigBits)
        {
            this.mostSigBits = mostSigBits;
            this.leastSigBits = leastSigBits;
        }

        public override string ToString()
        {
            string high = ((ulong)mostSigBits).ToString("x16");
            string low = ((ulong)leastSigBits).ToString("x16");
            return high.Substring(0, 8) + "-" + high.Substring(8, 4) + "-" + high.Substring(12, 4) + "-"
                + low.Substring(0, 4) + "-" + low.Substring(4, 12);
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    // On a device this copies the app's resource ids into the bound libraries; here nothing needs it.
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }

    // The host lets an exception from app code reach its caller, so this event is never raised.
    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
    }
}
