using System;
using Core.BL.Managers;
using Core.BL;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;

namespace Core.DAL
{
	public partial class BetsManager
	{
		/// <summary>
        /// Get live non-detailed events data for all sports
        /// </summary>
        /// <param name="cancellation">Cancellation token provider</param>
        /// <param name="topic">Application channel topic name</param>
        /// <returns>Returns task of sports payload</returns>
        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveSports(CancellationToken cancellation, string topic)
        {
            // Only this all-sports overload fetches non-detailed events; the two overloads below
            // fetch detailed events.
            var e = await _me.src.GetLiveEventsTask(cancellation, topic);
            // The templates are brought up to date and awaited before the payload is built, so
            // the odds are read with the current templates.
            await ProcessTokenResponse(topic, e);
            var payload = await _me.ParseSports(e, true);
            return payload;
        }

		/// <summary>
		/// Get live detailed events data for specified sport types
		/// </summary>
		/// <param name="cancellation">Cancellation token provider</param>
		/// <param name="sportType">Sport type ids</param>
		/// <param name="topic">Application channel topic name</param>
		/// <returns>Returns task of sports payload</returns>
        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveSports(CancellationToken cancellation, long[] sportType, string topic)
        {
            // Unlike GetLiveSport, this call also passes the chosen sport type ids, so only those
            // sports are fetched.
            var e = await _me.src.GetLiveEventsDetailedTask(cancellation, sportType, topic);
            await ProcessTokenResponse(topic, e);
            var payload = await _me.ParseSports(e, true);
            return payload;
        }

		/// <summary>
		/// Get live detailed events data for the topic
		/// </summary>
		/// <param name="cancellation">Cancellation token provider</param>
		/// <param name="topic">Application channel topic name</param>
		/// <returns>Returns task of sports payload</returns>
        public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveSport(CancellationToken cancellation, string topic)
        {
            // Only the topic narrows this fetch; no sport type ids are passed.
            var e = await _me.src.GetLiveEventsDetailedTask(cancellation, topic);
            await ProcessTokenResponse(topic, e);
            var payload = await _me.ParseSports(e, true);
            return payload;
        }
	}
}
