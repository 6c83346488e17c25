/*
 * Event-argument classes that carry the results of BetsManager calls to their listeners: a sports
 * dictionary keyed by long, or main and extra group containers in two-level dictionaries keyed by
 * long. Each class hands its CallError to BaseApiCallCompletedEventArgs and stores the reply data
 * itself. The WebSocket message class has three constructors that fill different subsets of its
 * properties, so a listener must check for null before reading the unset ones.
 */
using System.Collections.Generic;
using Core.BL;
using Core.DL;
using Core.DAL;

namespace Core.BL.Managers
{
	public static partial class BetsManager 
	{
		#region Nested Types

		public partial class WebSocketMessageReceivedEventArgs : BaseApiCallCompletedEventArgs 
		{
			public DL.WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs { get; set; }
			/// <summary>
			/// Mains and Extras share this two-level shape: an outer long key maps to an inner
			/// dictionary whose long keys map to group containers.
			/// </summary>
			public Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Mains { get; set; }
			public Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Extras { get; set; }
			public Dictionary<long, SportType> Sports { get; set; }

			/// <summary>
			/// Used when a message yields sports only: Mains and Extras stay null.
			/// </summary>
			public WebSocketMessageReceivedEventArgs(Dictionary<long, SportType> Sports, 
			                                         DL.WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs, 
			                                         DL.CallError error)
				: base(error)
			{	       
				this.Sports = Sports;
				this.WebSocketMessageArgs = WebSocketMessageArgs;
			}

			/// <summary>
			/// Used when a message yields group data only: Sports stays null.
			/// </summary>
			public WebSocketMessageReceivedEventArgs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Mains, 
			                                         Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Extras, 
			                                         DL.WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs, 
			                                         DL.CallError error)
				: base(error)
			{
				this.Mains = Mains;
				this.Extras = Extras;
				this.WebSocketMessageArgs = WebSocketMessageArgs;
			}

			/// <summary>
			/// Fills all four properties; the order of the assignments has no effect.
			/// </summary>
			public WebSocketMessageReceivedEventArgs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Mains, 
			                                         Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Extras, 
			                                         DL.WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs, 
			                                         DL.CallError error,
			                                         Dictionary<long, SportType> Sports)
				: base(error)
			{
				this.Mains = Mains;
				this.Sports = Sports;
				this.Extras = Extras;
				this.WebSocketMessageArgs = WebSocketMessageArgs;
			}

		}

		public class GetSportsCompletedEventArgs : BaseApiCallCompletedEventArgs 
		{
			/// <summary>
			/// A public field, not a property, so listeners can still replace it after
			/// construction.
			/// </summary>
			public Dictionary<long, SportType> Reply;
			public GetSportsCompletedEventArgs(Dictionary<long, SportType> reply, DL.CallError error)
				: base(error)
			{
				Reply = reply;
			}

			/// <summary>
			/// The success flag and the counts by date are not kept, as nothing reads them.
			/// </summary>
			public GetSportsCompletedEventArgs(Dictionary<long, SportType> reply, bool success, Dictionary<System.DateTime, int> dates, DL.CallError error)
				: this(reply, error)
			{
			}
		}

		public class GetExtrasCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			/// <summary>
			/// Has the same two-level shape as Mains and Extras in the WebSocket message class.
			/// </summary>
			public Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Reply;
			public GetExtrasCompletedEventArgs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> reply, DL.CallError error)
				: base(error)
			{
				Reply = reply;
			}
		}
		
		public class GetFutureLiveEventsCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public Dictionary<long, SportType> Reply;
			public GetFutureLiveEventsCompletedEventArgs(Dictionary<long, SportType> reply, DL.CallError error)
				: base(error)
			{
				Reply = reply;
			}
		}

		#endregion
	}
}
