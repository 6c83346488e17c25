using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    [Serializable]
    public class SportType
    {
        public SportType()
        {
            this.Championships = new Dictionary<long, Championship>();
            this.EventsCountByPeriod = new Dictionary<string, long>();
        }

        public SportType(long id, string name) : this()
        {
            this.Id = id;
            this.Name = name;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public long Order { get; set; }
        public long EventsCount { get; set; }
        public DateTime? ClosestEvent { get; set; }
        public Dictionary<string, long> EventsCountByPeriod { get; set; }
        public Dictionary<long, Championship> Championships { get; set; }

        /// <summary>
        /// A copy with dictionaries of its own, holding the same championships, so the copy's
        /// championships can be replaced without touching this sport.
        /// </summary>
        public object Clone()
        {
            SportType copy = (SportType)this.MemberwiseClone();
            copy.EventsCountByPeriod = new Dictionary<string, long>(this.EventsCountByPeriod);
            copy.Championships = new Dictionary<long, Championship>(this.Championships);
            return copy;
        }

        /// <summary>
        /// Orders the championships by their Order, then by name. The closest of their
        /// ClosestEvent becomes the sport's.
        /// </summary>
        public void SortChampionships()
        {
            if (this.Championships.Values.Any(c => c.ClosestEvent.HasValue))
                this.ClosestEvent = this.Championships.Values.Where(c => c.ClosestEvent.HasValue).Min(c => c.ClosestEvent);
            this.Championships = this.Championships.Values.OrderBy(c => c.Order).ThenBy(c => c.Name).ToDictionary(c => c.Id);
        }

        /// <summary>
        /// Returns the sports ordered by their Order, then by name.
        /// </summary>
        public static Dictionary<long, SportType> SortSports(Dictionary<long, SportType> sports)
        {
            return sports.Values.OrderBy(s => s.Order).ThenBy(s => s.Name).ToDictionary(s => s.Id);
        }
    }
}
