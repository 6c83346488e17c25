/*
 * Requests segment data with a GET to the segments method under the common API base address,
 * adding only the language parameter.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Core.DL
{
    public class SegmentsSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> SyncronizeSegmentsTaskAsync(CancellationToken token, string langIso3)
        {
            var url = e.a(38851) + API_METHOD_GET_SEGMENTS;
            url = url + GetLangUrlParam(langIso3, false);
            return GetApiRequestTask(url, token);
        }
    }
}
