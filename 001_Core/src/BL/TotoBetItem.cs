using System;

namespace Core.BL
{
    [Serializable]
    public class TotoBetItem
    {
        /// <summary>
        /// Only Id and Parent come from the constructor. Unlike SportEvent, the item adds itself to
        /// no list of parent.
        /// </summary>
        public TotoBetItem(long id, TotoItem parent)
        {
            this.Id = id;
            this.Parent = parent;
        }

        public long Id { get; set; }
        public TotoItem Parent { get; set; }
        public long Win { get; set; }
        public long IdSport { get; set; }
        public long IdChamp { get; set; }
        public long IdBetLine { get; set; }
        public long IdFirstTeam { get; set; }
        public long IdSecondTeam { get; set; }
        public int Order { get; set; }
        public DateTime Date { get; set; }
        public string EventTitle { get; set; }
        public string ChampName { get; set; }
        public string Score { get; set; }
        public double PWinFirst { get; set; }
        public double PWinDraw { get; set; }
        public double PWinSecond { get; set; }
        public double PFirst { get; set; }
        public double PDraw { get; set; }
        public double PSecond { get; set; }
        /// <summary>
        /// The three Checked flags are independent, and nothing here limits how many are set.
        /// </summary>
        public bool IsFirstChecked { get; set; }
        public bool IsDrawChecked { get; set; }
        public bool IsSecondChecked { get; set; }
    }
}
