using System;

namespace Core.BL
{
    [Serializable]
    public class HelpdeskMessageGroup
    {
        /// <summary>
        /// The constructor sets every field; Order is stored as given, and nothing here sorts by
        /// it.
        /// </summary>
        public HelpdeskMessageGroup(long id, long order, string name)
        {
            this.Id = id;
            this.Order = order;
            this.Name = name;
        }

        public long Id { get; set; }
        public long Order { get; set; }
        public string Name { get; set; }
    }
}
