using System;
using Core.DL;
using Core.DAL;
using System.Threading.Tasks;
using System.Threading;
using static Core.BL.SportEvent;

namespace Core.BL.Managers
{
	public static partial class BetsManager
	{
		/// <param name="cancellationToken">The token to cancel the call.</param>
		/// <returns><see cref="SportTypePayloadCompletedEventArgs"/></returns>
		public async static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken cancellationToken, long[] sportIds,string timeZone)
		{
			// Pure pass-through: the arguments go unchanged to the data-access layer of the same
			// name, and so does the outcome, whether a result, an exception or a cancellation.
			// Nothing here checks sportIds or timeZone, so null or empty values are handled only
			// by that layer.
			var result = await DAL.BetsManager.GetLiveEventsBySportTaskAsync(cancellationToken, sportIds, timeZone);
			return result;
		}

		/// <param name="cancellationToken">The token to cancel the call.</param>
		/// <returns><see cref="SportTypePayloadCompletedEventArgs"/></returns>
		public async static Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken cancellationToken, long[] sportIds, long groupId, string timeZone)
		{
			// Same as the sport-only overload, with groupId added as a further filter.
			var result = await DAL.BetsManager.GetLiveEventsBySportTaskAsync(cancellationToken, sportIds, groupId, timeZone);
			return result;
		}

		/// <param name="cancellationToken">The token to cancel the call.</param>
		/// <returns><see cref="GetSportsCompletedEventArgs"/></returns>
		public async static Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken cancellationToken, string timeZone)
		{
			// This overload has no sport filter and returns all live events, with a different
			// result type from the by-sport calls.
			var result = await DAL.BetsManager.GetLiveEventsTaskAsync(cancellationToken, timeZone);
			return result;
		}

		/// <param name="cancellationToken">The token to cancel the call.</param>
		/// <returns><see cref="GetSportsCompletedEventArgs"/></returns>
		public async static Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken cancellationToken, long[] sportIds, string timeZone)
		{
			var result = await DAL.BetsManager.GetLiveEventsTaskAsync(cancellationToken, sportIds, timeZone);
			return result;
		}

		/// <param name="cancellationToken">The token to cancel the call.</param>
		/// <returns><see cref="GetSportsCompletedEventArgs"/></returns>
		public async static Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken cancellationToken, long[] sportIds, string timeZone)
		{
			// The detailed variant takes the same inputs and has the same result type as the
			// filtered GetLiveEventsTaskAsync.
			var result = await DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, sportIds, timeZone);
			return result;
		}
	}
}
