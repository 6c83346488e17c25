/*
 * Records a payload error with its local creation time, URL and message, and computes an MD5-based
 * hash of URL plus message once, in the constructor. Equals and GetHashCode compare only that
 * hash, so two reports with the same URL and message are equal whatever their dates or sent flags.
 */
using System;
using Core.CoreUtils;
using System.Security.Cryptography;

namespace Core.BL
{
    [Serializable]
    public class PayloadErrorReport
    {
        public DateTime Date { get; protected set; }
        public string Url { get; protected set; }
        public string Message { get; protected set; }
        public string Hash { get; protected set; }
        /// <summary>
        /// Not part of the hash, so marking a report sent leaves its equality unchanged.
        /// </summary>
        public bool IsSent { get; set; }

        public PayloadErrorReport(string Url, string Message)
        {
            Date = DateTime.Now;
            this.Url = Url;
            this.Message = Message;
            this.IsSent = false;
            // Url and Message are assigned before this call because the hash is built from them.
            Hash = getHash();
        }

        private string getHash()
        {
            using (MD5 md5 = MD5.Create())
                return Utils.GetMd5Hash(md5, Url + Message);
        }

        public override bool Equals(object obj)
        {
            if (obj != null)
                if (obj is PayloadErrorReport)
                    return (obj as PayloadErrorReport).Hash == this.Hash;

            return false;
        }

        public override int GetHashCode()
        {
            return Hash.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("Date:{0}\nURL:{1}\nMessage:{2}", Date.ToString(), Url, Message);
        }
    }
}
