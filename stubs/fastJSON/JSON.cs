// Stand-in for the fastJSON library (not served by any registry): the calls the Core makes,
// handed on to System.Text.Json. Objects become Dictionary<string, object>, arrays List<object>,
// integers long, other numbers double, strings string, true/false bool and null null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace fastJSON
{
    public sealed class JSON
    {
        /// <summary>The instance form of the older API: Instance.Parse(json).</summary>
        public static readonly Parser Instance = new Parser();

        public sealed class Parser
        {
            public object Parse(string json)
            {
                return JSON.Parse(json);
            }
        }

        public static object Parse(string json)
        {
            using (var document = JsonDocument.Parse(json))
                return ToObject(document.RootElement);
        }


        public static string ToJSON(object obj)
        {
            return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType());
        }

        static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject())
                        dictionary[property.Name] = ToObject(property.Value);
                    return dictionary;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray())
                        list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (element.TryGetInt64(out l))
                        return l;
                    return double.Parse(element.GetRawText(), CultureInfo.InvariantCulture);
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
