/*
 * Holds process-wide state for the source layer: static events whose subscriptions are changed
 * under one shared lock, a CUD string that rejects blank values, and a helper that picks a random
 * item from a sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.DL
{
    public partial class BaseSource
    {
        private static readonly object _stateLock = new object();
        /// <summary>
        /// Starting with an empty delegate keeps the field non-null, so it can be invoked without a
        /// null check even when nobody has subscribed.
        /// </summary>
        private static EventHandler _sourcesSyncronized = delegate { };
        private static EventHandler _reSelectSegmentNeeded = delegate { };
        /// <summary>
        /// Stays null until CUD is first assigned.
        /// </summary>
        private static string _cud;

        /// <summary>
        /// Each event's handler list is changed only under the lock on _stateLock, so subscribers
        /// added or removed from different threads do not lose each other's changes.
        /// </summary>
        public static event EventHandler SourcesSyncronized
        {
            add { lock (_stateLock) { _sourcesSyncronized += value; } }
            remove { lock (_stateLock) { _sourcesSyncronized -= value; } }
        }
        public static event EventHandler ReSelectSegmentNeedeEvent
        {
            add { lock (_stateLock) { _reSelectSegmentNeeded += value; } }
            remove { lock (_stateLock) { _reSelectSegmentNeeded -= value; } }
        }
        public static event WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent
        {
            add { lock (_stateLock) { _receivedMessage += value; } }
            remove { lock (_stateLock) { _receivedMessage -= value; } }
        }
        public static event WebSocketEventHandler WebSocketConnectionLostEvent
        {
            add { lock (_stateLock) { _webSocketClosed += value; } }
            remove { lock (_stateLock) { _webSocketClosed -= value; } }
        }
        public static event WebSocketEventHandler WebSocketConnectionSetEvent
        {
            add { lock (_stateLock) { _webSocketOpened += value; } }
            remove { lock (_stateLock) { _webSocketOpened -= value; } }
        }
        public static event EventHandler<CudEventArgs> CudValueReceived
        {
            add { lock (_stateLock) { _cudRequest += value; } }
            remove { lock (_stateLock) { _cudRequest -= value; } }
        }
        public static string CUD
        {
            get
            {
                return _cud;
            }
            set
            {
                // Null, empty or whitespace-only input throws before the lock is taken, so the
                // stored value is left unchanged.
                if (string.IsNullOrWhiteSpace(value)) throw new System.IO.InvalidDataException("CUD");
                lock (_stateLock)
                {
                    _cud = value;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty sequence; otherwise Next(n) gives an index from 0 to n-1, so
        /// three items give 0, 1 or 2. The sequence is enumerated several times, so a lazy source
        /// must yield the same items on each pass.
        /// </summary>
        static object RandomData(IEnumerable<object> res)
        {
            if (res.Count() < 1)
                return null;
            else return res.ElementAt(new Random().Next(res.Count()));
        }
    }
}
