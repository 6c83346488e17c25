using System;

namespace Core.BL
{
    [Serializable]
    public class HelpdeskMessage
    {
        public HelpdeskMessage(long id, StatusEnum status, string message, DateTime creationDate, long creationTimestamp)
        {
            this.Id = id;
            this.Status = status;
            this.Message = message;
            this.CreationDate = creationDate;
            this.CreationTimestamp = creationTimestamp;
        }

        public long Id { get; set; }
        public StatusEnum Status { get; set; }
        public string Message { get; set; }
        public DateTime CreationDate { get; set; }
        public long CreationTimestamp { get; set; }
        /// <summary>
        /// The constructor leaves Username null; it holds a value only once assigned.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Keep these numbers: a serialised message stores the enum's numeric value, so renumbering
        /// changes how stored messages read back.
        /// </summary>
        public enum StatusEnum
        {
            FromUser = 0,
            FromOperator = 1,
            System = 2
        }
    }
}
