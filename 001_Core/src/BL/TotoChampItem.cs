using System;
using System.Collections.Generic;

namespace Core.BL
{
    [Serializable]
    public class TotoChampItem
    {
        public TotoChampItem(long id)
        {
            this.Id = id;
            // BetsList starts empty. Nothing here ties its keys to the items' Id.
            this.BetsList = new Dictionary<long, TotoBetItem>();
        }

        public long Id { get; set; }
        public long IdSport { get; set; }
        public string Name { get; set; }
        public Dictionary<long, TotoBetItem> BetsList { get; set; }
    }
}
