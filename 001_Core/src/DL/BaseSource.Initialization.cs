using Android.OS;
using Core.BL.Managers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;

namespace Core.DL
{
    public partial class BaseSource
    {
        #region Constructors

        static BaseSource()
        {
            Initialize();
            CanUseWebSocket = true;
            DOUBLE_FORMAT.NumberDecimalSeparator = ".";

            if (CanUseWebSocket)
            {
                _liveBetsWatchdog.Elapsed += new ElapsedEventHandler(LiveBetsWebSocket_Timer_Elapsed);
                _liveScoresWatchdog.Elapsed += new ElapsedEventHandler(LiveScoresWebSocket_Timer_Elapsed);
            }

            // Reachable servers sort ahead of unreachable ones and are shuffled only among
            // themselves. The result is a new list, so the field is replaced rather than reordered
            // in place.
            _ips = ShuffleIps(_ips).Cast<CoreServer>().ToList();
            _webSocketIps = ShuffleIps(_webSocketIps).Cast<CoreWebsocketServer>().ToList();

            // The alternate compression path is enabled only above API level 10.
            if (Build.VERSION.SdkInt > BuildVersionCodes.GingerbreadMr1)
                UseAltCompressMethod = true;

            // The handler dereferences _me when a segment change is raised, not at subscription
            // time.
            SegmentsManager.ActiveSegmentChangedEvent += (sender, activeSegment, kind) => _me.ActiveSegmentChanged(activeSegment);
        }

        #endregion

        /// <summary>
        /// Creates the shared instance that GetInstance returns. The built-in server lists of
        /// InitializeConfig need configCihper, which is not set here, so the servers come from
        /// CoreIPs and CoreWebsocketIPs.
        /// </summary>
        private static void Initialize()
        {
            _me = new BaseSource();
        }

        /// <summary>
        /// Set by the static constructor on API levels above 10.
        /// </summary>
        public static bool UseAltCompressMethod;

        private static readonly object _userAgentLock = new object();

        /// <summary>
        /// Raised when the server reports an API version mismatch (code 600). Null until something
        /// subscribes.
        /// </summary>
        private static EventHandler _updateNeeded;

        /// <summary>
        /// Raised when an API call failed on every core server. Starts as an empty delegate, so it
        /// can be raised without a null check.
        /// </summary>
        private static EventHandler _networkTroubles = delegate { };

        protected static IEnumerable<CommonCoreServer> ShuffleIps(IEnumerable<CommonCoreServer> ips)
        {
            // The lock is taken on the caller's sequence object, so it excludes only code that
            // locks on that same instance.
            lock (ips)
            {
                // The seed keeps only the low 16 bits of the tick count, so there are at most
                // 65536 possible shuffle orders.
                var r = new Random((int)(DateTime.Now.Ticks & 0xFFFF));
                return ips.OrderByDescending(x => x.Reachable ? 1L : 0L).ThenByDescending(x => (long)r.Next()).ToList();
            }
        }

        public static void SetUserAgent(string family, string version)
        {
            // Null, empty or whitespace arguments are rejected before anything is changed.
            if (string.IsNullOrWhiteSpace(family))
            {
                throw new InvalidDataException("Client family cannot be null or white space");
            }

            if (string.IsNullOrWhiteSpace(version))
            {
                throw new InvalidDataException("Client version cannot be null or white space");
            }

            // The lock keeps UserAgent, ClientFamily and ClientVersion consistent with each other
            // while the shared client and its headers are rebuilt.
            lock (_userAgentLock)
            {
                // Family and version are joined with no separator, so "A" + "1.2" gives "A1.2".
                UserAgent = family + version;

                ClientFamily = family;
                ClientVersion = version;

                ResetHttpClient();
            }
        }

        public static string UserAgent { get; private set; }
        public static string ClientFamily { get; private set; }
        public static string ClientVersion { get; private set; }

        public static event EventHandler UpdateNeeded
        {
            add
            {
                EventHandler handler;
                var backHandler = _updateNeeded;
#pragma warning disable 1718
                do
                {
                    handler = backHandler;
                    // Lock-free subscribe. CompareExchange stores the combined delegate only if
                    // the field still holds the snapshot, and on a race the loop retries with the
                    // newer value.
                    backHandler = Interlocked.CompareExchange(ref _updateNeeded, (EventHandler)Delegate.Combine(handler, value), handler);
                } while (handler != backHandler);
#pragma warning restore 1718
            }

            remove
            {
                EventHandler handler;
                var backHandler = _updateNeeded;
#pragma warning disable 1718
                do
                {
                    handler = backHandler;
                    // Same retry loop as add. Removing a handler that is not subscribed leaves the
                    // delegate unchanged.
                    backHandler = Interlocked.CompareExchange(ref _updateNeeded, (EventHandler)Delegate.Remove(handler, value), handler);
                } while (handler != backHandler);
#pragma warning restore 1718
            }
        }

        public static event EventHandler NetworkTroubles
        {
            add
            {
                EventHandler handler;
                var backHandler = _networkTroubles;
#pragma warning disable 1718
                do
                {
                    handler = backHandler;
                    backHandler = Interlocked.CompareExchange(ref _networkTroubles, (EventHandler)Delegate.Combine(handler, value), handler);
                } while (handler != backHandler);
#pragma warning restore 1718
            }

            remove
            {
                EventHandler handler;
                var backHandler = _networkTroubles;
#pragma warning disable 1718
                do
                {
                    handler = backHandler;
                    backHandler = Interlocked.CompareExchange(ref _networkTroubles, (EventHandler)Delegate.Remove(handler, value), handler);
                } while (handler != backHandler);
#pragma warning restore 1718
            }
        }
    }
}
