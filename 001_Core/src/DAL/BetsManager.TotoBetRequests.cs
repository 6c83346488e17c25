/*
 * Fetches toto bets and winning toto bets for a competition round in two awaited steps. First it
 * gets a raw result from _me.src, then _me parses that result into completed-event args, which are
 * returned to the caller. Parsing starts only after the fetch finishes.
 */
using System;
using System.Threading.Tasks;
using fastJSON;
using Core.DL;
using Core.BL.Managers;
using System.Threading;
using Core.BL;
namespace Core.DAL
{
	public partial class BetsManager
	{
		public delegate  void WebSocketMessageReceivedEventHandler(Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs args);
		
		public  async System.Threading.Tasks.Task<Core.BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs> GetTotoBets(CancellationToken cancellationToken, long comp_id, long round_id, long page, long limit, string search = "")
		{
			var manager = _me;
			// The cancellation token goes only to the fetch, and the parse step below does not
			// receive it.
			var apiCall = await _me.src.GetTotoBets(cancellationToken, comp_id, round_id, page, limit, search);
			var completedEventArgs = await manager.ParseTotoBet(apiCall);
			return completedEventArgs;
		}
		
		public  async Task<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> GetTotoWinBets(CancellationToken cancellationToken, long comp_id, long round_id, long page, string search = "")
		{
			var manager = _me;
			// Unlike GetTotoBets, no limit is passed here. Only page and the optional search
			// filter go to the source.
			var apiCall = await _me.src.GetTotoWinBets(cancellationToken, comp_id, round_id, page, search);
			var completedEventArgs = await manager.ParseTotoWinBet(apiCall);
			return completedEventArgs;
		}
	}
}
