/*
 * Builds the URLs for date-based scores and live scores and passes them to the base request task.
 * It also decides per request type whether a call may start: a Scores check cancels the previous
 * Scores request and issues a fresh linked token, while LiveScores follow the base availability
 * flag, which LockAvailable clears.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DL
{
  public partial class ScoresSource : BaseSource
  {
    enum RequestType { Scores = 1, LiveScores }

    /// <summary>
    /// Base of the scores URLs, resolved against the chosen core server like every BASE_URL call.
    /// </summary>
    const string ClassSrc = BASE_URL;

    /// <summary>
    /// One cancellation source per request type, keyed by the enum's int value; the Scores entry is
    /// replaced on every Scores check.
    /// </summary>
    Dictionary<int, CancellationTokenSource> tokensource = new Dictionary<int, CancellationTokenSource> {
      {(int)RequestType.Scores, new CancellationTokenSource()},
      {(int)RequestType.LiveScores, new CancellationTokenSource()}
    };

    public override bool CheckIsAvailable(int iRequsetType, CancellationToken ExternalToken, out CancellationToken InternalToken)
    {
      base.CheckIsAvailable(iRequsetType, ExternalToken, out InternalToken);
      // Request types outside the enum keep the token set by the base check and always count as
      // available.
      if (!Enum.IsDefined(typeof(RequestType), iRequsetType))
        return true;
      switch ( (RequestType)iRequsetType) {
        case RequestType.Scores:
          if (tokensource.ContainsKey(iRequsetType))
          {
            if (tokensource[iRequsetType].Token.CanBeCanceled)
              tokensource[iRequsetType].Cancel();
            // The new linked source cancels when ExternalToken cancels, or when the next Scores
            // check cancels this source.
            tokensource[iRequsetType] = CancellationTokenSource.CreateLinkedTokenSource(ExternalToken, new CancellationTokenSource().Token);
            InternalToken = tokensource[iRequsetType].Token;
          }
          // Scores never waits: a newer request supersedes the older one rather than being
          // refused.
          return true;
        case RequestType.LiveScores:
          break;
      }
      // LiveScores depend on the shared base availability flag.
      return base.IsAvailable;
    }

    public override void LockAvailable(int RequsetType)
    {
      base.LockAvailable(RequsetType);
      // Locking LiveScores also clears IsAvailable, so later LiveScores checks return false.
      if (RequsetType == (int)RequestType.LiveScores)
        base.IsAvailable = false;
    }

    public Task<ApiCallCompletedEventArgs> GetScoresTask(CancellationToken token, DateTime dtDate, long md, String langIso3) {
      string sMethod = ClassSrc + API_METHOD_GET_SCORES + "date={0}";
      sMethod += GetModifyDateParam(md);
      sMethod += GetLangUrlParam(langIso3);
      // string.Format runs over the whole URL after the extra parameters are appended, filling {0}
      // with the date as yyyyMMdd.
      return GetApiRequestTask(string.Format(sMethod, dtDate.ToString("yyyyMMdd")), token);
    }
    public Task<ApiCallCompletedEventArgs> GetLiveScoresTask(CancellationToken token, long md, String langIso3)
    {
      // Unlike scores, live scores take no date and append the language before the modify-date
      // parameter.
      string sMethod = ClassSrc + API_METHOD_GET_LIVESCORES + ".json?";
      sMethod += GetLangUrlParam(langIso3);
      sMethod += GetModifyDateParam(md);
      
      return GetApiRequestTask(sMethod, token, null, null, 2);
    }
  }
}
