/*
 * Fetches offline events with extras, either by sport or by event, and live extras, all through
 * the shared `_me.src` source. Each response goes through ProcessTokenResponse before it is
 * parsed. The offline fetches check whether a snapshot is needed. If so, they repeat the request
 * with version 0 and use that response instead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Core.BL;
using Core.BL.Managers;

using Core.DL;

namespace Core.DAL
{
    public partial class BetsManager
    {
        private static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasAsync(CancellationToken cancellationToken, long[] sportIds, long version, string language)
        {
            ApiCallCompletedEventArgs result = await _me.src.GetOfflineEventsWithExtrasTask(cancellationToken, sportIds, version, language);
            // When a snapshot is needed, the first response is dropped and the request is repeated
            // with version 0; only the second response is processed and parsed.
            if (BaseParser.IsSnapshotRequestNedded(result))
            {
                result = await _me.src.GetOfflineEventsWithExtrasTask(cancellationToken, sportIds, 0L, language);
                await ProcessTokenResponse(language, result);
                // The parser flag is true whenever the data came from a version 0 request, which
                // includes every retry.
                return await _me.ParseOfflineEventsWithExtras(result, true, sportIds);
            }
            await ProcessTokenResponse(language, result);
            // Example: version 5 with no snapshot needed passes false, while version 0 passes
            // true.
            return await _me.ParseOfflineEventsWithExtras(result, version == 0L, sportIds);
        }

        private static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventAsync(CancellationToken cancellationToken, long[] eventIds, long version, string language)
        {
            ApiCallCompletedEventArgs result = await _me.src.GetOfflineEventsWithExtrasByEventTask(cancellationToken, eventIds, version, language);
            if (BaseParser.IsSnapshotRequestNedded(result))
            {
                result = await _me.src.GetOfflineEventsWithExtrasByEventTask(cancellationToken, eventIds, 0L, language);
                await ProcessTokenResponse(language, result);
                // Fetching by event passes null in place of sport ids to the parser.
                return await _me.ParseOfflineEventsWithExtras(result, true, null);
            }
            await ProcessTokenResponse(language, result);
            return await _me.ParseOfflineEventsWithExtras(result, version == 0L, null);
        }

        private static async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveExtrasAsync(CancellationToken cancellationToken, long version, string language)
        {
            // No snapshot check is made here, so the response is parsed as returned.
            ApiCallCompletedEventArgs result = await _me.src.GetLiveExtrasTask(cancellationToken, version, language);
            await ProcessTokenResponse(language, result);
            // The flag is true on every call, whatever version was requested.
            return await _me.ParseSports(result, true);
        }
    }
}
