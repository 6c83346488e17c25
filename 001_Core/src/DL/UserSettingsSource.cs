/*
 * Reads and updates user settings at the common API base address. The read is a GET keyed by a
 * modify-date value and an optional device token. The update is a POST that carries the language
 * in its body.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace Core.DL
{
    public class UserSettingsSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> GetUserSettingsTask(CancellationToken token, long md, string deviceToken = null)
        {
            var url = e.a(38851) + API_METHOD_GET_USER_SETTINGS + string.Format(e.a(40435), md);
            // The device-token fragment is appended and formatted only when a non-empty token is
            // given; otherwise the URL holds just the md parameter.
            if (!string.IsNullOrEmpty(deviceToken))
            {
                url += e.a(42857);
                url = string.Format(url, Uri.EscapeDataString(deviceToken));
            }

            return GetApiRequestTask(url, token);
        }




        /// <summary>
        /// DeviceToken is required here, since null makes Uri.EscapeDataString throw. The language
        /// goes in the POST body rather than the URL.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> UpdateUserSettingsTask(CancellationToken token, string DeviceToken, string langIso3)
        {
            var url = e.a(38851) + API_METHOD_UPDATE_USER_SETTINGS + e.a(42850);
            url = string.Format(url, Uri.EscapeDataString(DeviceToken));

            var parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>(e.a(37214), langIso3));
            

            return PostApiRequestTask(url, parameters, token);
        }

    }
}
