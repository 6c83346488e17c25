using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core.BL
{
    /// <summary>
    /// The application's own key-value settings, kept in one JSON file that Commit writes.
    /// </summary>
    public class LocalSettings
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private string path;

        /// <summary>
        /// Reads the file at path, or starts empty; with createIfMissing the file is written at
        /// once.
        /// </summary>
        public void Initialize(string path, bool createIfMissing)
        {
            // Every member locks values, so loading, reads, puts and Commit run one at a time
            // across threads.
            lock (values)
            {
                this.path = path;
                // Clearing first means a second Initialize with another path keeps none of the old
                // file's keys.
                values.Clear();
                if (File.Exists(path))
                {
                    var stored = fastJSON.JSON.Parse(File.ReadAllText(path)) as Dictionary<string, object>;
                    // A file whose JSON is not an object leaves the settings empty rather than
                    // half filled.
                    if (stored != null)
                        foreach (var pair in stored)
                            values[pair.Key] = pair.Value;
                }
                else if (createIfMissing)
                    Commit();
            }
        }

        /// <summary>
        /// Changes stay in memory until Commit. Returns this so that puts can be chained.
        /// </summary>
        public LocalSettings PutValue(string key, object value)
        {
            lock (values)
                values[key] = value;
            return this;
        }

        public LocalSettings PutStringList(string key, IEnumerable<string> list)
        {
            // Stored as List<object>, the only shape GetStringList accepts.
            return PutValue(key, list.Cast<object>().ToList());
        }

        public string GetString(string key, string defaultValue)
        {
            object value;
            lock (values)
                return values.TryGetValue(key, out value) && value != null ? Convert.ToString(value) : defaultValue;
        }

        public List<string> GetStringList(string key, List<string> defaultValue)
        {
            object value;
            lock (values)
                return values.TryGetValue(key, out value) && value is List<object> ? ((List<object>)value).Select(i => Convert.ToString(i)).ToList() : defaultValue;
        }

        public long GetLong(string key, long defaultValue)
        {
            object value;
            // Convert.ToInt64 also takes doubles and numeric strings. A double 2.5 rounds to even,
            // giving 2, and a non-numeric string throws.
            lock (values)
                return values.TryGetValue(key, out value) && value != null ? Convert.ToInt64(value) : defaultValue;
        }

        public double GetDouble(string key, double defaultValue)
        {
            object value;
            lock (values)
                return values.TryGetValue(key, out value) && value != null ? Convert.ToDouble(value) : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            object value;
            // Only a stored bool counts. The string "true" returns defaultValue.
            lock (values)
                return values.TryGetValue(key, out value) && value is bool ? (bool)value : defaultValue;
        }

        /// <summary>Writes every value to the file given to Initialize.</summary>
        public void Commit()
        {
            lock (values)
            {
                // Before Initialize there is no path, so Commit writes nothing.
                if (path == null)
                    return;
                var folder = Path.GetDirectoryName(path);
                // A bare file name has no folder to create.
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllText(path, fastJSON.JSON.ToJSON(values));
            }
        }
    }
}
