/*
 * Part of a singleton that links raw websocket traffic and sports API replies to business-layer
 * event arguments. The static constructor builds the one instance in _me, and that instance's
 * constructor subscribes to BaseSource's static raw-message event. The sports helpers accept a
 * reply only when it has no error and its ResponseCode is "0", then wrap the parsed dictionary in
 * GetSportsCompletedEventArgs. The variants differ in what a rejected reply gives: null sports, an
 * empty dictionary, or a result flagged as failed. The template fields share one semaphore across
 * callers.
 */
namespace Core.DAL {
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Threading.Tasks;
	using Core.BL;
	using Core.BL.Managers;
	using Core.DL;
	
	using TimeZoneManager = Core.BL.Managers.TimeZoneManager;
	using BlBetsManager = Core.BL.Managers.BetsManager;
	
	public partial class BetsManager {

        private const String TemplatesPath = "/bets/templates";

        /// <summary>
        /// Static, so every instance and caller sees the same shift; the TimeShift property stores
        /// any value it is given without checks.
        /// </summary>
        private static double timeShift;
		public BetsSource src;
		/// <summary>
		/// Created in the static constructor, so it exists before any static member of the class is
		/// first used.
		/// </summary>
		public static BetsManager _me;

		/// <summary>
		/// Starts with a no-op handler, so raising the event needs no subscriber.
		/// </summary>
		public static event WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent = delegate { };

		static BetsManager()
		{
			_me = new BetsManager();
			// An initial count of 1 lets only one caller hold the lock at a time.
			templatesLock = new SemaphoreSlim(1);
		}

		/// <summary>
		/// Creates the request source and relays the raw websocket messages of BaseSource to
		/// OnWebSocketRawDataReceived.
		/// </summary>
		protected BetsManager()
		{
			src = new BetsSource();
			// The lambda captures this instance, and the event is static, so each constructed
			// BetsManager stays subscribed while the process runs.
			BaseSource.WebSocketMessageReceivedEvent += (sender, rawArgs) => OnWebSocketRawDataReceived(rawArgs);
		}

		private static async Task<BlBetsManager.WebSocketMessageReceivedEventArgs> ConvertRawMessage(WebSocketMessageRawDataReceivedEventArgs rawArgs)
		{
			return await ProcessMessageReceived(rawArgs);
        }

        /// <summary>
        /// Because this is async void, an exception from CreateMessageArgs or from a handler cannot
        /// be awaited or caught by whoever raised the event.
        /// </summary>
        private async void OnRawMessageReceived(object sender, WebSocketMessageRawDataReceivedEventArgs rawArgs)
        {
            if (WebSocketMessageReceivedEvent != null)
            {
                var messageArgs = await BetsManager.CreateMessageArgs(rawArgs);
                WebSocketMessageReceivedEvent(messageArgs);
            }
        }
        private static async Task<BlBetsManager.WebSocketMessageReceivedEventArgs> CreateMessageArgs(WebSocketMessageRawDataReceivedEventArgs rawArgs)
        {
            return await ProcessMessageReceived(rawArgs);
        }

        public static double TimeShift
        {
            get
            { return timeShift; }
            set
            { timeShift = value; }
        }

        /// <summary>
        /// Returns null on an error, a missing ResponseCode, or any code but "0", such as "5"; only
        /// code "0" reaches the two-argument overload called with false.
        /// </summary>
        private async Task<Dictionary<long, SportType>> ParseSports(ApiCallCompletedEventArgs args)
        {
            Dictionary<long, SportType> sports = null;

            if (args.Error == null)
            {
                var message = args.Reply;

                // The key is checked before ToString, so a reply without a code skips parsing
                // instead of throwing.
                if (message["ResponseCode"] != null)
                {
                    String responseCode = message["ResponseCode"].ToString();
                    if ("0".Equals(responseCode))
                    {
                        sports = (await ParseSports(args, false)).Reply;
                    }
                }
            }

            return sports;
        }

        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateSportsArgs(ApiCallCompletedEventArgs args)
        {
            BlBetsManager.GetSportsCompletedEventArgs result = null;
            // Success is reported as true even when sports is null; the dates are always null.
            Boolean success = true;
            Dictionary<DateTime, Int32> dates = null;
            var sports = await ParseSports(args);
            // If the constructor throws, the exception is discarded and the method returns null.
            try
            {
                result = new BlBetsManager.GetSportsCompletedEventArgs(sports, success, dates, null);
            }
            catch (Exception)
            {
            }

            return result;
        }

        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateEmptySportsArgs(ApiCallCompletedEventArgs args)
        {
            BlBetsManager.GetSportsCompletedEventArgs result = null;
            Boolean success = true;
            Dictionary<DateTime, Int32> dates = null;
            var sports = await GetEmptySports(args);

            try
            {
                result = new BlBetsManager.GetSportsCompletedEventArgs(sports, success, dates, null);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// stub
        /// </summary>
        private async Task<Dictionary<long, SportType>> GetEmptySports(ApiCallCompletedEventArgs args)
        {
            // Ignores args and builds a new dictionary on each call, so a caller can change it
            // without affecting others.
            Dictionary<long, SportType> sports = new Dictionary<long, SportType>();
            return sports;
        }

        private async Task<Dictionary<long, SportType>> ParseSportsOrEmpty(ApiCallCompletedEventArgs args)
        {
            // Starting from an empty dictionary makes a rejected reply give empty instead of null;
            // an accepted reply still replaces it with the parsed Reply.
            Dictionary<long, SportType> sports = new Dictionary<long, SportType>();

            if (args.Error == null)
            {
                var message = args.Reply;

                if (message["ResponseCode"] != null)
                {
                    String responseCode = message["ResponseCode"].ToString();
                    if ("0".Equals(responseCode))
                    {
                        sports = (await ParseSports(args, false)).Reply;
                    }
                }
            }

            return sports;
        }

        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateSportsArgsOrEmpty(ApiCallCompletedEventArgs args)
        {
            BlBetsManager.GetSportsCompletedEventArgs result = null;
            // Success is true for accepted and rejected replies alike; only the empty dictionary
            // tells them apart.
            Boolean success = true;
            Dictionary<DateTime, Int32> dates = null;
            var sports = await ParseSportsOrEmpty(args);

            try
            {
                result = new BlBetsManager.GetSportsCompletedEventArgs(sports, success, dates, null);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Has no try/catch, so a constructor exception reaches the awaiting caller.
        /// </summary>
        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateStubSportsArgs(ApiCallCompletedEventArgs args)
        {
            Dictionary<DateTime, Int32> dates = null;
            var sports = await GetEmptySports(args);
            return new BlBetsManager.GetSportsCompletedEventArgs(sports, true, dates, null);
        }


		private static SemaphoreSlim templatesLock;
		private static Task templatesTask;

		/// <summary>
		/// Unlike the static lock and task, these belong to an instance; with the single _me
		/// instance they act as one shared store.
		/// </summary>
		private Dictionary<long, Template> templates = new Dictionary<long, Template>();
		private String templatesKey;


        /// <summary>
        /// Ignores args; this is the only variant that reports success as false, with null sports
        /// and dates.
        /// </summary>
        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateFailedSportsArgs(ApiCallCompletedEventArgs args)
        {
            Dictionary<long, SportType> sports = null;
            Dictionary<DateTime, Int32> dates = null;
            return new BlBetsManager.GetSportsCompletedEventArgs(sports, false, dates, null);
        }
    }
}
