/*
 * Turns a raw websocket reply into a WebSocketMessageReceivedEventArgs carrying parsed "markets"
 * and "events" sections. The "sp" section is read first to learn each event's sport id. Each entry
 * of "events" and "markets" is then parsed by ParseCommonExtrasLine into groups containers, which
 * are re-sorted by Order and keyed by event id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Core.BL.SportEvent;
using Core.DL;
using Core.BL;

namespace Core.DAL
{
	public partial class BetsManager
	{
		public static async Task<Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs> ProcessMessageReceived (WebSocketMessageRawDataReceivedEventArgs e)
		{
			// Maps each event id to the sport key it was listed under in "sp"; if an event appears
			// under several sports, the first one seen is kept.
			var events = new Dictionary<long,long>();
			Dictionary<long,Dictionary<long,GroupsContainer>> lEvents = null;
			Dictionary<long,Dictionary<long,GroupsContainer>> markets = null;
			// StartNew with an async lambda yields a Task<Task>, so the second await waits for the
			// parsing itself to finish before the result is built.
			await await Task.Factory.StartNew (async () => 
			{
				try
				{
					if(BaseParser.HasOptionalAttribute(e.Reply,"sp",typeof(Dictionary<string,object>)))
					{
						foreach(var item in e.Reply["sp"] as Dictionary<string,object>)
						{
							long id;
							// Non-numeric sport keys and non-long list entries are skipped, not
							// treated as errors.
							if(!long.TryParse(item.Key, out id))
								continue;
							foreach(var l in item.Value as List<object>)
							{
								if(!(l is long))
									continue;
								var point = (long)l;
								if(!events.ContainsKey(point))
									events.Add(point,id);
							}
						}
					}

					if(BaseParser.HasOptionalAttribute(e.Reply,"events",typeof(Dictionary<string,object>)))
					{
						// Stays null when the reply has no "events" object.
						lEvents = new Dictionary<long,Dictionary<long,GroupsContainer>>();
						foreach(var item in e.Reply["events"] as Dictionary<string,object>)
						{
							// Unlike "sp", a non-numeric key throws here and ends all parsing
							// through the catch below.
							var id = long.Parse(item.Key);
							// Events absent from "sp" get sport id 0; with sp {"1":[5]}, event 5
							// gets sport 1 and event 6 gets 0.
							var sport = new SportType(events.ContainsKey(id) ? events[id] : 0,"");
							var champ = new Championship(0,"Svg",sport);
							var gIG = new Dictionary<long, GroupsContainer>();
							var sportEvent = new SportEvent(id, "Event", null, champ);
							var name = string.Format("epg{0}",item.Key);

							await _me.ParseCommonExtrasLine(
								gIG,
								item.Value as Dictionary<string,object>,
								name,
								sportEvent,
								e);
							// Rebuilds the groups in ascending Order, keyed by Id; a duplicate Id
							// throws.
							gIG = gIG.Values.OrderBy(_ => _.Order).ToDictionary(_ => _.Id);
							lEvents.Add(sportEvent.Id, gIG);
							sportEvent = null;
						}
					}

					if(BaseParser.HasOptionalAttribute(e.Reply,"markets",typeof(Dictionary<string,object>)))
					{
						markets = new Dictionary<long,Dictionary<long,GroupsContainer>>();
						foreach(var item in e.Reply["markets"] as Dictionary<string,object>)
						{
							var id = long.Parse(item.Key);
							var sport = new SportType(events.ContainsKey(id) ? events[id] : 0,"");
							var champ = new Championship(0,"Svg",sport);
							var gIG = new Dictionary<long, GroupsContainer>();
							var sportEvent = new SportEvent(id, "Event", null, champ);
							var name = string.Format("epg{0}",item.Key);

							await _me.ParseCommonExtrasLine(
								gIG,
								item.Value as Dictionary<string,object>,
								name,
								sportEvent,
								e);
							gIG = gIG.Values.OrderBy(_ => _.Order).ToDictionary(_ => _.Id);
							markets.Add(sportEvent.Id, gIG);
							gIG = null;
						}
					}
				}
				catch(Exception exp)
				{
					// Errors are reported with the URL and not rethrown, so the result can hold
					// partially filled or null dictionaries.
					CallError.ProcessNotification(e.Url, exp.Message);
				}
			});
			return new Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs(markets, lEvents, e, e.Error);
		}
	}
}
