using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

namespace Core.DL
{
    public partial class BaseSource
    {
        #region Events

        public delegate void WebSocketEventHandler(object sender, WebSocketType args);
        public delegate void WebSocketMessageReceivedEventHandler(object sender, WebSocketMessageRawDataReceivedEventArgs args);

        #endregion

        /// <summary>
        /// GET variant: the shared overload receives null for both lists, so it must handle null
        /// there.
        /// </summary>
        public async Task<ApiCallCompletedEventArgs> MfsApiCallAsync( string service_in, CancellationToken c, string function_in, string query_in, int timeout_in )
        { return await MfsApiCallAsync(service_in, c, HttpMethod.Get, function_in, query_in, timeout_in, null, null); }

        /// <summary>
        /// Picking this overload is what makes the call a POST; both lists are passed through
        /// unchanged to the shared overload.
        /// </summary>
        public async Task<ApiCallCompletedEventArgs> MfsApiCallAsync( string service_in, CancellationToken c, string function_in, string query_in, int timeout_in, List<KeyValuePair<string, string>> p, List<string> l )
        { return await MfsApiCallAsync(service_in, c, HttpMethod.Post, function_in, query_in, timeout_in, p, l); }

        /// <summary>
        /// Shared overload: service, function and query are joined in that order into the URL,
        /// which is sent with the given method and lists. timeout_in is not applied; the shared
        /// client's own timeout holds.
        /// </summary>
        private async Task<ApiCallCompletedEventArgs> MfsApiCallAsync( string service_in, CancellationToken c, HttpMethod method, string function_in, string query_in, int timeout_in, List<KeyValuePair<string, string>> p, List<string> l )
        { return await _MakeAPIRequestCall(null, c, method, service_in + function_in + query_in, null, 0, p, l); }
    }
}
