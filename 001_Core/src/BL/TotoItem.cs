using System;
using System.Collections.Generic;

namespace Core.BL
{
    [Serializable]
    public class TotoItem
    {
        public TotoItem(long id)
        {
            this.Id = id;
            // Both lists start empty, so callers can add without null checks.
            this.BetChampsList = new Dictionary<long, TotoChampItem>();
            this.TotoWinList = new List<WinList>();
        }

        public long Id { get; set; }
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public double Pool { get; set; }
        public double Jackpot { get; set; }
        public double BaseMinBet { get; set; }
        public long BetsCount { get; set; }
        public long VariantsCount { get; set; }
        public long VjStatus { get; set; }
        public string Hash { get; set; }
        public TotoStatus Status { get; set; }
        public TotoType Type { get; set; }
        public JackpotTypeEnum JackpotType { get; set; }
        public Dictionary<long, TotoChampItem> BetChampsList { get; set; }
        public List<WinList> TotoWinList { get; set; }

        /// <summary>
        /// Keep the numbers of these enums: serialised draws store the numeric value.
        /// </summary>
        public enum TotoStatus
        {
            Open = 0,
            Closed = 1,
            Calculated = 2
        }

        public enum TotoType
        {
            Current = 0,
            Archive = 1
        }

        public enum JackpotTypeEnum
        {
            None = 0,
            Fixed = 1,
            Accumulated = 2
        }

        /// <summary>One payout tier: how many events are guessed, and what it pays.</summary>
        [Serializable]
        public struct WinList
        {
            public long EventsCount;
            public long BetsCount;
            public double Sum;
            public double BetSum;
            public double PayPerRub;
        }
    }
}
