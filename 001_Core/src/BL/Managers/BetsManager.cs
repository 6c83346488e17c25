using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Core.DAL;
using Helpers.FastJSON;
using Core.DL;
using Core.Messages;
using WebSocket4Net;

namespace Core.BL.Managers
{
	public static partial class BetsManager
	{
		/// <summary>
		/// Initialised with an empty delegate so the event is never null and can be raised with no
		/// subscribers.
		/// </summary>
		public static event Core.DAL.BetsManager.WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent = delegate { };

		/// <summary>
		/// Runs once, on first use of the class, so the data-layer event is relayed to this class's
		/// subscribers without any explicit setup.
		/// </summary>
		static BetsManager()
		{
			Core.DAL.BetsManager.WebSocketMessageReceivedEvent += OnWebSocketMessageReceived;
		}

		#region methods

		/// <summary>
		/// Builds a label outermost-first: great-grandparent name, grandparent name, nearest
		/// preceding Total label, then the coefficient's own name. Blank names are skipped.
		/// </summary>
		public static List<string> GetSymbolicRepresentation(BetCoefficient coefficient)
		{
			var result = new List<string>(){};
			if (!string.IsNullOrWhiteSpace(coefficient.Name))
			{
				result.Add(coefficient.Name);
			}
			var group = coefficient.Parent;
			if (group != null)
			{
				// The coefficient must be in its parent's Coefficients. Otherwise IndexOf gives -1
				// and RemoveRange throws.
				var rangedCoefficients = coefficient.Parent.Coefficients.Values.ToList();
				var index = rangedCoefficients.IndexOf(coefficient);
				// Drops the coefficient and every later one. With 5 entries and index 2, 3 are
				// removed and entries 0 and 1 remain.
				var indexCount = rangedCoefficients.Count - rangedCoefficients.IndexOf(coefficient);
				rangedCoefficients.RemoveRange(index, indexCount);
				// Reversed so FirstOrDefault finds the closest preceding entry, not the first in
				// the group.
				rangedCoefficients.Reverse();
				var valuedParent = rangedCoefficients.Where(c => c.CoefficientType == BetCoefficient.ValueType.Total).FirstOrDefault();
				if (valuedParent != null)
				{
					switch (valuedParent.CoefficientType)
					{
						case BetCoefficient.ValueType.Handicap:
							if (result.Count > 0)
							{
								result.RemoveAt(0);
							}
							// Only positive values get an explicit plus. Zero prints bare and
							// negatives keep their own minus, e.g. "Home (+1.5)" or "Home (-1.5)".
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
							// For example, "Total:2.5".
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
			// Entries were added innermost-first, so reversing puts the outermost group first for
			// display.
			result.Reverse();
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineSportsTaskAsync( CancellationToken token, string LangIso3)
		{
			BetsManager.GetSportsCompletedEventArgs result = null;
			await Task.Factory.StartNew(delegate
			{
				// Cancellation is checked before and after building the result. A cancelled token
				// surfaces as an OperationCanceledException from the await, so a returned result
				// normally carries a false cancelled flag.
				token.ThrowIfCancellationRequested();
				result = new BetsManager.GetSportsCompletedEventArgs(null, token.IsCancellationRequested, null);
				token.ThrowIfCancellationRequested();
			});
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetLiveSportsTaskAsync( CancellationToken token, string LangIso3)
		{
			BetsManager.GetSportsCompletedEventArgs result = null;
			await Task.Factory.StartNew(() =>
			{
				// Only checked before building, so cancellation after this point still returns a
				// result.
				token.ThrowIfCancellationRequested();
				result = new BetsManager.GetSportsCompletedEventArgs(null, token.IsCancellationRequested, null);
			});
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineChampionshipsTaskAsync( CancellationToken token, long[] sportIds, string LangIso3)
		{
			BetsManager.GetSportsCompletedEventArgs result = null;
			await Task.Factory.StartNew(() =>
			{
				token.ThrowIfCancellationRequested();
				result = new BetsManager.GetSportsCompletedEventArgs(null, token.IsCancellationRequested, null);
				token.ThrowIfCancellationRequested();
			});
			return result;
		}

		private static void OnWebSocketMessageReceived(BetsManager.WebSocketMessageReceivedEventArgs a)
		{
			// Checked before raising, even though the field starts with an empty delegate.
			if (BetsManager.WebSocketMessageReceivedEvent != null)
			{
				BetsManager.WebSocketMessageReceivedEvent(a);
			}
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsByChampTaskAsync( CancellationToken token, long[] championshipsIds, bool withExtras, string LangIso3)
		{
			BetsManager.GetSportsCompletedEventArgs result = null;
			await Task.Factory.StartNew(delegate
			{
				token.ThrowIfCancellationRequested();
				result = new BetsManager.GetSportsCompletedEventArgs(null, token.IsCancellationRequested, null);
				token.ThrowIfCancellationRequested();
			});
			return result;
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsBySportTaskAsync( CancellationToken token, long[] sportIds, bool withExtras, string LangIso3)
		{
			BetsManager.GetSportsCompletedEventArgs result = null;
			await Task.Factory.StartNew(() =>
			{
				token.ThrowIfCancellationRequested();
				result = new BetsManager.GetSportsCompletedEventArgs(null, token.IsCancellationRequested, null);
			});
			return result;
		}

		public static async Task<BetsManager.GetExtrasCompletedEventArgs> GetOfflineExtrasTaskAsync( CancellationToken token, long[] eventsIds, string LangIso3)
		{
			BetsManager.GetExtrasCompletedEventArgs result = null;
			await Task.Factory.StartNew(delegate
			{
				token.ThrowIfCancellationRequested();
				result = new BetsManager.GetExtrasCompletedEventArgs(null, token.IsCancellationRequested);
				token.ThrowIfCancellationRequested();
			});
			return result;
		}

		public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasTaskAsync( CancellationToken token, long[] expandedEventsIds, long timeStamp, string LangIso3)
		{
			BasePayloadCompletedEventArgs<SportType> result = null;
			await Task.Factory.StartNew(delegate
			{
				token.ThrowIfCancellationRequested();
				result = new BasePayloadCompletedEventArgs<SportType>(null, token.IsCancellationRequested, null);
				token.ThrowIfCancellationRequested();
			});
			return result;
		}

		public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventTaskAsync( CancellationToken token, long[] eventsIds, long timeStamp, string LangIso3)
		{
			// Created before the background step, so the returned payload is always a fresh, empty
			// SportType unless cancellation throws first.
			var sportType = new SportType();
			await Task.Factory.StartNew(delegate
			{
				token.ThrowIfCancellationRequested();
				token.ThrowIfCancellationRequested();
			});
			return new BasePayloadCompletedEventArgs<SportType>(sportType, token.IsCancellationRequested, null);
		}

		public static async Task<BetsManager.GetSportsCompletedEventArgs> GetOfflineEventsTaskAsync( CancellationToken token, string LangIso3)
		{
			// Never assigned, so a completed call always returns null.
			BetsManager.GetSportsCompletedEventArgs cte = null;
			await Task.Factory.StartNew(delegate
			{
				token.ThrowIfCancellationRequested();
				token.ThrowIfCancellationRequested();
			});
			return cte;
			}
		#endregion
		}
}
