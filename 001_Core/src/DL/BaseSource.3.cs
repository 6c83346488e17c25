using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Cache;
using System.Net.Http.Headers;
using WebSocket4Net;
using Core.BL;

namespace Core.DL
{
    public partial class BaseSource
    {
        /// <summary>
        /// Each event's handler list is changed only under the lock on yd, so subscribers added or
        /// removed from different threads do not lose each other's changes.
        /// </summary>
        public static event EventHandler SourcesSyncronized
        {
            add { lock (yd) { yu += value; } }
            remove { lock (yd) { yu -= value; } }
        }
        public static event EventHandler ReSelectSegmentNeedeEvent
        {
            add { lock (yd) { z += value; } }
            remove { lock (yd) { z -= value; } }
        }
        public static event WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent
        {
            add { lock (yd) { aa += value; } }
            remove { lock (yd) { aa -= value; } }
        }
        public static event WebSocketEventHandler WebSocketConnectionLostEvent
        {
            add { lock (yd) { ab += value; } }
            remove { lock (yd) { ab -= value; } }
        }
        public static event WebSocketEventHandler WebSocketConnectionSetEvent
        {
            add { lock (yd) { ac += value; } }
            remove { lock (yd) { ac -= value; } }
        }
        public static event EventHandler<CudEventArgs> CudValueReceived
        {
            add { lock (yd) { ag += value; } }
            remove { lock (yd) { ag -= value; } }
        }
        public static string CUD
        {
            get
            {
                // Read without taking the lock; only writes are serialized.
                return af;
            }
            set
            {
                // Null, empty or whitespace-only values throw and leave the stored identifier
                // unchanged.
                if (string.IsNullOrWhiteSpace(value)) throw new System.IO.InvalidDataException("CUD");
                lock (yd)
                {
                    af = value;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty sequence. The sequence is enumerated up to three times, and a
        /// new Random is created per call.
        /// </summary>
        static object RandomData(IEnumerable<object> res)
        {
            if (res.Count() < 1)
                return null;
            else return res.ElementAt(new Random().Next(res.Count()));
        }
    }
}
