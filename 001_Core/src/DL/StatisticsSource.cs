/*
 * Builds GET requests for statistics data. Event statistics and tournament grids are each
 * addressed by a single id formatted into a template and also take a modify-date value. The
 * statistics page instead takes an arbitrary key set plus a connection id. All of them add the
 * language parameter and, when TEST is set, TestString.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace Core.DL
{
    public class StatisticsSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> GetEventStatistic(CancellationToken token, string StatLink, long md, string langIso3)
        {
            var url = e.a(38851) + API_METHOD_GET_EVENT_STATS + e.a(41093);
            url = string.Format(url, StatLink);
            url = url + GetModifyDateParam(md, false);
            url = url + GetLangUrlParam(langIso3, false);
            if (TEST)
                url += TestString;
            return GetApiRequestTask(url, token);

        }

        public Task<ApiCallCompletedEventArgs> GetTournamentGrid(CancellationToken token, string gridId, long md, string langIso3)
        {
            var url = e.a(38851) + API_METHOD_GET_TOURNAMENT_GRID + e.a(41332);
            url = string.Format(url, gridId);
            url = url + GetModifyDateParam(md, false);
            url = url + GetLangUrlParam(langIso3, false);
            if (TEST)
                url += TestString;
            return GetApiRequestTask(url, token);
        }

        /// <summary>
        /// Each dictionary entry is formatted through the same template and appended in enumeration
        /// order, with keys and values inserted as given. An empty dictionary adds nothing before
        /// the connection id.
        /// </summary>
        internal Task<ApiCallCompletedEventArgs> GetEventStatisticsPageTask(CancellationToken token, Dictionary<string, string> keys, long connId, string langIso3)
        {
            var url = e.a(38851) + API_METHOD_GET_EVENT_STATS_PAGE + e.a(34665);

            foreach (var item in keys)
            {
                url += string.Format(e.a(41114), item.Key, item.Value);
            }

            url += e.a(41109) + connId;

            url = url + GetLangUrlParam(langIso3, false);
            if (TEST)
                url += TestString;

            return GetApiRequestTask(url, token);

        }

    }
}
