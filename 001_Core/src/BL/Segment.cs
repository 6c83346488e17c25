using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    /// <summary>
    /// A user segment: which sections of the service it may use.
    /// </summary>
    [Serializable]
    public class Segment
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public List<string> Sections { get; set; }

        /// <summary>
        /// Reads {"Id": long, "Name": string, "Sections"?: [string]}; a missing or badly typed
        /// required attribute throws.
        /// </summary>
        public static Segment FromJSON(object json)
        {
            BaseParser.CheckAttribute(json, "Id", typeof(long), "Segment");
            BaseParser.CheckAttribute(json, "Name", typeof(string), "Segment");
            var data = json as Dictionary<string, object>;
            var segment = new Segment { Id = (long)data["Id"], Name = Convert.ToString(data["Name"]), Sections = new List<string>() };
            if (BaseParser.HasOptionalAttribute(json, "Sections", typeof(List<object>), "Segment"))
                segment.Sections = (data["Sections"] as List<object>).Select(s => Convert.ToString(s)).ToList();
            return segment;
        }
    }
}
