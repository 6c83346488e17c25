// The live WebSocket of the stand-in server (/sport/UWSH.aspx on the same port): every tick it
// pushes the frames the Core reads (DL/BaseSource.WebSocketMonitor.cs,
// DAL/BetsManager.SocketCoeffsMessage.cs and .WebSocketDispatch.cs): {"@name": modifyDate,
// "@transactionId": counter of the connection, "@type": 1 events | 2 odds, "sData": ...} for the
// events of the subscription (gid: events, sid: sports, none: all) that changed since the last
// frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
    sealed partial class Api
    {
        async Task Socket(Req r)
        {
            using var socket = await r.Http.WebSockets.AcceptWebSocketAsync();
            using var done = CancellationTokenSource.CreateLinkedTokenSource(stopping, r.Http.RequestAborted);
            string type = r.Get("MessageType") ?? "LiveBets";
            long[] events = r.Ids("gid"), sports = r.Ids("sid");
            long last = 0, counter = 0;
            var reading = Drain(socket, done.Token);
            try
            {
                while (socket.State == WebSocketState.Open && !done.IsCancellationRequested)
                {
                    List<JsonObject> frames;
                    lock (w.Lock)
                    {
                        frames = Frames(type, events, sports, r.Iso, last);
                        last = w.Version;
                        foreach (var f in frames)
                        {
                            f["@name"] = w.Version;
                            f["@transactionId"] = ++counter;
                        }
                    }
                    foreach (var f in frames)
                        await socket.SendAsync(Encoding.UTF8.GetBytes(f.ToJsonString()), WebSocketMessageType.Text, true, done.Token);
                    await Task.WhenAny(Task.Delay(TimeSpan.FromSeconds(w.TickSeconds), done.Token), reading);
                }
                if (socket.State == WebSocketState.CloseReceived)
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is WebSocketException)
            {
            }
        }

        /// <summary>Reads what the client sends (pings are answered by the socket itself) until it closes.</summary>
        static async Task Drain(WebSocket socket, CancellationToken token)
        {
            var buffer = new byte[4096];
            try
            {
                while (socket.State == WebSocketState.Open)
                    if ((await socket.ReceiveAsync(buffer, token)).MessageType == WebSocketMessageType.Close)
                        return;
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is WebSocketException)
            {
            }
        }

        /// <summary>
        /// The frames for the events of a subscription (in its list, or gone from it) changed after
        /// version since: type 1 with their sports tree (state, score in the comment), and, but for
        /// LiveScores, type 2 with their main markets ("markets") and extra markets ("events").
        /// With no change, an empty type 1 frame.
        /// </summary>
        List<JsonObject> Frames(string type, long[] events, long[] sports, string iso, long since)
        {
            string list = type == "LineBets" ? World.Line : type == "LiveScores" ? World.Scores : World.Live;
            var left = since > 0 ? w.Left(list, since).ToHashSet() : new HashSet<long>();
            var changed = w.Events.Values.Where(x => x.Version > since && (events != null ? events.Contains(x.Id)
                : (x.In.Contains(list) || left.Contains(x.Id)) && (sports == null || sports.Contains(x.Sport.Id)))).ToList();
            var tree = Tree(changed, iso, Detail.Light, null);
            var frames = new List<JsonObject> { new JsonObject { ["@type"] = 1L, ["sData"] = new JsonObject { ["sports"] = tree["sports"].DeepClone() } } };
            if (type != "LiveScores" && changed.Count > 0)
                frames.Add(new JsonObject
                {
                    ["@type"] = 2L,
                    ["sData"] = new JsonObject
                    {
                        ["sp"] = Obj(changed.GroupBy(x => x.Sport.Id).Select(g => new KeyValuePair<string, JsonNode>(g.Key.ToString(Inv), new JsonArray(g.Select(x => (JsonNode)x.Id).ToArray())))),
                        ["markets"] = Obj(changed.Select(x => Pair(x.Id, Markets(x, iso, true)))),
                        ["events"] = Obj(changed.Select(x => Pair(x.Id, Markets(x, iso, false))))
                    }
                });
            return frames;
        }
    }
}
