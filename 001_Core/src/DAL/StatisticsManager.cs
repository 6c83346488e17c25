/*
 * Fetches statistics pages from a StatisticsSource through one static instance and turns each
 * reply into a GetStatisticCompletedEventArgs. Tournament grid, event statistics and statistics
 * page requests each keep their own DEvent record, shared by all callers of that kind. The
 * TimeStart stored from one reply is sent with the next request of the same kind.
 * HandleGetEventStatisticCompleted reads optional reply fields, requires html, and inserts date
 * picker options built from the stored range into it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;
using System.Collections.Generic;
using Core.BL.Managers;
using fastJSON;
using GetStatisticCompletedEventArgs = Core.BL.Managers.StatisticsManager.GetStatisticCompletedEventArgs;

namespace Core.DAL
{
	public class StatisticsManager
	{
		protected static StatisticsManager _me;
		private StatisticsSource m_source;
		private static DEvent m_eventStatisticData;
		private static DEvent m_playerStatisticData;
		private static DEvent m_tournamentGridData;

		static StatisticsManager()
		{
			m_eventStatisticData = new DEvent();
			m_tournamentGridData = new DEvent();
			_me = new StatisticsManager();
			m_playerStatisticData = new DEvent();
		}

		protected StatisticsManager()
		{
			m_source = new StatisticsSource();
		}

		string ReplaceForCalendarTime(string html, string intervalStart, string intervalEndd)
		{
			// The date options are inserted just before the first occurrence of this marker; a
			// page without the marker has no date picker and is returned as it came.
			var matchIndex = html.IndexOf("'--D/t--M/y',");
			if (matchIndex <= -1)
				return html;

			// For a start of "a" and an end of "b", the marker becomes
			// "defaultDate:'a',maxDate:'b','--D/t--M/y',". A range never set by a reply is null
			// and concatenates as empty, giving "defaultDate:''".
			return html.Insert(matchIndex, "defaultDate:'" + intervalStart + "',maxDate:'" + intervalEndd + "',");
		}
		
		#region internal static async Task<GetStatisticCompletedEventArgs> GetTournamentGrid(CancellationToken cancellationToken, string locale, string categoryId)
		internal static async Task<GetStatisticCompletedEventArgs> GetTournamentGrid(CancellationToken cancellationToken, string locale,
			string categoryId)
		{
			// TimeStart comes from the previous tournament grid reply and is 0 on the first call,
			// since long fields default to zero.
			var ret = _me.m_source.GetTournamentGrid(cancellationToken, locale, m_tournamentGridData.TimeStart, categoryId);
			return _me.HandleGetEventStatisticCompleted(await ret, m_tournamentGridData);
		}
		#endregion

		#region internal static async Task<GetStatisticCompletedEventArgs> GetEventStatistic(CancellationToken cancellationToken, string locale, string id)
		internal static async Task<GetStatisticCompletedEventArgs> GetEventStatistic(CancellationToken cancellationToken, string locale, string id)
		{
			var ret = _me.m_source.GetEventStatistic(cancellationToken, locale, m_eventStatisticData.TimeStart, id);
			return _me.HandleGetEventStatisticCompleted(await ret, m_eventStatisticData);
		}
		#endregion

		#region internal static async Task<GetStatisticCompletedEventArgs> GetPageStatistic(CancellationToken cancellationToken, Dictionary<String, String> fData, string id)
		internal static async Task<GetStatisticCompletedEventArgs> GetPageStatistic(CancellationToken cancellationToken, Dictionary<String, String> fData, string id)
		{
			var ret = _me.m_source.GetEventStatisticsPageTask(cancellationToken, fData, m_playerStatisticData.TimeStart, id);
			return _me.HandleGetEventStatisticCompleted(await ret, m_playerStatisticData);
		}
		#endregion

		#region private GetStatisticCompletedEventArgs HandleGetEventStatisticCompleted(ApiCallCompletedEventArgs args, DEvent eventData)
		/// <summary>
		/// A null args gives null. When args already carry an error, the result holds only that
		/// error and the reply is not read.
		/// </summary>
		private GetStatisticCompletedEventArgs HandleGetEventStatisticCompleted(ApiCallCompletedEventArgs args, DEvent eventData)
		{
			if (args == null)
				return null;

			var ret = new GetStatisticCompletedEventArgs(args.Error);
			if (args.Error == null)
			{
				try
				{
					// Ymin and Ymax persist in eventData, so a reply without AC or Y1 keeps the
					// previous value for the date options.
					if (BaseParser.HasOptionalAttribute(args.Reply, "AC", typeof(string), "Core.DAL.StatisticsManager.HandleGetEventStatisticCompleted"))
						eventData.Ymin = System.Convert.ToString(args.Reply["AC"]);

					if (BaseParser.HasOptionalAttribute(args.Reply, "Y1", typeof(string), "Core.DAL.StatisticsManager.HandleGetEventStatisticCompleted"))
						eventData.Ymax = System.Convert.ToString(args.Reply["Y1"]);

					if (BaseParser.HasOptionalAttribute(args.Reply, "Fn", typeof(string), "Core.DAL.StatisticsManager.HandleGetEventStatisticCompleted"))
						ret.EventName = System.Convert.ToString(args.Reply["Fn"]);

					if (BaseParser.HasOptionalAttribute(args.Reply, "Sn", typeof(string), "Core.DAL.StatisticsManager.HandleGetEventStatisticCompleted"))
						ret.ToolTip = System.Convert.ToString(args.Reply["Sn"]);

					// Stored here so that the next request of this kind sends it.
					if (BaseParser.HasOptionalAttribute(args.Reply, "TTime", typeof(long), "Core.DAL.StatisticsManager.HandleGetEventStatisticCompleted"))
						eventData.TimeStart = (long)args.Reply["TTime"];
					
					// Unlike the fields above, html is checked as required rather than optional.
					BaseParser.CheckAttribute(args.Reply, "html", typeof(string), "Core.DAL.StatisticsManager.HandleGetEventStatisticCompleted");

					ret.Html = ReplaceForCalendarTime(Convert.ToString(args.Reply["html"]), eventData.Ymin, eventData.Ymax);
				}
				catch (Exception ex)
				{
					Logging.Error(ex.Message);
					// The parse error is written back onto the caller's args, while the method
					// itself returns null.
					args.Error = new CallError(
						CallError.ErrorTypes.Parse, (long)BL.ParseErrorCodes.MessageStructureError, args.Url, ex.Message, null, null);
					ret = null;
				}
			}
			return ret;
		}
		#endregion

		/// <summary>
		/// Per-kind state carried from one reply to the next request. TimeStart is stored in a
		/// field named _id.
		/// </summary>
		private class DEvent
		{
			private long _id;
			private string _ymin;
			private string _ymax;

			public long TimeStart { get { return _id; } set { _id = value; } }
			public string Ymin { get { return _ymin; } set { _ymin = value; } }
			public string Ymax { get { return _ymax; } set { _ymax = value; } }
		}
	}
}
