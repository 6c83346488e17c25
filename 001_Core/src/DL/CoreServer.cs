
/*
 * Server entry whose unset port and scheme resolve to 443 and https. FromJSON reuses the base
 * parser, rewraps the result and passes null through.
 */
namespace Core.DL
{
	/// <summary>
	/// Core server.
	/// </summary>
	public class CoreServer : CommonCoreServer
	{
		public override long DefaultPort { get { return 443; } }
		public override string DefaultScheme { get { return "https"; } }

		public CoreServer(CommonCoreServer server) : base(server) { }

		public CoreServer(string ip,
			string scheme = null,
			long? port = null,
			long weight = 1,
			long priority = 0)
			: base(ip, scheme, port, weight, priority) { }

		public new static CoreServer FromJSON(object jsonObject)
		{
            CommonCoreServer server = CommonCoreServer.FromJSON(jsonObject);
            if (server == null)
			    return null;

			return new CoreServer(server);
		}
        
		/// <summary>
		/// Hides the base Clone rather than overriding it, so a call through a CommonCoreServer or
		/// ICloneable reference still returns a plain CommonCoreServer.
		/// </summary>
		public new object Clone()
		{
			return new CoreServer(Ip, Scheme, Port, Weight, Priority);
		}
	}
}
