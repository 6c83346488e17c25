/*
 * Requests the current server time with a GET. Unlike the other sources here, it passes true to
 * GetLangUrlParam and never appends TestString.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Core.DL
{
    public class TimeZoneSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> GetCurrentServerTimeTask(CancellationToken token, string LangIso3)
        {
            var url = e.a(38851) + API_METHOD_GET_SERVER_TIME;

            url = url + GetLangUrlParam(LangIso3, true);
            return GetApiRequestTask(url, token);
        }
    }
}
