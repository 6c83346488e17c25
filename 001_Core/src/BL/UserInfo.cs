using System;

namespace Core.BL
{
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// State is a raw long with no enum here. The constructor sets every field.
        /// </summary>
        public UserInfo(long id, string login, long state)
        {
            this.Id = id;
            this.Login = login;
            this.State = state;
        }

        public long Id { get; set; }
        public string Login { get; set; }
        public long State { get; set; }
    }
}
