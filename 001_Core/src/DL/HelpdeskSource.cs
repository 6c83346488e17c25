/*
 * Builds helpdesk API requests. Each method builds a URL from the helpdesk base address, a
 * per-operation format template, escaped identifiers and the language parameter, then hands it to
 * the inherited GET or POST helper and returns the pending task without awaiting it. Message text,
 * email, username and user id travel as form parameters in POST bodies rather than in the URL. The
 * base address is read from the current user settings on every call, so a changed HostHelpdesk
 * affects only later requests. When TEST is set, TestString is appended to the URL last.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DL
{
    public class HelpdeskSource : BaseSource
    {
        /// <summary>
        /// When HostHelpdesk is null or empty a fixed address is used; otherwise the setting is
        /// placed between a prefix and a suffix, so it supplies only the host part of the address.
        /// </summary>
        protected string GetHelpdeskBaseUrl()
        {
            return (string.IsNullOrEmpty(SettingsManager.CurrentUserSettings.HostHelpdesk)) ? e.a(41404) : e.a(41351) + SettingsManager.CurrentUserSettings.HostHelpdesk + e.a(41375);

        }

        /// <summary>
        /// Posts a message into the dialog identified by id and accessToken. It uses the same URL
        /// template as ListMessagesTask and differs only in using POST and carrying the message in
        /// the body.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> AddMessageTask(CancellationToken token, long id, long accessToken, string message, long timestamp, string deviceId, string langIso3)
        {
            var url = GetHelpdeskBaseUrl() + e.a(41070);
            // Template placeholders are filled as {0} id, {1} access token and {2} device id. A
            // null deviceId makes Uri.EscapeDataString throw before any request is made.
            var url2 = string.Format(url, id, Uri.EscapeDataString(accessToken.ToString()), Uri.EscapeDataString(deviceId));
            url2 = url2 + GetModifyDateParam(timestamp, false);
            url2 = url2 + GetLangUrlParam(langIso3, false);


            var parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>(e.a(41366), message));

            if (TEST)
                url2 += TestString;

            return PostApiRequestTask(url2, parameters, token);
        }

        /// <summary>
        /// Fetches the dialog's messages with GET. md goes through GetModifyDateParam exactly as
        /// AddMessageTask passes its timestamp.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> ListMessagesTask(CancellationToken token, long id, long accessToken, long md, string deviceId, string langIso3)
        {
            var url = GetHelpdeskBaseUrl() + e.a(41070);
            url = string.Format(url, id, Uri.EscapeDataString(accessToken.ToString()), Uri.EscapeDataString(deviceId));
            url = url + GetModifyDateParam(md, false);
            url = url + GetLangUrlParam(langIso3, false);
            if (TEST)
                url += TestString;
            return GetApiRequestTask(url, token);
        }

        /// <summary>
        /// Opens a helpdesk session for login in a group. uid is posted only when it has a value,
        /// and message only when it has non-whitespace text, so a blank message sends no message
        /// field at all.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> AuthorizeTask(CancellationToken token, string login, long? uid, long group, string message, string deviceId, string langIso3)
        {
            var url = GetHelpdeskBaseUrl() + e.a(41028);
            url = string.Format(url, Uri.EscapeDataString(login), group, Uri.EscapeDataString(deviceId));
            url = url + GetLangUrlParam(langIso3, false);
            var parameters = new List<KeyValuePair<string, string>>();
            if (uid.HasValue)
                parameters.Add(new KeyValuePair<string, string>(e.a(41009), uid.ToString()));
            if (!string.IsNullOrWhiteSpace(message))
                parameters.Add(new KeyValuePair<string, string>(e.a(41366), message));

            if (TEST)
                url += TestString;

            return PostApiRequestTask(url, parameters, token);
        }


        /// <summary>
        /// Only the escaped device id and the language go into the URL; no dialog id or token is
        /// sent.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> CallOperatorsTask(CancellationToken token, string deviceId, string langIso3)
        {
            var url = GetHelpdeskBaseUrl() + e.a(41013);
            url = string.Format(url, Uri.EscapeDataString(deviceId));
            url = url + GetLangUrlParam(langIso3, false);
            if (TEST)
                url += TestString;
            return GetApiRequestTask(url, token);

        }

        /// <summary>
        /// Unlike AuthorizeTask, this always adds the message, email and username fields, whatever
        /// their content, and adds uid only when present.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> SendMailTask(CancellationToken token, string message, string email, string username, long group, long? uid, string deviceId, string langIso3)
        {
            var url = GetHelpdeskBaseUrl() + e.a(40991);
            url = string.Format(url, group, Uri.EscapeDataString(deviceId));
            url = url + GetLangUrlParam(langIso3, false);

            var parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>(e.a(41366), message));
            parameters.Add(new KeyValuePair<string, string>(e.a(41214), email));
            parameters.Add(new KeyValuePair<string, string>(e.a(35752), username));

            if (uid.HasValue)
                parameters.Add(new KeyValuePair<string, string>(e.a(41009), uid.ToString()));
            if (TEST)
                url += TestString;
            return PostApiRequestTask(url, parameters, token);
        }

        /// <summary>
        /// accessToken is formatted unescaped here; as a long it would come out the same either
        /// way. There is no modify-date parameter, and the email is sent in the body.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> HistoryRequestTask(CancellationToken token, long id, long accessToken, string email, string deviceId, string langIso3)
        {
            var url = GetHelpdeskBaseUrl() + e.a(41205);
            url = string.Format(url, id, accessToken, Uri.EscapeDataString(deviceId));
            url = url + GetLangUrlParam(langIso3, false);
            var parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>(e.a(41214), email));
            if (TEST)
                url += TestString;
            return PostApiRequestTask(url, parameters, token);
        }

        /// <summary>
        /// Uses the same id, token and device id placeholders as HistoryRequestTask, but with its
        /// own template, GET and no body.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> CloseDialogTask(CancellationToken token, long id, long accessToken, string deviceId, string langIso3)
        {
            var url = GetHelpdeskBaseUrl() + e.a(41132);
            url = string.Format(url, id, accessToken, Uri.EscapeDataString(deviceId));
            url = url + GetLangUrlParam(langIso3, false);
            if (TEST)
                url += TestString;
            return GetApiRequestTask(url, token);
        }


    }
}
