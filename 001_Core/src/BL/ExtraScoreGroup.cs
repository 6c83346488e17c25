using System;
using System.Collections.Generic;

namespace Core.BL
{
    /// <summary>
    /// A named group of extra scores; it joins its event's ExtraScores.
    /// </summary>
    [Serializable]
    public class ExtraScoreGroup : ExtraScore
    {
        public ExtraScoreGroup(string name, SportEvent parent) : base(name)
        {
            this.Values = new List<ExtraScoreSingle>();
            parent.ExtraScores.Add(this);
        }

        public List<ExtraScoreSingle> Values { get; private set; }
    }
}
