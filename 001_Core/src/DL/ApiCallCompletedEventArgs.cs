/*
 * Carries the result of an API call to its listeners. One constructor records a successful reply
 * and its URL with no error. The other records only a CallError and leaves the reply, URL and
 * payload members unset.
 */
using System.Collections.Generic;
using Core.BL;

namespace Core.DL
{
    public class ApiCallCompletedEventArgs : BaseApiCallCompletedEventArgs
    {
        public string Json { get; set; }
        public byte[] CompressedJson { get; set; }
        public List<long> ExtrasToParse { get; set; }
        public APIActionCodes ApiAction { get; set; }

        public ApiCallCompletedEventArgs(Dictionary<string, object> reply, string url, APIActionCodes apiAction = APIActionCodes.NoAction) : base(null)
        {
            Reply = reply;
            Url = url;
            ApiAction = apiAction;
        }

        public ApiCallCompletedEventArgs(CallError error, APIActionCodes apiAction = APIActionCodes.NoAction) : base(error)
        {
            ApiAction = apiAction;
        }
    }
}
