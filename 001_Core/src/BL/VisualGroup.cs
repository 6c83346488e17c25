using System;

namespace Core.BL
{
    [Serializable]
    public class VisualGroup
    {
        /// <summary>
        /// The constructor sets every field; Order is stored as given and is not checked.
        /// </summary>
        public VisualGroup(long id, string name, long order)
        {
            this.Id = id;
            this.Name = name;
            this.Order = order;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public long Order { get; set; }
    }
}
