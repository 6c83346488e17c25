using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.DL
{
    public partial class BaseSource
    {
        private static readonly object yd = new object();
        private static EventHandler yu = delegate { };
        private static EventHandler z = delegate { };
        private static string af;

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
            add { lock (yd) { _receivedMessage += value; } }
            remove { lock (yd) { _receivedMessage -= value; } }
        }
        public static event WebSocketEventHandler WebSocketConnectionLostEvent
        {
            add { lock (yd) { _webSocketClosed += value; } }
            remove { lock (yd) { _webSocketClosed -= value; } }
        }
        public static event WebSocketEventHandler WebSocketConnectionSetEvent
        {
            add { lock (yd) { _webSocketOpened += value; } }
            remove { lock (yd) { _webSocketOpened -= value; } }
        }
        public static event EventHandler<CudEventArgs> CudValueReceived
        {
            add { lock (yd) { _cudRequest += value; } }
            remove { lock (yd) { _cudRequest -= value; } }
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
