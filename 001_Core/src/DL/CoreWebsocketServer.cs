
namespace Core.DL
{
	/// <summary>
	/// Core websocket server.
	/// </summary>
	public class CoreWebsocketServer : CommonCoreServer
	{
		public override long DefaultPort { get { return 81; } }
		public override string DefaultScheme { get { return "ws"; } }

		public CoreWebsocketServer(CommonCoreServer server) : base(server) { }

		public CoreWebsocketServer(string ip,
			string scheme = null,
			long? port = null,
			long weight = 1,
			long priority = 0)
			: base(ip, scheme, port, weight, priority) { }

		public new static CoreWebsocketServer FromJSON(object jsonObject)
		{
            CommonCoreServer server = CommonCoreServer.FromJSON(jsonObject);
            if (server == null)
                return null;

			return new CoreWebsocketServer(server);
		}

		/// <summary>
		/// Copies the five stored fields like the base Clone, but because it is declared with new,
		/// it runs only through a CoreWebsocketServer reference.
		/// </summary>
		public new object Clone()
		{
			return new CoreWebsocketServer(Ip, Scheme, Port, Weight, Priority);
		}
	}
}
