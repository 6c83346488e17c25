using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    [Serializable]
    public class Championship
    {
        /// <summary>
        /// The championship joins its sport's Championships unless one with its id is there.
        /// </summary>
        public Championship(long id, string name, SportType parent)
        {
            this.Id = id;
            this.Name = name;
            this.Parent = parent;
            this.Events = new Dictionary<long, SportEvent>();
            this.EventsCountByPeriod = new Dictionary<string, long>();
            if (parent != null && !parent.Championships.ContainsKey(id))
                parent.Championships.Add(id, this);
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public SportType Parent { get; set; }
        public Dictionary<long, SportEvent> Events { get; set; }
        public long Order { get; set; }
        public long EventsCount { get; set; }
        public bool IsLongTerm { get; set; }
        public DateTime? ClosestEvent { get; set; }
        public Dictionary<string, long> EventsCountByPeriod { get; set; }
        public List<string> OrderingRules { get; private set; }

        /// <summary>
        /// A copy with dictionaries of its own, holding the same events and the same Parent, so
        /// the copy's events or parent can be replaced without touching this championship. The
        /// copy is not added to the parent's championships.
        /// </summary>
        public object Clone()
        {
            Championship copy = (Championship)this.MemberwiseClone();
            copy.Events = new Dictionary<long, SportEvent>(this.Events);
            copy.EventsCountByPeriod = new Dictionary<string, long>(this.EventsCountByPeriod);
            return copy;
        }

        /// <summary>
        /// The rules name the event fields to order by ("order", "number", "begin_time" or
        /// "name"), first rule first.
        /// </summary>
        public void SetOrderingRules(List<object> rules)
        {
            this.OrderingRules = rules.Select(r => Convert.ToString(r)).ToList();
        }

        /// <summary>
        /// Orders the events by the ordering rules; without rules, by begin time, then order. The
        /// earliest begin time becomes ClosestEvent.
        /// </summary>
        public void SortEvents()
        {
            if (this.Events.Count > 0)
                this.ClosestEvent = this.Events.Values.Min(e => e.BeginTime);
            var rules = this.OrderingRules != null && this.OrderingRules.Count > 0
                ? this.OrderingRules
                : new List<string> { "begin_time", "order" };
            IOrderedEnumerable<SportEvent> ordered = null;
            foreach (var rule in rules)
            {
                Func<SportEvent, object> key = EventKey(rule);
                if (key == null)
                    continue;
                ordered = ordered == null ? this.Events.Values.OrderBy(key) : ordered.ThenBy(key);
            }
            if (ordered != null)
                this.Events = ordered.ToDictionary(e => e.Id);
        }

        private static Func<SportEvent, object> EventKey(string rule)
        {
            switch (rule)
            {
                case "order": return e => e.Order;
                case "number": return e => e.Number;
                case "begin_time": return e => e.BeginTime;
                case "name": return e => e.Name ?? "";
                default: return null;
            }
        }
    }
}
