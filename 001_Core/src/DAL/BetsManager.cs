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
        /// Static, so every instance shares one server time offset.
        /// </summary>
        private static double timeShift;
		public BetsSource src;
		public static BetsManager _me;

		public static event WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent = delegate { };

		/// <summary>
		/// _me is created before templatesLock. The constructor must not touch the lock, since it
		/// is still null then.
		/// </summary>
		static BetsManager()
		{
			_me = new BetsManager();
			templatesLock = new SemaphoreSlim(1);
		}

		private static async Task<BlBetsManager.WebSocketMessageReceivedEventArgs> ConvertRawMessage(WebSocketMessageRawDataReceivedEventArgs rawArgs)
		{
			return new BlBetsManager.WebSocketMessageReceivedEventArgs(rawArgs.MessageType, rawArgs.MessageArgs, rawArgs.Success, rawArgs.Error);
        }

        /// <summary>
        /// async void: an exception thrown by a listener cannot be awaited by the socket source.
        /// </summary>
        private async void OnRawMessageReceived(object sender, WebSocketMessageRawDataReceivedEventArgs rawArgs)
        {
            // The event starts with an empty delegate, so this check holds unless every handler is
            // removed.
            if (WebSocketMessageReceivedEvent != null)
            {
                var messageArgs = await BetsManager.CreateMessageArgs(rawArgs);
                WebSocketMessageReceivedEvent(_me, messageArgs);
            }
        }
        private static async Task<BlBetsManager.WebSocketMessageReceivedEventArgs> CreateMessageArgs(WebSocketMessageRawDataReceivedEventArgs rawArgs)
        {
            return new BlBetsManager.WebSocketMessageReceivedEventArgs(rawArgs.MessageType, rawArgs.MessageArgs, rawArgs.Success, rawArgs.Error);
        }

        public static double TimeShift
        {
            get
            { return timeShift; }
            set
            { timeShift = value; }
        }

        /// <summary>
        /// Returns null unless the call succeeded and ResponseCode is exactly the string "0".
        /// Callers treat null as failure.
        /// </summary>
        private async Task<Dictionary<long, SportType>> ParseSports(ApiCallCompletedEventArgs args)
        {
            Dictionary<long, SportType> sports = null;

            if (args.Success)
            {
                var message = args.MessageArgs;

                // A missing ResponseCode skips parsing instead of throwing on ToString.
                if (message["ResponseCode"] != null)
                {
                    String responseCode = message["ResponseCode"].ToString();
                    if ("0".Equals(responseCode))
                    {
                        var sportsRow = message["Sports"];
                        sports = await AllSportsCollectionJsonParser.ParseSportsRow(sportsRow);
                    }
                }
            }

            return sports;
        }

        /// <summary>
        /// Always reports success, even when parsing gave null sports. A constructor exception is
        /// swallowed and returns null.
        /// </summary>
        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateSportsArgs(ApiCallCompletedEventArgs args)
        {
            BlBetsManager.GetSportsCompletedEventArgs result = null;
            Boolean success = true;
            Dictionary<DateTime, Int32> dates = null;
            var sports = await ParseSports(args);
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
            Dictionary<long, SportType> sports = new Dictionary<long, SportType>();
            return sports;
        }

        /// <summary>
        /// Same checks as ParseSports, but falls back to an empty dictionary, so callers never get
        /// null.
        /// </summary>
        private async Task<Dictionary<long, SportType>> ParseSportsOrEmpty(ApiCallCompletedEventArgs args)
        {
            Dictionary<long, SportType> sports = new Dictionary<long, SportType>();

            if (args.Success)
            {
                var message = args.MessageArgs;

                if (message["ResponseCode"] != null)
                {
                    String responseCode = message["ResponseCode"].ToString();
                    if ("0".Equals(responseCode))
                    {
                        var sportsRow = message["Sports"];
                        sports = await AllSportsCollectionJsonParser.ParseSportsRow(sportsRow);
                    }
                }
            }

            return sports;
        }

        /// <summary>
        /// Like CreateSportsArgs, but an unparsable reply yields an empty, successful sports set.
        /// </summary>
        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateSportsArgsOrEmpty(ApiCallCompletedEventArgs args)
        {
            BlBetsManager.GetSportsCompletedEventArgs result = null;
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

        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateStubSportsArgs(ApiCallCompletedEventArgs args)
        {
            Dictionary<DateTime, Int32> dates = null;
            var sports = await GetEmptySports(args);
            return new BlBetsManager.GetSportsCompletedEventArgs(sports, true, dates, null);
        }

		/// <summary>
		/// Same reply rules as ParseSports: any failure, a missing code or a non-zero code gives
		/// null.
		/// </summary>
		private static async Task<Dictionary<long, Template>> ParseTemplates(ApiCallCompletedEventArgs args)
        {
			Dictionary<long, Template> templates = null;

            if (args.Success)
			{
                var message = args.MessageArgs;

                if (message["ResponseCode"] != null)
				{
					String responseCode = message["ResponseCode"].ToString();
					if ("0".Equals(responseCode))
					{
						var templatesRow = message["Templates"];

						templates = await TemplatesJsonParser.parseTemplatesRow(templatesRow);
					}
				}
			}

			return templates;
		}

		/// <summary>
		/// Created with a count of 1, so one holder at a time.
		/// </summary>
		private static SemaphoreSlim templatesLock;
		private static Task templatesTask;

		private Dictionary<long, Template> templates;
		private String templatesKey;

		private async Task LoadTemplates(String path)
		{
		}

        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateFilteredSportsArgs(ApiCallCompletedEventArgs args, long[] sportIds = null)
        {
            BlBetsManager.GetSportsCompletedEventArgs result = null;

            Boolean success = true;
            Dictionary<DateTime, Int32> dates = null;

            Dictionary<long, SportType> sports;

            sports = await ParseSports(args);
            // Null here means the reply failed, had no ResponseCode or had a code other than "0".
            if (sports != null)
            {
                Dictionary<long, int> betCounts = new Dictionary<long, int>();

                foreach (var sport in sports)
                {
                    // A sport with no known bet count is kept with a count of 0. The key is cast
                    // to int, so ids beyond int range are truncated before lookup.
                    betCounts.Add(sport.Key, BetsManager.GetBetsCount((int)sport.Key) ?? default(int));
                }

                String matchedIds = "";

                if (sportIds != null)
                {
                    foreach (var sportId in sportIds)
                    {
                        foreach (var betCount in betCounts)
                        {
                            String key = betCount.Key.ToString();
                            // Matches on substrings of the decimal text, so requested id 3 matches
                            // keys 3, 13, 30 and 1003. A key matched by several requested ids
                            // lands in the list more than once.
                            if (key.Contains(sportId.ToString()))
                            {
                                matchedIds += key + "-";
                                continue;
                            }
                        }
                    }
                }

                Boolean allAdded = false;
                Dictionary<long, int> filtered = new Dictionary<long, int>();

                // With no sportIds, or no match, the result holds an empty filtered set but still
                // reports success.
                if (matchedIds.Length > 0)
                {
                    // A trailing "-" leaves an empty last entry, skipped by the length check
                    // below.
                    String[] ids = matchedIds.Split('-');

                    foreach (String id in ids)
                    {
                        if (id.Length > 0)
                        {
                            if (!allAdded)
                            {
                                // Runs only for the first matched id, and only when it has four
                                // digits containing a 3: that id pulls in every bet count except
                                // keys 1 to 29, and the id itself is never added.
                                if (id.Length == 4 && id.Contains("3"))
                                {
                                    foreach (var betCount in betCounts)
                                    {
                                        if (betCount.Key < 30 && betCount.Key > 0)
                                        {
                                            continue;
                                        }
                                        filtered.Add(betCount.Key, betCount.Value);
                                    }
                                    allAdded = true;
                                    continue;
                                }
                            }

                            // Duplicates from the substring match reach this Add, which throws
                            // ArgumentException on the repeated key.
                            filtered.Add(Int64.Parse(id), betCounts[Int64.Parse(id)]);
                        }
                    }
                }

                try
                {
                    result = new BlBetsManager.GetSportsCompletedEventArgs(filtered, success, dates, null);
                }
                catch (Exception)
                {
                }

            }
            else
            {
                Boolean failed = false;
                Dictionary<DateTime, int> noDates = null;

                try
                {
                    // A failed or unparsable reply is reported as not successful, with no sports.
                    result = new BlBetsManager.GetSportsCompletedEventArgs(null, failed, noDates, null);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        private async Task<BlBetsManager.GetSportsCompletedEventArgs> CreateFailedSportsArgs(ApiCallCompletedEventArgs args)
        {
            Dictionary<long, SportType> sports = null;
            Dictionary<DateTime, Int32> dates = null;
            return new BlBetsManager.GetSportsCompletedEventArgs(sports, false, dates, null);
        }
    }
}
