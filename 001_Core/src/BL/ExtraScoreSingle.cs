using System;

namespace Core.BL
{
    /// <summary>
    /// One extra score; it joins its parent, an event's ExtraScores or a group's Values.
    /// </summary>
    [Serializable]
    public class ExtraScoreSingle : ExtraScore
    {
        public ExtraScoreSingle(long code, string value, string title, object parent) : base(title)
        {
            this.Code = code;
            this.Value = value;
            if (parent is ExtraScoreGroup)
                ((ExtraScoreGroup)parent).Values.Add(this);
            else if (parent is SportEvent)
                ((SportEvent)parent).ExtraScores.Add(this);
        }

        public long Code { get; set; }
        public string Value { get; set; }
    }
}
