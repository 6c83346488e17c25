using System;
using System.Collections.Generic;
using Core.BL;
using Core.DL;

namespace Core
{
    /// <summary>
    /// Checks the attributes of a parsed JSON object (a Dictionary&lt;string, object&gt;). A
    /// whole number is accepted where a double is asked for, as the JSON parser gives it as long.
    /// </summary>
    public static class BaseParser
    {
        /// <summary>
        /// Throws when json is not an object, or the attribute is missing, null or of another
        /// type.
        /// </summary>
        public static void CheckAttribute(this object json, string name, Type type, string path)
        {
            var value = GetValue(json, name, path);
            if (value == null)
                throw new Exception(string.Format("{0}: attribute '{1}' is missing", path, name));
            CheckType(value, name, type, path);
        }

        /// <summary>
        /// False when the attribute is missing or null; throws when json is not an object or the
        /// attribute is of another type.
        /// </summary>
        public static bool HasOptionalAttribute(this object json, string name, Type type, string path = null)
        {
            var value = GetValue(json, name, path);
            if (value == null)
                return false;
            CheckType(value, name, type, path);
            return true;
        }

        /// <summary>
        /// True when the server answered that the modifyDate sent is too old, so a full snapshot
        /// has to be requested.
        /// </summary>
        public static bool IsSnapshotRequestNedded(ApiCallCompletedEventArgs args)
        {
            return args != null && args.Error != null && args.Error.ErrorType == CallError.ErrorTypes.API
                && args.Error.Code == (long)APIErrorCodes.UpdateModifyDateExpired;
        }

        private static object GetValue(object json, string name, string path)
        {
            var dictionary = json as Dictionary<string, object>;
            if (dictionary == null)
                throw new Exception(string.Format("{0}: an object was expected, found {1}", path, json == null ? "null" : json.GetType().Name));
            object value;
            return dictionary.TryGetValue(name, out value) ? value : null;
        }

        private static void CheckType(object value, string name, Type type, string path)
        {
            if (type.IsInstanceOfType(value) || (type == typeof(double) && value is long))
                return;
            throw new Exception(string.Format("{0}: attribute '{1}' must be {2}, found {3}", path, name, type.Name, value.GetType().Name));
        }
    }
}
