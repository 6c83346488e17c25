/*
 * Turns a completed API reply into sport types, a list of collection ids and an epoch version.
 * Both overloads do the same work on a task-pool task: skip parsing if the call already failed,
 * hand the sports to ParseSports, then read the optional Collections and EpochVersion attributes.
 * Any error is written back onto handle.Error, which the returned result carries along with the
 * snapshot flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;

using Core.BL;
using Core.DL;

namespace Core.DAL
{
	public partial class BetsManager
	{
		async Task<SportTypePayloadCompletedEventArgs> ParseSportTypePayload(ApiCallCompletedEventArgs handle, bool isSnapshot)
		{
			Dictionary<long, SportType> payload = null;
			List<long> collections = null;
			long epochVersion = 0;
			
			// StartNew with an async lambda yields a Task<Task>, so both awaits are needed; with
			// only one, the method would return before parsing ends, with payload still null.
			await await Task.Factory.StartNew(async () =>
			{
				// A failed call leaves payload and collections null and epochVersion 0, so the
				// result only forwards the error.
				if (handle.Error != null)
					return;
				
				payload = new Dictionary<long, SportType>();
				
				var sports = await ParseSports(handle, isSnapshot);
				
				// A sports error is copied onto handle, but the sports reply is still kept as
				// payload.
				if (sports.Error != null)
					handle.Error = sports.Error;
				
				payload = sports.Reply;
				
				try
				{
					if (BaseParser.HasOptionalAttribute(handle.Reply, Reply.Collections, typeof(List<object>)))
					{
						collections = new List<long>();
						
						foreach (var i in handle.Reply[Reply.Collections] as List<object>)
							try
							{
								// Each element is unboxed to long, so an element of any other
								// boxed type throws and only that element is skipped.
								collections.Add((long)i);
							}
							catch (Exception e) { CallError.ProcessNotification(handle.Url, e.Message); } // do not interrupt whole response if only one row fails to be parsed
					}
					
					if (BaseParser.HasOptionalAttribute(handle.Reply, Reply.EpochVersion, typeof(long)))
						epochVersion = (long)handle.Reply[Reply.EpochVersion];
				}
				catch (Exception e)
				{
					Logging.Error(e.Message);
					// A structural failure drops the sports payload and replaces any earlier error
					// with a MessageStructureError parse error.
					payload = null;
					handle.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, handle.Url, e.Message, null, null);
				}
			});
			
			return new SportTypePayloadCompletedEventArgs(payload, collections, epochVersion, handle.Error).SetIsSnapshot(isSnapshot);
		}
		
		/// <summary>
		/// Runs the same steps as the other overload, except that a collection element that fails
		/// is only logged.
		/// </summary>
		async Task<BasePayloadCompletedEventArgs<SportType>> ParseSportTypePayload(ApiCallCompletedEventArgs handle, long[] ids, bool isSnapshot)
		{
			Dictionary<long, SportType> payload = null;
			List<long> collections = null;
			long epochVersion = 0;
			
			await await Task.Factory.StartNew(async () =>
			{
				if (handle.Error != null)
					return;
				
				payload = new Dictionary<long, SportType>();
				
				var sports = await ParseSports(handle, isSnapshot);
				
				if (sports.Error != null)
					handle.Error = sports.Error;
				
				payload = sports.Reply;
				
				try
				{
					if (BaseParser.HasOptionalAttribute(handle.Reply, Reply.Collections, typeof(List<object>)))
					{
						collections = new List<long>();
						
						foreach (var i in handle.Reply[Reply.Collections] as List<object>)
							try
							{
								collections.Add((long)i);
							}
							catch (Exception e) { Logging.Error(e.Message); } // do not interrupt whole response if only one row fails to be parsed
					}
					
					if (BaseParser.HasOptionalAttribute(handle.Reply, Reply.EpochVersion, typeof(long)))
						epochVersion = (long)handle.Reply[Reply.EpochVersion];
				}
				catch (Exception e)
				{
					Logging.Error(e.Message);
					payload = null;
					handle.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, handle.Url, e.Message, null, null);
				}
			});
			
			return new SportTypePayloadCompletedEventArgs(payload, collections, epochVersion, handle.Error).SetIsSnapshot(isSnapshot);
		}
	}
}
