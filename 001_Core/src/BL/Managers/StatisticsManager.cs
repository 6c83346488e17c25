/*
 * Static business-layer facade that forwards statistic requests to the data-access class of the
 * same name in Core.DAL and returns its awaited result unchanged. Each method passes the
 * cancellation token and the language code straight through. Results come back in the nested
 * event-args type, which carries either the HTML, event name and tooltip, or a CallError through
 * its base class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.DAL;
using Core.DL;
using System.Net.Http;

namespace Core.BL.Managers
{
    public static class StatisticsManager
    {
        public class GetStatisticCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private String html;
            private String eventName;
            private String _ToolTip;

            // Summary:
            //     Gets or sets the statistics html
            public String Html
            {
                get { return html; }
                set { html = value; }
            }

            public String EventName
            {
                get { return eventName; }
                set { eventName = value; }
            }

            public String ToolTip
            {
                get { return _ToolTip; }
                set { _ToolTip = value; }
            }

            //
            // Summary:
            //     Initializes a new instance of GetStatisticCompletedEventArgs with a CallError
            //     Error instance
            public GetStatisticCompletedEventArgs(CallError error)
                : base(error)
            {
            }

            /// <summary>
            /// Sets the error and all three strings in one step, while the error-only constructor
            /// leaves the strings null.
            /// </summary>
            public GetStatisticCompletedEventArgs(string Html, string EventName, string ToolTip, CallError error)
                : base(error)
            {
                this.Html = Html;
                this.EventName = EventName;
                this.ToolTip = ToolTip;
            }
        }

        /// <summary>
        /// StatLink and LangIso3 are not checked here, so null or empty values reach the data layer
        /// as given.
        /// </summary>
        public static async Task<GetStatisticCompletedEventArgs> GetEventStatisticTaskAsync(System.Threading.CancellationToken token, String StatLink, String LangIso3)
        {
            return await Core.DAL.StatisticsManager.GetEventStatistic(token, StatLink, LangIso3);
        }

        /// <summary>
        /// The same dictionary instance is handed on and is not copied here, so changes made by the
        /// caller during the await are visible downstream.
        /// </summary>
        public static async Task<GetStatisticCompletedEventArgs> GetPageStatisticTaskAsync(System.Threading.CancellationToken token, Dictionary<String, String> urlParams, String LangIso3)
        {
            return await Core.DAL.StatisticsManager.GetPageStatistic(token, urlParams, LangIso3);
        }

        /// <summary>
        /// gridId is forwarded unchanged, and any cancellation or exception from the data layer
        /// propagates to the caller.
        /// </summary>
        public static async Task<GetStatisticCompletedEventArgs> GetTournamentGridTaskAsync(System.Threading.CancellationToken token, String gridId, String LangIso3)
        {
            return await Core.DAL.StatisticsManager.GetTournamentGrid(token, gridId, LangIso3);
        }
    }

}
