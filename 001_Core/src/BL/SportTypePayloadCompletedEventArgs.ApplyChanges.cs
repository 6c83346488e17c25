/*
 * Keeps the sport tree in NewOrModifiedItems in step with HTTP payloads and websocket messages.
 * ApplyChanges either replaces the tree with a snapshot or merges a payload into it and prunes
 * deleted events, then replays the buffered messages that are not older than the payload.
 * ApplyWebSocketChanges checks the message counter for a gap, buffers the message and replays the
 * buffer the same way. HttpModifyDate and LastProcessedMessageCounter decide which buffered
 * messages still apply. During updates, events without names are collected in UnknownEventsIds and
 * fetched by a background loop, and odds held in UnknownCoeffsBufferDictionary are merged in once
 * their event arrives.
 */
using System.Linq;
using Core.BL.Managers;
using Core.DL;

namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        static SportTypePayloadCompletedEventArgs()
        {
            // An empty delegate is assigned so that invoking NamesSynchronisedEvent never needs a
            // subscriber to be attached.
            NamesSynchronisedEvent = delegate
            { };
            // Each semaphore starts with one free slot, so it admits a single holder at a time.
            SnapshotRequestingLock = new System.Threading.SemaphoreSlim(1);
            _sl = new System.Threading.SemaphoreSlim(1);
        }

        /// <summary>
        /// Adds a received message to the replay buffer, dropping at most one entry per call.
        /// </summary>
        private void AddToWebSocketBuffer(BetsManager.WebSocketMessageReceivedEventArgs message)
        {
            int count = WebSocketBuffer.Count;
            int maxSize = WebSocketBufferSize;
            // Once the list holds more than WebSocketBufferSize entries, the oldest entry (index
            // 0) goes before the new one is appended.
            if (count > maxSize)
            {
                WebSocketBuffer.RemoveAt(0);
            }
            
            WebSocketBuffer.Add(message);
        }
        
        /// <summary>
        /// Replays buffered messages that pass IsUnprocessedMessage in counter order. Messages stay
        /// in the buffer, and the raised LastProcessedMessageCounter keeps them from being applied
        /// twice.
        /// </summary>
        private void ProcessWebSocketBuffer()
        {
            // The filter runs once before the loop, so the date and counter updates inside the
            // loop do not change which messages are applied. Example: with
            // LastProcessedMessageCounter 4 and HttpModifyDate 100, buffered counters 3, 5 and 6
            // with dates 90, 110 and 120 give 5 then 6, ending at counter 6 and date 120.
            System.Collections.Generic.List<BetsManager.WebSocketMessageReceivedEventArgs> messages = WebSocketBuffer.Where(IsUnprocessedMessage).OrderBy(m => m.WebSocketMessageArgs.Counter).ToList();
            if (messages.Count > 0)
            {
                foreach (BetsManager.WebSocketMessageReceivedEventArgs message in messages)
                {
                    if (message.Sports != null)
                    {
                        MergeSports.Invoke(message.Sports, true);
                    }
                    
                    if (message.Mains != null)
                    {
                        MergeMains.Invoke(message.Mains);
                    }
                    
                    if (message.Extras != null)
                    {
                        MergeExtras.Invoke(message.Extras);
                    }
                    
                    // Both marks move to the message just applied, so the next pass starts after
                    // it.
                    HttpModifyDate = message.WebSocketMessageArgs.ModifyDate;
                    
                    LastProcessedMessageCounter = message.WebSocketMessageArgs.Counter;
                }
            }
        }
        
        /// <summary>
        /// Returns the same instance, so the call can be chained.
        /// </summary>
        public SportTypePayloadCompletedEventArgs SetIsSnapshot(bool isSnapshot)
        {
            this.isSnapshot = isSnapshot;
            return this;
        }
        
        /// <summary>
        /// These three handlers pass their arguments unchanged to the matching dictionary merge,
        /// and their signatures match the MergeSports, MergeMains and MergeExtras invocations.
        /// </summary>
        private void OnMergeSports(System.Collections.Generic.Dictionary<long, SportType> sports, bool isUpdate)
        {
            MergeSportsDictionary(sports, isUpdate);
        }
        
        private void OnMergeMains(System.Collections.Generic.Dictionary<long, System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer>> mains)
        {
            MergeMainsDictionary(mains);
        }
        
        private void OnMergeExtras(System.Collections.Generic.Dictionary<long, System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer>> extras)
        {
            MergeExtrasDictionary(extras);
        }
        
        /// <summary>
        /// An event counts as known only when it has a name and its id is not waiting for a name
        /// fetch.
        /// </summary>
        private bool IsKnownEvent(SportEvent sportEvent)
        {
            return !string.IsNullOrEmpty(sportEvent.Name) && !UnknownEventsIds.Contains(sportEvent.Id);
        }
        
        /// <summary>
        /// Runs in the background and fetches names for the ids in UnknownEventsIds until the set
        /// is empty. On the sixth pass it gives up and clears the set.
        /// </summary>
        private void SynchroniseUnknownEvents()
        {
            int attempts = 0;
            while (UnknownEventsIds.Count > 0)
            {
                try
                {
                    attempts++;
                    // The finally block still sleeps on this return, so the loop makes five
                    // fetches at most and waits about 18 seconds in total.
                    if (attempts > 5)
                    {
                        UnknownEventsIds.Clear();
                        return;
                    }
                    
                    long[] eventIds;
                    // When IsLive is false, no fetch happens, so the loop only sleeps until the
                    // attempt limit clears the set.
                    if (IsLive)
                    {
                        eventIds = UnknownEventsIds.ToArray();
                        System.Threading.Tasks.Task<BetsManager.GetSportsCompletedEventArgs> task = BetsManager.GetLiveEventsTaskAsync(System.Threading.CancellationToken.None, eventIds, LanguageMapper.CurrentLanguage);
                        // Blocks this background thread until the fetch ends. A faulted task
                        // throws here and is logged by the catch below.
                        task.Wait();
                        var result = task.Result;
                        if (result.Error == null)
                        {
                            if (result.Reply != null)
                            {
                                // Only the ids that came back are removed. The ids still missing
                                // are asked for again on the next pass.
                                foreach (long eventId in result.Reply.Values.SelectMany(sportType => sportType.Championships.Values).SelectMany(championship => championship.Events.Values).Select(sportEvent => sportEvent.Id).ToList())
                                {
                                    UnknownEventsIds.Remove(eventId);
                                }
                            }
                            else
                            {
                                // A reply without data ends the loop because the set becomes
                                // empty.
                                UnknownEventsIds.Clear();
                            }
                            
                            if (NamesSynchronisedEvent != null)
                            {
                                NamesSynchronisedEvent.Invoke(result.Reply, this);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logging.Error(ex.Message);
                }
                finally
                {
                    // Waits three seconds after every pass, including a failed one, before the set
                    // is checked again.
                    System.Threading.Thread.Sleep(3000);
                }
            }
        }
        
        private bool HasUnknownCoeffs(SportEvent sportEvent)
        {
            return UnknownCoeffsBufferDictionary.ContainsKey(sportEvent.Id);
        }
        
        /// <summary>
        /// A message applies only if its modify date is not older than the last HTTP data and its
        /// counter is above the last one applied.
        /// </summary>
        private bool IsUnprocessedMessage(BetsManager.WebSocketMessageReceivedEventArgs message)
        {
            return message.WebSocketMessageArgs.ModifyDate >= HttpModifyDate && message.WebSocketMessageArgs.Counter > LastProcessedMessageCounter;
        }
        
        /// <summary>
        /// Contains no await, so it runs to completion on the caller's thread. The caller's
        /// releasePayload choice decides whether a collection is forced at the end.
        /// </summary>
        private async System.Threading.Tasks.Task MergePayloadAsync(BasePayloadCompletedEventArgs<SportType> payload, bool releasePayload)
        {
            try
            {
                try
                {
                    // Resetting the counter lets every buffered message at least as new as this
                    // payload be replayed on top of it.
                    LastProcessedMessageCounter = 0L;
                    if (payload.IsSnapshot)
                    {
                        // A snapshot takes over the payload's references outright and does not
                        // copy them.
                        DeletedEventsIds = payload.DeletedEventsIds;
                        Error = payload.Error;
                        isSnapshot = payload.IsSnapshot;
                        NewOrModifiedItems = payload.NewOrModifiedItems;
                    }
                    else
                    {
                        // The flag passed is false, so sports merged from a payload never add ids
                        // to UnknownEventsIds.
                        if (NewOrModifiedItems != null)
                        {
                            MergeSports.Invoke(payload.NewOrModifiedItems, false);
                        }
                        
                        // Pruning runs from events up to sports. Example: deleting the only event
                        // of a championship removes that championship, and then its sport if the
                        // sport had no other championship. The empty-championship and empty-sport
                        // passes check the whole tree, not only the branches that lost events.
                        if (payload.DeletedEventsIds != null && payload.DeletedEventsIds.Count > 0)
                        {
                            // ToList takes a copy before the removals, because removing from a
                            // dictionary while it is being enumerated throws.
                            foreach (SportEvent sportEvent in NewOrModifiedItems.Values.SelectMany(sportType => sportType.Championships.Values).SelectMany(championship => championship.Events.Values).Where(item => payload.DeletedEventsIds.Contains(item.Id)).ToList())
                            {
                                (sportEvent.Parent as Championship).Events.Remove(sportEvent.Id);
                            }
                            
                            foreach (Championship championship in NewOrModifiedItems.Values.SelectMany(sportType => sportType.Championships.Values).Where(item => item.Events.Count == 0).ToList())
                            {
                                (championship.Parent as SportType).Championships.Remove(championship.Id);
                            }
                            
                            foreach (SportType sportType in NewOrModifiedItems.Values.Where(item => item.Championships.Count == 0).ToList())
                            {
                                NewOrModifiedItems.Remove(sportType.Id);
                            }
                        }
                    }
                    
                    // The payload's date becomes the lower bound for replaying buffered messages.
                    HttpModifyDate = payload.HttpModifyDate;
                    ProcessWebSocketBuffer();
                }
                catch (System.Exception ex)
                {
                    // After any failure the socket state is reset and the modify date set to 0, so
                    // no buffered message is filtered out by date.
                    System.Console.WriteLine(ex.StackTrace);
                    ResetSocketState();
                    HttpModifyDate = 0L;
                }
            }
            finally
            {
                // Clearing the parameter only drops this method's own reference before the forced
                // collection.
                if (releasePayload)
                {
                    payload = null;
                    System.GC.Collect();
                }
            }
        }
        
        /// <summary>
        /// A snapshot replaces the held data and any other payload is merged into it; the buffered
        /// websocket messages that are not older than the payload are then applied on top.
        /// </summary>
        public override async System.Threading.Tasks.Task ApplyChanges(BasePayloadCompletedEventArgs<SportType> modifyInfo, bool GcCollect = false)
        {
            await MergePayloadAsync(modifyInfo, GcCollect);
        }
        
        /// <summary>
        /// Buffers the message and applies the buffered ones in counter order. A counter that
        /// skips the one after the highest received means a message was missed, so the changes
        /// since the last modify date are asked for.
        /// </summary>
        public override async System.Threading.Tasks.Task ApplyWebSocketChanges(BetsManager.WebSocketMessageReceivedEventArgs WebSocketMessage)
        {
            // Example: with the current counter at 10, a message numbered 12 shows that 11 was
            // missed, so a desync is raised and the current counter becomes 12. A late 9 raises
            // nothing and is still buffered.
            long counter = WebSocketMessage.WebSocketMessageArgs.Counter;
            // No gap is checked while the counter is 0, so the first message after a reset never
            // raises a desync.
            if (WebSocketCurrentMessageCounter > 0 && counter > WebSocketCurrentMessageCounter + 1)
            {
                SocketDesync();
            }
            
            if (counter > WebSocketCurrentMessageCounter)
            {
                WebSocketCurrentMessageCounter = counter;
            }
            
            AddToWebSocketBuffer(WebSocketMessage);
            ProcessWebSocketBuffer();
        }
        
        /// <summary>
        /// Merges sports into the held ones. A sport, championship or event not held yet is added;
        /// a held event is replaced by the incoming one, which takes over the held odds merged with
        /// its own (and the held name when it comes without one). Odds buffered for an event that
        /// was not known yet are merged in when it arrives. In an update (a websocket message), an
        /// event without a name has its name fetched in the background.
        /// </summary>
        private void MergeSportsDictionary(System.Collections.Generic.Dictionary<long, SportType> sports, bool isUpdate)
        {
            foreach (SportType sportType in sports.Values)
            {
                SportType heldSportType;
                // A held sport or championship keeps its own name and order. Incoming values are
                // used only when the item is created.
                if (!NewOrModifiedItems.TryGetValue(sportType.Id, out heldSportType))
                {
                    heldSportType = new SportType(sportType.Id, sportType.Name) { Order = sportType.Order };
                    NewOrModifiedItems.Add(heldSportType.Id, heldSportType);
                }
                
                foreach (Championship championship in sportType.Championships.Values)
                {
                    Championship heldChampionship;
                    if (!heldSportType.Championships.TryGetValue(championship.Id, out heldChampionship))
                    {
                        // The constructor adds the championship to the held sport.
                        heldChampionship = new Championship(championship.Id, championship.Name, heldSportType) { Order = championship.Order, IsLongTerm = championship.IsLongTerm };
                    }
                    
                    foreach (SportEvent sportEvent in championship.Events.Values)
                    {
                        SportEvent heldEvent;
                        // The incoming event replaces the held one, but it takes over the held
                        // coefficient containers after the incoming groups have been merged into
                        // them.
                        if (heldChampionship.Events.TryGetValue(sportEvent.Id, out heldEvent))
                        {
                            if (string.IsNullOrEmpty(sportEvent.Name))
                            {
                                sportEvent.Name = heldEvent.Name;
                            }
                            
                            UpdateCoeffGroupCounters(heldEvent.MainCoefficients, sportEvent.MainCoefficients);
                            UpdateCoeffGroupCounters(heldEvent.ExtraCoefficients, sportEvent.ExtraCoefficients);
                            sportEvent.MainCoefficients = heldEvent.MainCoefficients;
                            sportEvent.ExtraCoefficients = heldEvent.ExtraCoefficients;
                        }
                        
                        sportEvent.Parent = heldChampionship;
                        heldChampionship.Events[sportEvent.Id] = sportEvent;
                        
                        // Odds that arrived before their event are merged in once and then dropped
                        // from the buffer.
                        if (HasUnknownCoeffs(sportEvent))
                        {
                            UpdateCoeffGroupCounters(sportEvent.MainCoefficients, UnknownCoeffsBufferDictionary[sportEvent.Id].Mains);
                            UpdateCoeffGroupCounters(sportEvent.ExtraCoefficients, UnknownCoeffsBufferDictionary[sportEvent.Id].Extras);
                            UnknownCoeffsBufferDictionary.Remove(sportEvent.Id);
                        }
                        
                        // IsKnownEvent runs after a held name may have been copied in, so only
                        // events still without a name, or already listed, fail it. The Contains
                        // check keeps duplicate ids out.
                        if (isUpdate && !IsKnownEvent(sportEvent) && !UnknownEventsIds.Contains(sportEvent.Id))
                        {
                            UnknownEventsIds.Add(sportEvent.Id);
                        }
                    }
                }
            }
            
            // The background task's handle is kept in UnknownEventNamesProccessTask, and a new
            // task is started on each merge where the flag is set.
            if (NeedsUnknownEventNamesProcessing)
            {
                UnknownEventNamesProccessTask = System.Threading.Tasks.Task.Run(() => SynchroniseUnknownEvents());
            }
        }
        
        /// <summary>
        /// Asks the listeners for everything again. It follows a failed merge, which has cleared
        /// the modify date, so GetChangesNeededEvent carries 0.
        /// </summary>
        private void RequestFullUpdate()
        {
            SocketDesync();
        }
        
        /// <summary>
        /// Holds main and extra odds for an event id that is not in the tree yet, until
        /// MergeSportsDictionary merges them in.
        /// </summary>
        protected class UnknownCoeffsBuffer
        {
            private System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> mains;
            private System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> extras;
            public System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Mains
            {
                get
                {
                    return mains;
                }
            
                set
                {
                    mains = value;
                }
            }
            
            public System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Extras
            {
                get
                {
                    return extras;
                }
            
                set
                {
                    extras = value;
                }
            }
            
            public UnknownCoeffsBuffer(System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Mains, System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Extras)
            {
                // Null arguments become empty dictionaries, so the merge can pass Mains and Extras
                // on without checking for null.
                this.Mains = Mains != null ? Mains : new System.Collections.Generic.Dictionary<long, BL.SportEvent.GroupsContainer>();
                this.Extras = Extras != null ? Extras : new System.Collections.Generic.Dictionary<long, BL.SportEvent.GroupsContainer>();
            }
        }
    }
}
