/*
 * Routes raw websocket messages to a parser chosen by message type and raises
 * WebSocketMessageReceivedEvent with either the parsed result or the transport error. Event
 * messages that carry a "sports" dictionary are parsed through the shared static instance _me. In
 * an API reply, the "Sports" list becomes SportType entries keyed by id. Each sport is parsed on
 * its own, so one bad entry is reported and skipped without failing the whole list.
 */
namespace Core.DAL
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Threading.Tasks;
  using Core.BL;
  using Core.DL;
  using WebSocketMessageReceivedEventArgs = Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs;

  public partial class BetsManager
  {
    /// <summary>
    /// Being async void, this cannot be awaited by callers; the event is raised only after the
    /// chosen parser has finished.
    /// </summary>
    public async virtual void OnWebSocketRawDataReceived(WebSocketMessageRawDataReceivedEventArgs e)
    {
      WebSocketMessageReceivedEventArgs oResult = null;

      if (e.Error == null)
      {
        switch (e.MessageType)
        {
          case WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType.Events:
            oResult = await OnWebSocketEventMessageReceived(e);
            break;

          case WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType.Coeffs:
            oResult = await ProcessMessageReceived(e);
            break;
        }

        // For a message type matched by neither case, oResult stays null and the event is raised
        // with null.
        WebSocketMessageReceivedEvent.Invoke(oResult);
      }
      else
      {
        // A failed message is not parsed; the event carries only the error, with no result and no
        // raw data.
        WebSocketMessageReceivedEvent.Invoke(new WebSocketMessageReceivedEventArgs(null, null, e.Error));
      }
    }

    protected static async Task<WebSocketMessageReceivedEventArgs> OnWebSocketEventMessageReceived(WebSocketMessageRawDataReceivedEventArgs e)
    {
      Dictionary<long, SportType> result = null;

      try
      {
        // Without an optional "sports" dictionary, or when parsing throws (reported through
        // CallError), the returned args hold a null result but still carry the raw args e.
        if (BaseParser.HasOptionalAttribute(e.Reply, "sports", typeof(Dictionary<string, object>), "sports"))
        {
          var GetSportsCompleted = await BetsManager._me.ParseSports(e, false);
          result = GetSportsCompleted.Reply;
        }
      }
      catch (Exception ex)
      {
        Core.DL.CallError.ProcessNotification(e.Url, ex.Message);
      }

      return new WebSocketMessageReceivedEventArgs(result, e, null);
    }

    protected async virtual Task<Dictionary<long, SportType>> OnGetSportsCompleted(ApiCallCompletedEventArgs e)
    {
      Dictionary<long, SportType> oSports = null;

      if (e.Error == null)
      {
        // Parsing runs on a separate task; oSports, assigned inside the lambda, is read only after
        // the await.
        await Task.Factory.StartNew(() =>
        {
          try
          {
            string strSection = "Sports";

            // This is created before the "Sports" check, so a reply without that list yields an
            // empty sorted dictionary rather than null.
            oSports = new Dictionary<long, SportType>();

            if (BaseParser.HasOptionalAttribute(e.Reply, "Sports", typeof(List<object>), strSection))
            {
              CultureInfo oCulture = CultureInfo.InvariantCulture;
              string strClosestEventDateTimeFormat = "yyyy-MM-ddTHH:mm:ss";

              foreach (var oSport in e.Reply["Sports"] as List<object>)
              {
                try
                {
                  BaseParser.CheckAttribute(oSport, "Id", typeof(long), "Sports");

                  long lSportId = (long)(oSport as Dictionary<string, object>)["Id"];

                  // strSection now names the sport being parsed, so failed attribute checks point
                  // at that sport.
                  strSection = string.Format("Sport {0}", lSportId);

                  BaseParser.CheckAttribute(oSport, "Text", typeof(string), strSection);
                  BaseParser.CheckAttribute(oSport, "Count", typeof(long), strSection);

                  var oSportType = new SportType(lSportId, Convert.ToString((oSport as Dictionary<string, object>)["Text"]))
                  {
                    EventsCount = (long)(oSport as Dictionary<string, object>)["Count"]
                  };

                  if (BaseParser.HasOptionalAttribute(oSport, "ChampsTree", typeof(string), strSection))
                  {
                    // The timestamp must match the format exactly under invariant culture; a
                    // mismatch throws and that sport is reported and dropped.
                    oSportType.ClosestEvent = DateTime.ParseExact(Convert.ToString((oSport as Dictionary<string, object>)["ChampsTree"]), strClosestEventDateTimeFormat, oCulture);
                  }

                  if (BaseParser.HasOptionalAttribute(oSport, "CountByPeriods", typeof(Dictionary<string, object>), strSection))
                  {
                    foreach (var prop in (oSport as Dictionary<string, object>)["CountByPeriods"] as Dictionary<string, object>)
                    {
                      oSportType.EventsCountByPeriod.Add(prop.Key, (long)prop.Value);
                    }
                  }

                  // A repeated Id makes Add throw, so the first sport with that Id is kept and the
                  // later one is reported and skipped.
                  oSports.Add(oSportType.Id, oSportType);
                }
                catch (Exception ex)
                {
                  CallError.ProcessNotification(e.Url, ex.Message);
                }
              }
            }

            oSports = SportType.SortSports(oSports);
          }
          catch (Exception ex)
          {
            Logging.Error(ex.Message);

            // Failures outside a single sport, such as in sorting, discard all results and mark
            // the call as a parse error on e.
            oSports = null;
            e.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, e.Url, ex.Message, null, null);
          }
        });
      }

      // When e.Error is already set on entry, nothing is parsed and null is returned.
      return oSports;
    }
  }
}
