/*
 * Describes one server endpoint (host, optional port and scheme, weight and priority) and converts
 * it to and from a JSON dictionary. When Port or Scheme is unset, ToString and Url fall back to
 * the virtual DefaultPort and DefaultScheme that subclasses override. This lets one parsed entry
 * be rewrapped as a core or websocket server. FromJSON builds an instance only for DNS names or
 * IPv4 addresses, and ToJSON writes back only the fields that are set.
 */
using System;
using System.Collections.Generic;
using fastJSON;

namespace Core.DL
{
	public class CommonCoreServer : ICloneable
	{
		public string Ip;
		public long? Port;
		public long Priority;
		public long Weight;
		public string Scheme;
		/// <summary>
		/// Reachable servers are put ahead of the others when a list is shuffled.
		/// </summary>
		public bool Reachable;

		public virtual long DefaultPort { get { return 443; } }
		public virtual string DefaultScheme  { get {return "https";} }

		public CommonCoreServer(CommonCoreServer server)
		{
			Ip = server.Ip;
			Weight = server.Weight;
			Priority = server.Priority;
			Scheme = server.Scheme;
			Port = server.Port;
		}

		public CommonCoreServer(string ip,
			string scheme = null,
			long? port = null,
			long weight = 1,
			long priority = 0)
		{
			Ip = ip;
			Port = port;
			Scheme = scheme;
			Weight = weight;
			Priority = priority;
		}

		/// <summary>
		/// Compares the stored fields rather than the effective Url, so a null Port and an explicit
		/// 443 count as different servers even though both print ":443".
		/// </summary>
		public override bool Equals(object obj)
		{
			if ((obj as CommonCoreServer) == null)
				return false;

			if (!((obj as CommonCoreServer).Ip == this.Ip))
				return false;
			
			if (((obj as CommonCoreServer).Port) != this.Port)
				return false;

			if ((obj as CommonCoreServer).Scheme != this.Scheme)
				return false;

			if ((obj as CommonCoreServer).Weight != this.Weight)
				return false;

			if ((obj as CommonCoreServer).Priority != this.Priority)
				return false;
			
			return true;
		}

        /// <summary>
        /// ip, weight and priority are always written, but port and scheme are left out when unset,
        /// so reading the result back through FromJSON yields null for them again.
        /// </summary>
        public string ToJSON()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ip", Ip);
            properties.Add("weight", Weight);
            properties.Add("priority", Priority);
            if (Port != null)
                properties.Add("port", Port.Value);
            if(!String.IsNullOrEmpty( Scheme))
                properties.Add("scheme", Scheme);
            
            return JSON.ToJSON(properties);
        }

		/// <summary>
		/// When Port is null, the virtual DefaultPort is used; for example, a CoreWebsocketServer
		/// for "h" prints "h:81".
		/// </summary>
		public override  string ToString()
		{
			if (Port != null)
				return string.Format("{0}:{1}", Ip, Port.Value);
			else
				return string.Format("{0}:{1}", Ip, this.DefaultPort);
		}

		/// <summary>
		/// The effective scheme and endpoint, e.g. "https://host:443"; two entries with the same Url
		/// name the same server.
		/// </summary>
		public string Url
		{
			get { return string.Format("{0}://{1}", string.IsNullOrEmpty(Scheme) ? DefaultScheme : Scheme, ToString()); }
		}

		public object Clone()
		{
			return new CommonCoreServer(Ip, Scheme, Port, Weight, Priority);
		}

		public static CommonCoreServer FromJSON(object jsonObject)
        {
            CommonCoreServer core = null;
			string ip = null;
            string scheme = null;
            // A missing weight becomes 1 and a missing priority also becomes 1, unlike the
            // constructor's priority default of 0.
            long weight = 1, priority = 1;
			long? _port = null;

			BaseParser.CheckAttribute (jsonObject, "ip", typeof (String), null);

			ip = Convert.ToString((jsonObject as Dictionary<string, object>)["ip"]);

			if (BaseParser.HasOptionalAttribute(jsonObject, "port", typeof(long), null))
				_port = (long)(jsonObject as Dictionary<string, object>)["port"];

			if (BaseParser.HasOptionalAttribute(jsonObject, "scheme", typeof(string), null))
				scheme = Convert.ToString((jsonObject as Dictionary<string, object>)["scheme"]);
            
            if (BaseParser.HasOptionalAttribute(jsonObject, "weight", typeof(long), null))
                weight = (long)(jsonObject as Dictionary<string, object>)["weight"];
            
            if (BaseParser.HasOptionalAttribute(jsonObject, "priority", typeof(long), null))
                priority = (long)(jsonObject as Dictionary<string, object>)["priority"];

			if (Uri.CheckHostName(ip) == UriHostNameType.Dns || Uri.CheckHostName(ip) == UriHostNameType.IPv4)
				core = new CommonCoreServer(ip, scheme, _port, weight, priority);
			
			return core;
		}
	}
}
