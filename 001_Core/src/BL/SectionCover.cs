using System;
using System.Threading.Tasks;
using SQLite;

namespace Core.BL
{
    /// <summary>
    /// A cache row holding one section's data, serialised, with its timestamp.
    /// </summary>
    public class SectionCover<T>
    {
        /// <summary>
        /// SQLite needs a parameterless constructor to build rows when it reads the table back.
        /// </summary>
        public SectionCover()
        {
        }

        public SectionCover(T data, string section, DateTime timestamp)
        {
            this.Data = Serializer.BinarySerializeObject(data);
            this.Section = section;
            this.Timestamp = timestamp;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Section { get; set; }
        public DateTime Timestamp { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// TData is separate from T but must be the type that was serialised into Data, which the
        /// other constructor takes as T.
        /// </summary>
        public Task<TData> GetCover<TData>()
        {
            return Serializer.BinaryDeserializeObjectAsync<TData>(this.Data);
        }
    }
}
