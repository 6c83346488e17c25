using System;
using System.Threading.Tasks;
using Core.BL.Managers;
using SQLite;

namespace Core.BL
{
    /// <summary>
    /// A cache row holding the scores of one date in one language, serialised.
    /// </summary>
    public class GetScoresCompletedEventArgsCover
    {
        /// <summary>
        /// SQLite needs a parameterless constructor to build rows when it reads the table back.
        /// </summary>
        public GetScoresCompletedEventArgsCover()
        {
        }

        public GetScoresCompletedEventArgsCover(ScoresManager.GetScoresCompletedEventArgs scores, DateTime date, string langIso3)
        {
            this.Data = Serializer.BinarySerializeObject(scores);
            this.Date = date;
            this.LangIso3 = langIso3;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string LangIso3 { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// T must be the type that was serialised into Data; rows made by the other constructor
        /// hold a ScoresManager.GetScoresCompletedEventArgs.
        /// </summary>
        public Task<T> GetCover<T>()
        {
            return Serializer.BinaryDeserializeObjectAsync<T>(this.Data);
        }
    }
}
