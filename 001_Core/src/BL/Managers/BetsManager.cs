/*
 * Exposes bet data operations as static methods that pass their arguments to the data-layer
 * BetsManager and return its results, and re-raises that layer's websocket message events to its
 * own subscribers. A static constructor links the two events, so forwarding starts once this class
 * is first used. GetSymbolicRepresentation turns a coefficient and its ancestors into display
 * labels, ordered from the outermost group to the coefficient itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Core.DAL;
using Core.DL;
using WebSocket4Net;

namespace Core.BL.Managers
{
	public static partial class BetsManager
	{
		/// <summary>
		/// Starts with an empty handler, so it always has a target; each data-layer websocket
		/// message reaches these handlers through OnWebSocketMessageReceived.
		/// </summary>
		public static event Core.DAL.BetsManager.WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent = delegate { };

		/// <summary>
		/// Separates a coefficient key's block from its column name, as in the templates' value
		/// paths ("block.value").
		/// </summary>
		public const string BET_KEY_FILTER_POSTFIX = ".";

		/// <summary>
		/// Runs once, before this class is first used, so messages the data layer raises before
		/// then are not forwarded.
		/// </summary>
		static BetsManager()
		{
			Core.DAL.BetsManager.WebSocketMessageReceivedEvent += OnWebSocketMessageReceived;
		}

		#region methods

		/// <summary>
		/// Builds a label outermost-first: great-grandparent name, grandparent name, nearest
		/// preceding Total or Fora (handicap) label, then the coefficient's own name (dropped for a
		/// Fora label). Blank names are skipped.
		/// </summary>
		public static List<string> GetSymbolicRepresentation(BetCoefficient coefficient)
		{
			var result = new List<string>(){};
			// The coefficient's own name goes in first because the list is built innermost-first
			// and reversed at the end.
			if (!string.IsNullOrWhiteSpace(coefficient.Name))
			{
				result.Add(coefficient.Name);
			}
			var group = coefficient.Parent;
			if (group != null)
			{
				// Expects the coefficient to be among its parent's Coefficients values, so IndexOf
				// returns its position; cutting from there to the end leaves only the siblings
				// before it.
				var rangedCoefficients = coefficient.Parent.Coefficients.Values.ToList();
				var index = rangedCoefficients.IndexOf(coefficient);
				var indexCount = rangedCoefficients.Count - rangedCoefficients.IndexOf(coefficient);
				rangedCoefficients.RemoveRange(index, indexCount);
				// Reversing puts the nearest preceding sibling first, so FirstOrDefault picks the
				// closest Total or Fora.
				rangedCoefficients.Reverse();
				var valuedParent = rangedCoefficients.Where(c => c.CoefficientType == BetCoefficient.ValueType.Total || c.CoefficientType == BetCoefficient.ValueType.Fora).FirstOrDefault();
				if (valuedParent != null)
				{
					switch (valuedParent.CoefficientType)
					{
						case BetCoefficient.ValueType.Fora:
							// A Fora label takes the place of the coefficient's own name; the
							// count check covers a blank name that was never added.
							if (result.Count > 0)
							{
								result.RemoveAt(0);
							}
							// Positive values get an explicit plus sign: value 1.5 gives "Name
							// (+1.5)", while -1.5 gives "Name (-1.5)" and 0 gives "Name (0)".
							if (valuedParent.Value > 0)
							{
								result.Add(string.Format("{0} (+{1})", valuedParent.Name, valuedParent.Value.ToString()));
							}
							else
							{
								result.Add(string.Format("{0} ({1})", valuedParent.Name, valuedParent.Value.ToString()));
							}
							break;
						case BetCoefficient.ValueType.Total:
							// For a Total named "Total" with value 2.5, this adds "Total:2.5".
							result.Add(valuedParent.Name + ":" + valuedParent.Value);
							break;
						default:
							result.Add(valuedParent.Name);
							break;
					}
				}
				if (coefficient.Parent.Parent != null)
				{
					if (!string.IsNullOrWhiteSpace(coefficient.Parent.Parent.Name))
					{
						result.Add(coefficient.Parent.Parent.Name);
					}
					if (coefficient.Parent.Parent.Parent != null)
					{
						if (!string.IsNullOrWhiteSpace(coefficient.Parent.Parent.Parent.Name))
						{
							result.Add(coefficient.Parent.Parent.Parent.Name);
						}
					}
				}
			}
			// Example: great-grandparent "Football", grandparent "Match", a preceding Total 2.5
			// and the name "Over" build ["Over", "Total:2.5", "Match", "Football"], which is
			// returned as ["Football", "Match", "Total:2.5", "Over"].
			result.Reverse();
			return result;
		}

		/// <summary>
		/// Like the other Get methods here, this passes the cancellation token and language code
		/// unchanged to the data layer and returns its result as is.
		/// </summary>
		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineSportsTaskAsync( CancellationToken token, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineSportsTaskAsync(token, LangIso3);
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetLiveSportsTaskAsync( CancellationToken token, string LangIso3)
		{
			var result = await DAL.BetsManager.GetLiveSportsTaskAsync(token, LangIso3);
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineChampionshipsTaskAsync( CancellationToken token, long[] sportIds, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineChampionshipsTaskAsync(token, sportIds, LangIso3);
			return result;
		}

		/// <summary>
		/// Re-raises each data-layer message with the same arguments object.
		/// </summary>
		private static void OnWebSocketMessageReceived(BetsManager.WebSocketMessageReceivedEventArgs a)
		{
			if (BetsManager.WebSocketMessageReceivedEvent != null)
			{
				BetsManager.WebSocketMessageReceivedEvent(a);
			}
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsByChampTaskAsync( CancellationToken token, long[] championshipsIds, bool withExtras, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineEventsByChampTaskAsync(token, championshipsIds, withExtras, LangIso3);
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsBySportTaskAsync( CancellationToken token, long[] sportIds, bool withExtras, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineEventsBySportTaskAsync(token, sportIds, withExtras, LangIso3);
			return result;
		}

		public static async Task<BetsManager.GetExtrasCompletedEventArgs> GetOfflineExtrasTaskAsync( CancellationToken token, long[] eventsIds, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineExtrasTaskAsync(token, eventsIds, LangIso3);
			return result;
		}

		/// <summary>
		/// The timeStamp and event id list go through unchanged; the result is a payload of sport
		/// types rather than sports event args.
		/// </summary>
		public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasTaskAsync( CancellationToken token, long[] expandedEventsIds, long timeStamp, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineEventsWithExtrasTaskAsync(token, expandedEventsIds, timeStamp, LangIso3);
			return result;
		}

		public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventTaskAsync( CancellationToken token, long[] eventsIds, long timeStamp, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(token, eventsIds, timeStamp, LangIso3);
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsTaskAsync( CancellationToken token, string LangIso3)
		{
			var result = await DAL.BetsManager.GetOfflineEventsTaskAsync(token, LangIso3);
			return result;
		}
		#endregion
		}
}
