using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.CoreUtils;
using Core.DL;
using SyncronizeSegmentsCompletedEventArgs = Core.BL.Managers.SegmentsManager.SyncronizeSegmentsCompletedEventArgs;

namespace Core.DAL {

	/// <summary>
	/// Client for synchronizing segments
	/// </summary>
	public class SegmentsManager {
		private SegmentsSource _dataSrc;

		/// <summary>
		/// Holds the single instance of the class in the process.
		/// </summary>
		protected static SegmentsManager _me = new SegmentsManager();

		/// <summary>
		/// Static constructor
		/// </summary>
		static SegmentsManager() {
		}

		/// <summary>
		/// Protected constructor allows only subclasses to be created
		/// </summary>
		protected SegmentsManager() {
			_dataSrc = new SegmentsSource();
		}
		
		/// <summary>
		/// Request and parse the segments
		/// </summary>
		public static async Task<SyncronizeSegmentsCompletedEventArgs> SyncronizeSegmentsTaskAsync(CancellationToken token, string LangIso3) {
			var _ret = await _me._dataSrc.SyncronizeSegmentsTaskAsync(token, LangIso3);

			return _me.ParseSyncronizeSegments(_ret);
		}

		/// <summary>
		/// Parse SyncronizeSegments from src
		/// </summary>
		/// <param name="args">args</param>
		/// <returns>SyncronizeSegmentsCompletedEventArgs</returns>
		private SyncronizeSegmentsCompletedEventArgs ParseSyncronizeSegments(ApiCallCompletedEventArgs args) {
			// Counts the items already parsed, so a failure message names the position of the bad
			// item, such as "[2]: ...".
			int index = 0;
			// Segments and Description stay null unless parsing reaches the assignments below.
			var resArgs = new SyncronizeSegmentsCompletedEventArgs(null, null, args.Error);
			try {
				if (args.Error == null) {
					// Filled locally and assigned only after every item parses, so a partial list
					// is never exposed.
					var segments = new List<Segment>();
					//// Parse the received json
					BaseParser.CheckAttribute(args.Reply, "Data", typeof(List<object>), "GetSegmentsEx");
					foreach ( var chld in (args.Reply["Data"] as List<object>)) {
						string logMsg = string.Format("[{0}]", index);
						try {
							segments.Add(Segment.FromJSON(chld));
						} catch (Exception e) {
							// One bad item aborts the whole list. The outer catch logs it, and no
							// segments are returned.
							throw new Exception(logMsg + ": " + e.Message);
						}
						index++;
					}
					resArgs.Segments = segments;
					// The description is optional, and its absence is not an error.
					if (BaseParser.HasOptionalAttribute(args.Reply, "Desc", typeof (List<object>), "GetSegmentsEx")) {
						resArgs.Description = Convert.ToString(args.Reply["Desc"]);
					};
				}
			} catch (Exception e) {
				Logging.Error(e.Message);
				// Marks the failure as a parse error on the incoming args and on the result, which
				// then holds no segments.
				args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, e.Message, null, null);
				resArgs = new SyncronizeSegmentsCompletedEventArgs(null, null, args.Error);
			}

			return resArgs;
		}
	}
}
