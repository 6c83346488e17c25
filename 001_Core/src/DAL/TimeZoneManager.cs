using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core.CoreUtils;
using System;
using System.Threading;
using System.Threading.Tasks;
using GetCurrentServerTimeEventArgs = Core.BL.Managers.TimeZoneManager.GetCurrentServerTimeEventArgs;

namespace Core.DAL {
	/// <summary>
	/// Client for requesting the current server time
	/// </summary>
	public class TimeZoneManager {
		private TimeZoneSource _dataSrc;

		/// <summary>
		/// Holds the single instance of the class in the process.
		/// </summary>
		protected static TimeZoneManager _me = new TimeZoneManager();

		/// <summary>
		/// Static constructor
		/// </summary>
		static TimeZoneManager() {
		}

		/// <summary>
		/// Protected constructor allows only subclasses to be created
		/// </summary>
		protected TimeZoneManager() {
			_dataSrc = new TimeZoneSource();
		}

		/// <summary>
		/// Parse the current server time from the reply
		/// </summary>
		public GetCurrentServerTimeEventArgs ParseGetCurrentServerTime(ApiCallCompletedEventArgs args) {
			// Stays null when the call failed, "Time" is absent or it cannot be parsed, so callers
			// get a null time rather than an exception.
			DateTime? res = null;
			if (args.Error == null) {
				//// Parse the received json
				if (BaseParser.HasOptionalAttribute(args.Reply, "Time", typeof(long), "Time")) {
					try {
						long time = Int64.Parse(args.Reply["Time"].ToString());
						DateTime dateTime = Utils.ConvertFromUnixTimestamp(time, 0L);
						// Fixed three-hour shift on the converted timestamp. For example, a value
						// converted to 09:00 is returned as 12:00.
						res = dateTime.AddHours(3);
					} catch (Exception) {
                        // A bad "Time" value leaves the error from the call unchanged, so the
                        // result can carry no time and no error.
                        res = null;
					}
			    }
			}

			return new GetCurrentServerTimeEventArgs((DateTime?)res, args.Error);
		}

		/// <summary>
		/// Request the current server time
		/// </summary>
		public static async Task<GetCurrentServerTimeEventArgs> GetCurrentServerTimeTaskAsync(CancellationToken token, string LangIso3) {
			// All static calls share the one instance created at type load.
			var _ret = await _me._dataSrc.GetCurrentServerTimeTask(token, LangIso3);

			return _me.ParseGetCurrentServerTime(_ret);
		}
	}
}
