/*
 * Holds the state of one sport payload: merge delegates for sports and for main and extra groups,
 * the sorted list of event dates, and the buffering of web socket messages by counter. Each
 * constructor creates the message buffer and the unknown-coefficient dictionary and binds the
 * merge delegates. UpdateEventDateCollection rebuilds the date list and raises
 * CollectionChangedEvent. SocketDesync asks a subscriber for a fresh snapshot, at most about once
 * every three seconds across all instances. ResetSocketState clears counters and buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Core.BL.Managers.BetsManager;
using Core.DL;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

using fastJSON;
using Core.DAL;

#pragma warning disable 0067

namespace Core.BL
{
    [Serializable()]
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        /// <summary>
        /// These events hide the base class events, so code holding this object as the base type
        /// subscribes to the base events instead.
        /// </summary>
        public new event DateCollectionChangedEventHandler CollectionChangedEvent;
        public new event GetChangesNeededEventHandler GetChangesNeededEvent;

        #region Events storage

        /// <summary>
        /// Public fields, so callers can swap the merge logic; every constructor sets them through
        /// InitializeMergeActions.
        /// </summary>
        public Action<Dictionary<long, SportType>, bool> MergeSports;
        public Action<Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>>> MergeMains;
        public Action<Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>>> MergeExtras;
        List<DateTime> EventDatesCollection;
        #endregion
        #region Web socket stuff

        private const int WebSocketBufferSize = 100;
        private long WebSocketCurrentMessageCounter;
        private long LastProcessedMessageCounter;

        /// <summary>
        /// Zero when the buffer is empty, otherwise the smallest buffered counter; with counters 5,
        /// 7 and 6 the lower bound is 5 and the upper bound is 7.
        /// </summary>
        private long CounterLowerBound
        {
            get { return WebSocketBuffer.Count < 1 ? 0 : WebSocketBuffer.Min(m => m.WebSocketMessageArgs.Counter); }
        }

        private long CounterUpperBound
        {
            get { return WebSocketBuffer.Count < 1 ? 0 : WebSocketBuffer.Max(m => m.WebSocketMessageArgs.Counter); }
        }

        protected List<WebSocketMessageReceivedEventArgs> WebSocketBuffer;
        protected Dictionary<long, UnknownCoeffsBuffer> UnknownCoeffsBufferDictionary;

        public bool IsLive;

        public Task UnknownEventNamesProccessTask;

        /// <summary>
        /// Static, so the lock and the last request time are shared by all instances of this
        /// payload type.
        /// </summary>
        private static readonly SemaphoreSlim SnapshotRequestingLock = new SemaphoreSlim(1);
        private static DateTime? LastSnapshotRequested;

        public void ResetSocketState()
        {
            LastProcessedMessageCounter = 0;
            WebSocketCurrentMessageCounter = 0;
            WebSocketBuffer.Clear();
            UnknownCoeffsBufferDictionary.Clear();
        }

        /// <summary>
        /// Does nothing without a subscriber. A request within three seconds of the previous one is
        /// skipped; Math.Abs also skips requests when the clock moved back. A request exactly three
        /// seconds later is still skipped, since only a gap over three seconds passes.
        /// </summary>
        private void SocketDesync()
        {
            if ((GetChangesNeededEvent == null))
            {
                return;
            }

            try
            {
                if (LastSnapshotRequested != null)
                {
                    var diff = DateTime.Now - LastSnapshotRequested.Value;
                    if (!(Math.Abs(diff.TotalSeconds) > 3))
                    {
                        return;
                    }
                }

                // The time is stored before the handler runs, so a handler that throws still
                // counts toward the throttle.
                LastSnapshotRequested = DateTime.Now;
                GetChangesNeededEvent(HttpModifyDate);
            }
            catch (Exception e)
            {
                // Only the message is logged; the exception does not reach the caller.
                Logging.Error(e.Message);
            }
        }

        #endregion
        #region UnknownEvents

        private static readonly SemaphoreSlim _sl = new SemaphoreSlim(1);
        List<long> UnknownEventsIds = new List<long>();

        #endregion

        #region constructors

        /// <summary>
        /// Only this constructor sets IsLive; the other two leave it false.
        /// </summary>
        public SportTypePayloadCompletedEventArgs(bool IsLive, CallError error = null)
            : base(error)
        {
            // An empty handler keeps the event non-null, so UpdateEventDateCollection always
            // raises it.
            CollectionChangedEvent = delegate { };
            WebSocketBuffer = new List<WebSocketMessageReceivedEventArgs>(WebSocketBufferSize);
            UnknownCoeffsBufferDictionary = new Dictionary<long, UnknownCoeffsBuffer>();
            this.IsLive = IsLive;

            InitializeMergeActions();
        }

        public SportTypePayloadCompletedEventArgs(Dictionary<long, SportType> reply, List<long> deletedEvents, long ts, CallError error)
            :
            base(reply, deletedEvents, ts, error)
        {
            CollectionChangedEvent = delegate { };
            WebSocketBuffer = new List<WebSocketMessageReceivedEventArgs>(WebSocketBufferSize);
            UnknownCoeffsBufferDictionary = new Dictionary<long, UnknownCoeffsBuffer>();

            InitializeMergeActions();
        }

        public SportTypePayloadCompletedEventArgs(Dictionary<long, SportType> reply, long ts, CallError error)
            :
            base(reply, ts, error)
        {
            CollectionChangedEvent = delegate { };
            WebSocketBuffer = new List<WebSocketMessageReceivedEventArgs>(WebSocketBufferSize);
            UnknownCoeffsBufferDictionary = new Dictionary<long, UnknownCoeffsBuffer>();

            InitializeMergeActions();
        }



        #endregion
        /// <summary>
        /// With no new or modified items, the previous list is kept (null if never built) and the
        /// event still fires.
        /// </summary>
        public void UpdateEventDateCollection()
        {
            if (NewOrModifiedItems != null && NewOrModifiedItems.Count > 0)
            {
                // Flattens sport, championship and event to each event's calendar date, removes
                // duplicates and sorts; two events on one day and one on the day before give two
                // dates, the earlier first.
                EventDatesCollection = NewOrModifiedItems.Values.SelectMany(c => c.Championships.Values).SelectMany(c => c.Events.Values).Select(c => c.Timestamp.Date).Distinct().OrderBy(c => c).ToList();
            }

            if ((CollectionChangedEvent == null))
            {
                return;
            }
            CollectionChangedEvent(this, new DatesCollectionChangedEventArgs(EventDatesCollection));
        }

        #region NamesSync

        /// <summary>
        /// Fires every time event names are synced. Use full when there are multiple subscribers listening to this payload
        /// </summary>
        public static event SportTypePayloadCompletedEventArgs.NamesSynchronisedEventHandler NamesSynchronisedEvent;

        #endregion
        private void InitializeMergeActions()
        {
            MergeSports = MergeSportsDictionary;
            MergeMains = MergeMainsDictionary;
            MergeExtras = MergeExtrasDictionary;
        }
    }
}
