/*
 * Builds request URLs for a betting API and passes each one to request helpers from BaseSource,
 * returning the Task<ApiCallCompletedEventArgs> they produce. Each method starts from BaseUrl plus
 * an endpoint constant and fills in query parameters with String.Format. It then appends the
 * language parameter, and TestString when TEST is set, before calling GetApiRequestTask, or
 * PostApiRequestTask for the toto checkout. Id lists are joined with IDS_DELIMITER and sorted
 * ascending first in every method but GetOfflineEventsDetailedTask. Several overloads only supply
 * defaults (modify date 0, no id filter) and delegate to a fuller overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DL
{
    /// <summary>
    /// Keeps no state of its own beyond the delimiter constant; BaseUrl, TEST, TestString, the
    /// endpoint constants and the request helpers all come from BaseSource.
    /// </summary>
    public class BetsSource : BaseSource
    {
        /// <summary>
        /// Separator used to pack an id array into one query value, e.g. ids {4, 9, 15} become
        /// "4_9_15".
        /// </summary>
        public const string IDS_DELIMITER = "_";


        // Upcoming Events (and related stuff, such as Sport Types):
        public Task<ApiCallCompletedEventArgs> GetFutureLiveEventsTask(CancellationToken token, bool ShowEventsAfterDate, DateTime date, string langIso3)
        {
            // Format placeholders are filled in on the next statement; afterDate becomes 1 or 0
            // from ShowEventsAfterDate.
            string strUrl = BaseUrl + API_METHOD_LIVE_FUTURE_EVENTS_LIST + "?afterDate={0}&afterDateTimestamp={1}";
            // The date is written as year-month-day, a literal '+', then hour:minute:second, and
            // the '+' is not escaped here.
            strUrl = String.Format("" + strUrl
                                        , (ShowEventsAfterDate ? 1 : 0)
                                        , date.ToString("yyyy-MM-dd+HH:mm:ss")
                                        );
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        public Task<ApiCallCompletedEventArgs> GetOfflineSportsTask(CancellationToken token, string langIso3)
        {
            // The "1=1" pair opens the query string before the language parameter is appended.
            string strUrl = BaseUrl + API_METHOD_OFFLINE_SPORT_TYPES + "?1=1";
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }

        public Task<ApiCallCompletedEventArgs> GetLiveSportsTask(CancellationToken token, string langIso3)
        {
            string strUrl = BaseUrl + API_METHOD_LIVE_SPORT_TYPES + "?1=1";
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        // returns a Task representing an HTTP GET call to list the Upcoming Championships
        // (by sport)
        // Asynchronous
        public Task<ApiCallCompletedEventArgs> GetOfflineChampionshipsTask(CancellationToken token, Int64[] sportIds, string langIso3)
        {
            // An empty sportIds array gives an empty sportRlcIds value; a null array throws from
            // OrderBy before any request is made.
            string strUrl = BaseUrl + API_METHOD_OFFLINE_CHAMPIONSHIPS + "?sportRlcIds={0}";
            // Sorting before joining makes the same set of ids give the same URL in any order,
            // e.g. {30, 5, 12} becomes "5_12_30".
            strUrl = String.Format("" + strUrl
                                        , string.Join(IDS_DELIMITER, sportIds.OrderBy(p => p).ToArray())
                                        );
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        public Task<ApiCallCompletedEventArgs> GetOfflineEventsByChampTask(CancellationToken token, Int64[] championshipsIds, bool withExtras, string langIso3)
        {
            // withExtras is sent as the withresults flag, 1 when true and 0 when false.
            string strUrl = BaseUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?rlchampids={0}&withresults={1}";
            strUrl = String.Format("" + strUrl
                                        , string.Join(IDS_DELIMITER, championshipsIds.OrderBy(p => p).ToArray())
                                        , (withExtras ? 1 : 0)
                                        );
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        public Task<ApiCallCompletedEventArgs> GetOfflineEventsBySportTask(CancellationToken token, Int64[] sportIds, bool withExtras, string langIso3)
        {
            // Same endpoint and flag handling as GetOfflineEventsByChampTask, but filtered by
            // sportRlcIds instead of rlchampids.
            string strUrl = BaseUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?sportRlcIds={0}&withresults={1}";
            strUrl = String.Format("" + strUrl
                                        , string.Join(IDS_DELIMITER, sportIds.OrderBy(p => p).ToArray())
                                        , (withExtras ? 1 : 0)
                                        );
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }

        public Task<ApiCallCompletedEventArgs> GetOfflineEventsTask(CancellationToken token, string langIso3)
        {
            // No id filter here; withresults is fixed at -1.
            string strUrl = BaseUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?withresults=-1";
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        // returns a Task representing an HTTP GET call to list the Live Events
        // (by sport only)
        // Asynchronous
        public Task<ApiCallCompletedEventArgs> GetLiveEventsBySportTask(CancellationToken token, Int64[] sportIds, string langIso3)
        {
            // Passes 0 as the modify date, so the URL gets whatever GetModifyDateParam produces
            // for 0.
            return GetLiveEventsBySportTask(token, sportIds, 0, langIso3);
        }

        // returns a Task representing an HTTP GET call to list the Live Events
        // (by sport & modifyDate)
        // Asynchronous
        public Task<ApiCallCompletedEventArgs> GetLiveEventsBySportTask(CancellationToken token, Int64[] sportIds, Int64 md, string langIso3)
        {
            string strUrl = BaseUrl + API_METHOD_LIVE_EVENTS + "?sportRlcIds={0}";
            strUrl = String.Format("" + strUrl
                                        , string.Join(IDS_DELIMITER, sportIds.OrderBy(p => p).ToArray())
                                        );
            // The modify-date parameter goes after the sport filter and before the language
            // parameter.
            strUrl = strUrl + GetModifyDateParam(md);
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        public Task<ApiCallCompletedEventArgs> GetLiveEventsTask(CancellationToken token, string langIso3)
        {
            // A null id array means the URL carries no id filter at all.
            return GetLiveEventsTask(token, null, langIso3);
        }

        public Task<ApiCallCompletedEventArgs> GetLiveEventsTask(CancellationToken token, Int64[] eventIds, string langIso3)
        {
            string strUrl = BaseUrl + API_METHOD_LIVE_EVENTS + "";
            // When eventIds is null, no "?id=" part is added and the language parameter follows
            // the endpoint path directly.
            if (eventIds != null)
            {
                strUrl = strUrl + String.Format("?id={0}"
                                        , string.Join(IDS_DELIMITER, eventIds.OrderBy(p => p).ToArray())
                                        );
            }
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, string langIso3)
        {
            // Uses modify date 0 and no id filter; forced takes its default of false.
            return GetLiveEventsDetailedTask(token, 0, null, langIso3);
        }

        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, Int64[] ids, string langIso3)
        {
            return GetLiveEventsDetailedTask(token, 0, ids, langIso3);
        }

        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, Int64 md, string langIso3, bool forced = false)
        {
            // The only short overload that passes forced on; ids stay null.
            return GetLiveEventsDetailedTask(token, md, null, langIso3, forced);
        }

        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, Int64 md, Int64[] ids, string langIso3, bool forced = false)
        {
            string strUrl = BaseUrl + API_METHOD_LIVE_EVENTS_DETAILED + "";
            // As in GetLiveEventsTask, a null array leaves out the eventids parameter and its
            // leading '?'.
            if (ids != null)
            {
                strUrl = strUrl + String.Format("?eventids={0}"
                                        , string.Join(IDS_DELIMITER, ids.OrderBy(p => p).ToArray())
                                        );
            }
            strUrl = strUrl + GetModifyDateParam(md);
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            // This is the only GET in the class that passes extra arguments to GetApiRequestTask:
            // two nulls, 0 and the forced flag.
            return GetApiRequestTask(strUrl, token, null, null, 0, forced);
        }


        // returns a Task representing an HTTP GET call to list the Offline/Upcoming Events
        // (without any filter requirements, except withResults) (Base)
        // Asynchronous
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsDetailedTask(CancellationToken token, Int64[] ids, string langIso3)
        {
            // Unlike the other id-based methods, the ids are joined in the order given, not
            // sorted, so {8, 2} gives "8_2".
            string strUrl = BaseUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?eventIds={0}&withresults=-1";
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            // The {0} placeholder is filled only after the language and test parameters are
            // appended, so the whole URL passes through String.Format.
            strUrl = String.Format(strUrl
                                        , string.Join(IDS_DELIMITER, ids)
                                        );

            return GetApiRequestTask(strUrl, token);
        }


        // returns a Task representing an HTTP GET call to list the Upcoming Event Extras
        // (by event ids)
        // Asynchronous
        public Task<ApiCallCompletedEventArgs> GetOfflineExtrasTask(CancellationToken token, Int64[] eventIds, string langIso3)
        {
            // Event ids are sorted and joined like the other filters; an empty array yields an
            // empty eventIds value.
            string strUrl = BaseUrl + API_METHOD_OFFLINE_EXTRAS + "?eventIds={0}";
            strUrl = String.Format("" + strUrl
                                        , string.Join(IDS_DELIMITER, eventIds.OrderBy(p => p).ToArray())
                                        );
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }


        // returns a Task representing an HTTP GET call to list the Upcoming Event
        // (by event ids)
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsWithExtrasTask(CancellationToken token, Int64[] eventIds, Int64 md, string langIso3)
        {
            // The query is built first and gets the path prepended later; withresults is -1 when
            // ids are given and 1 for an empty array, e.g. {7, 3} gives
            // "?eventIds=3_7&withresults=-1".
            string strUrl = String.Format("?eventIds={0}&withresults={1}"
                                        , string.Join(IDS_DELIMITER, eventIds.OrderBy(p => p).ToArray())
                                        , (eventIds.Count() > 0 ? "-1" : "1") );
            // TestString is appended before wrapping, while the language parameter is added only
            // after the base address and endpoint are joined.
            strUrl = strUrl + GetModifyDateParam(md);
            if (TEST)
                strUrl += TestString;

            // The endpoint and query are joined with '/', giving BaseUrl + endpoint +
            // "/?eventIds=...".
            strUrl = String.Format("{0}{1}/{2}"
                                        , BaseUrl
                                        , API_METHOD_OFFLINE_EVENTS_DETAILED
                                        , strUrl
                                        );
            strUrl = strUrl + GetLangUrlParam(langIso3);


            return GetApiRequestTask(strUrl, token);
        }

        
        // returns a Task representing an HTTP GET call to list the Upcoming Event
        // (by event ids)
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsWithExtrasByEventTask(CancellationToken token, Int64[] eventIds, Int64 md, string langIso3)
        {
            // withresults is set as in GetOfflineEventsWithExtrasTask. Unlike that method, this
            // one appends both the language and test parameters before wrapping with BaseUrl.
            string strUrl = String.Format("?eventids={0}&withresults={1}"
                                        , string.Join(IDS_DELIMITER, eventIds.OrderBy(p => p).ToArray())
                                        , (eventIds.Count() > 0 ? "-1" : "1") );
            strUrl = strUrl + GetModifyDateParam(md);
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            strUrl = String.Format("{0}{1}/{2}"
                                        , BaseUrl
                                        , API_METHOD_OFFLINE_EVENTS_DETAILED
                                        , strUrl
                                        );

            return GetApiRequestTask(strUrl, token);
        }


        // returns a Task representing an HTTP GET call to list the Live Event Extras
        // (by event)
        public Task<ApiCallCompletedEventArgs> GetLiveExtrasTask(CancellationToken token, Int64 eventId, string langIso3)
        {
            // The event id goes into the path instead of the query, e.g. id 42 gives endpoint +
            // "/42" before the language parameter.
            string strUrl = BaseUrl + API_METHOD_LIVE_EXTRAS + "/{0}";
            strUrl = String.Format(strUrl, eventId);
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;

            return GetApiRequestTask(strUrl, token);
        }
        
        

        public Task<ApiCallCompletedEventArgs> GetTotoListTask(CancellationToken token, bool archive, Int64 page, Int64 perPage, string langIso3)
        {
            // archive chooses between the archive and the current toto list endpoints; paging uses
            // the page and perPage values as given.
            string strUrl = BaseUrl + (archive ? API_METHOD_TOTOS_ARCHIVE_LIST : API_METHOD_TOTOS_CURRENT_LIST) + "?page={0}&perPage={1}";
            strUrl = String.Format(strUrl, page, perPage);
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;


            return GetApiRequestTask(strUrl, token);
        }

        public Task<ApiCallCompletedEventArgs> GetTotoBetsListTask(CancellationToken token, Int64 Id, string authToken, string langIso3)
        {
            // authToken is inserted as the device_uuid value without encoding; "2=2" is a
            // placeholder pair at the start of the query.
            string strUrl = BaseUrl + API_METHOD_TOTO_BETS_LIST + "?2=2&toto_id={0}&device_uuid={1}";
            strUrl = String.Format(strUrl
                                        , Id
                                        , authToken
                                        );
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;


            return GetApiRequestTask(strUrl, token);
        }


        public Task<ApiCallCompletedEventArgs> TotoCheckoutTask(CancellationToken token, Int64 Id, double sum
                                                    , Int64[] evts, Int64[] win_first, Int64[] draw, Int64[] win_second
                                                    , string authToken, string hash, string langIso3)
        {
            // POST body pairs; the three fixed fields come first, then one checkout entry per
            // selected id.
            List<KeyValuePair<string, string>> arrPostParameters = new List<KeyValuePair<string, string>>();
            arrPostParameters.Add(new KeyValuePair<string, string>("bethash", hash));
            // The stake is formatted with DOUBLE_FORMAT from the base class.
            arrPostParameters.Add(new KeyValuePair<string, string>("stake", sum.ToString(DOUBLE_FORMAT)));
            arrPostParameters.Add(new KeyValuePair<string, string>("device_uuid", authToken));
            long[] arrIds;
            long curId;

            // The four outcome arrays are walked in the order win_first, draw, win_second, evts,
            // and a null array is skipped.
            arrIds = win_first;
            if (arrIds != null)
            {
                for (int i = 0; i < arrIds.Length; i++)
                {
                    curId = arrIds[i];
                    // Every group writes the same key shape with value "1", so the group an id
                    // came from is not in the pair, e.g. win_first {10} and draw {11} give
                    // checkout[10]=1 and checkout[11]=1, and an id listed twice yields duplicate
                    // keys.
                    arrPostParameters.Add(new KeyValuePair<string, string>("checkout[" + curId.ToString() + "]", "1"));
                }
            }

            arrIds = draw;
            if (arrIds != null)
            {
                for (int i = 0; i < arrIds.Length; i++)
                {
                    curId = arrIds[i];
                    arrPostParameters.Add(new KeyValuePair<string, string>("checkout[" + curId.ToString() + "]", "1"));
                }
            }

            arrIds = win_second;
            if (arrIds != null)
            {
                for (int i = 0; i < arrIds.Length; i++)
                {
                    curId = arrIds[i];
                    arrPostParameters.Add(new KeyValuePair<string, string>("checkout[" + curId.ToString() + "]", "1"));
                }
            }

            arrIds = evts;
            if (arrIds != null)
            {
                for (int i = 0; i < arrIds.Length; i++)
                {
                    curId = arrIds[i];
                    arrPostParameters.Add(new KeyValuePair<string, string>("checkout[" + curId.ToString() + "]", "1"));
                }
            }

            // device_uuid is sent both in the query and in the POST body.
            string strUrl = BaseUrl + API_METHOD_TOTO_CHECKOUT + "?1=1&toto_id={0}&device_uuid={1}";
            // Id and authToken fill toto_id and device_uuid in the query.
            strUrl = String.Format(strUrl, Id, authToken);
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;


            // The only POST in the class; the pairs above are handed to PostApiRequestTask with
            // the built URL.
            return PostApiRequestTask(strUrl, arrPostParameters, token);
        }


        public Task<ApiCallCompletedEventArgs> GetTotoBets(CancellationToken token, Int64 id, Int64 WinCount, Int64 page, Int64 perPage, string langIso3)
        {
            // The placeholders are filled after the language and test parameters are appended, so
            // they cover the whole URL.
            string strUrl = BaseUrl + API_METHOD_TOTO_BETS + "?page={0}&id={1}&perPage={2}&win_count={3}";
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;
            // The array order matches the placeholder indices, not the parameter order, e.g. id 5,
            // WinCount 2, page 1, perPage 20 gives "?page=1&id=5&perPage=20&win_count=2".
            strUrl = String.Format(strUrl, new object[] { page, id, perPage, WinCount });


            return GetApiRequestTask(strUrl, token);
        }

        public Task<ApiCallCompletedEventArgs> GetTotoWinBets(CancellationToken token, Int64 id, Int64 page, Int64 perPage, string langIso3)
        {
            string strUrl = BaseUrl + API_METHOD_TOTO_WIN_BETS + "?page={0}&id={1}&perPage={2}";
            strUrl = strUrl + GetLangUrlParam(langIso3);
            if (TEST)
                strUrl += TestString;
            // Same late formatting as GetTotoBets but with no win_count; page, id and perPage fill
            // {0}, {1} and {2} in that order.
            strUrl = String.Format(strUrl, page, id, perPage);


            return GetApiRequestTask(strUrl, token);
        }
    }
}
