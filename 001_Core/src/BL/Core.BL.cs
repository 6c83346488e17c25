using System.Linq;
using Core.BL.Managers;
using Core.DL;

namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        static SportTypePayloadCompletedEventArgs()
        {
            // An empty delegate is assigned so that invoking mg never needs a subscriber to be
            // attached.
            mg = delegate
            { };
            // Both semaphores have a count of one, so each admits a single holder at a time.
            SnapshotRequestingLock = new System.Threading.SemaphoreSlim(1);
            _sl = new System.Threading.SemaphoreSlim(1);
        }

        private void AddToWebSocketBuffer(BetsManager.WebSocketMessageReceivedEventArgs message)
        {
            int count = WebSocketBuffer.Count;
            int maxSize = WebSocketBufferSize;
            if (count > maxSize)
            {
                WebSocketBuffer.RemoveAt(0);
            }
            
            WebSocketBuffer.Add(message);
        }
        
        private void ProcessWebSocketBuffer()
        {
            // Messages are applied in ascending counter order, whatever order they arrived in, so
            // a later update always overwrites an earlier one.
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
                    
                    // The date and counter advance after each message. If a later merge throws,
                    // the messages already applied are not replayed on the next pass.
                    HttpModifyDate = message.WebSocketMessageArgs.ModifyDate;
                    
                    LastProcessedMessageCounter = message.WebSocketMessageArgs.Counter;
                }
            }
        }
        
        /// <summary>
        /// Returns this so the call can be chained.
        /// </summary>
        public SportTypePayloadCompletedEventArgs SetIsSnapshot(bool isSnapshot)
        {
            this.isSnapshot = isSnapshot;
            return this;
        }
        
        private void OnMergeSports(System.Collections.Generic.Dictionary<long, SportType> sports, bool isUpdate)
        {
            c(sports, isUpdate);
        }
        
        private void OnMergeMains(System.Collections.Generic.Dictionary<long, System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer>> mains)
        {
            d(mains);
        }
        
        private void OnMergeExtras(System.Collections.Generic.Dictionary<long, System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer>> extras)
        {
            this.e(extras);
        }
        
        private bool IsKnownEvent(SportEvent sportEvent)
        {
            // An event counts as unknown if it has no name or if its id is still waiting to be
            // fetched.
            return !string.IsNullOrEmpty(sportEvent.Name) && !UnknownEventsIds.Contains(sportEvent.Id);
        }
        
        private void SynchroniseUnknownEvents()
        {
            // This runs at most five fetch attempts, 3 s apart, so the calling thread can block
            // for about 15 s. Ids that are still unresolved after that are discarded.
            int attempts = 0;
            while (UnknownEventsIds.Count > 0)
            {
                try
                {
                    attempts++;
                    if (attempts > 5)
                    {
                        UnknownEventsIds.Clear();
                        return;
                    }
                    
                    long[] eventIds;
                    if (IsLive)
                    {
                        eventIds = UnknownEventsIds.ToArray();
                        System.Threading.Tasks.Task<BetsManager.GetSportsCompletedEventArgs> task = BetsManager.GetLiveEventsTaskAsync(System.Threading.CancellationToken.None, eventIds, LanguageMapper.CurrentLanguage);
                        // This blocks synchronously on the async fetch, so it must not be called
                        // from the UI thread.
                        task.Wait();
                        var result = task.Result;
                        if (result.Error == null)
                        {
                            if (result.Reply != null)
                            {
                                // Only the ids the server returned are removed from the set. Ids
                                // it did not return stay and are retried on the next pass.
                                foreach (long eventId in result.Reply.Values.SelectMany(sportType => sportType.Championships.Values).SelectMany(championship => championship.Events.Values).Select(sportEvent => sportEvent.Id).ToList())
                                {
                                    UnknownEventsIds.Remove(eventId);
                                }
                            }
                            else
                            {
                                // A reply with no error and no data is treated as a final answer,
                                // and all pending ids are dropped.
                                UnknownEventsIds.Clear();
                            }
                            
                            if (mg != null)
                            {
                                mg.Invoke(result.Reply, this);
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
                    // The pause runs after every attempt, including failed ones and the final
                    // successful one.
                    System.Threading.Thread.Sleep(3000);
                }
            }
        }
        
        private bool HasUnknownCoeffs(SportEvent sportEvent)
        {
            return UnknownCoeffsBufferDictionary.ContainsKey(sportEvent.Id);
        }
        
        private bool IsUnprocessedMessage(BetsManager.WebSocketMessageReceivedEventArgs message)
        {
            // A buffered message is replayed only if it is no older than the last HTTP modify date
            // and its counter is above the last one applied. Because the counter check is strict,
            // a duplicate counter is applied once.
            return message.WebSocketMessageArgs.ModifyDate >= HttpModifyDate && message.WebSocketMessageArgs.Counter > LastProcessedMessageCounter;
        }
        
        private async System.Threading.Tasks.Task MergePayloadAsync(BasePayloadCompletedEventArgs<SportType> payload, bool releasePayload)
        {
            try
            {
                try
                {
                    // The counter is reset before each payload merge, so every buffered message
                    // newer than the payload's date is eligible to be replayed again.
                    LastProcessedMessageCounter = 0L;
                    // A snapshot replaces the held data outright. Any other payload is merged into
                    // the data already held.
                    if (payload.IsSnapshot)
                    {
                        DeletedEventsIds = payload.DeletedEventsIds;
                        Error = payload.Error;
                        isSnapshot = payload.IsSnapshot;
                        NewOrModifiedItems = payload.NewOrModifiedItems;
                    }
                    else
                    {
                        if (NewOrModifiedItems != null)
                        {
                            MergeSports.Invoke(payload.NewOrModifiedItems, false);
                        }
                        
                        // Deleted events are removed first, then championships left with no
                        // events, then sport types left with no championships. Each pass depends
                        // on the one before it emptying the groups.
                        if (payload.DeletedEventsIds != null && payload.DeletedEventsIds.Count > 0)
                        {
                            // The matches are copied into a list before removal, because removing
                            // from a dictionary while enumerating it throws.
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
                    
                    // The payload's modify date must be set before the buffer is replayed.
                    // Otherwise socket messages older than this payload would be applied on top of
                    // it.
                    HttpModifyDate = payload.HttpModifyDate;
                    ProcessWebSocketBuffer();
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.StackTrace);
                    // On any failure the socket state is reset and the modify date is zeroed, so
                    // that the next HTTP payload is not filtered out as stale.
                    ResetSocketState();
                    HttpModifyDate = 0L;
                }
            }
            finally
            {
                // The local reference is dropped and a full collection is forced. This is only
                // useful when the caller holds no other reference to the payload.
                if (releasePayload)
                {
                    payload = null;
                    System.GC.Collect();
                }
            }
        }
        
        protected class UnknownCoeffsBuffer
        {
            private System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> a;
            private System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> b;
            public System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Mains
            {
                get
                {
                    return a;
                }
            
                set
                {
                    a = value;
                }
            }
            
            public System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Extras
            {
                get
                {
                    return b;
                }
            
                set
                {
                    b = value;
                }
            }
            
            public UnknownCoeffsBuffer(System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Mains, System.Collections.Generic.Dictionary<long, SportEvent.GroupsContainer> Extras)
            {
                // A null argument becomes an empty dictionary, so Mains and Extras are never null
                // after construction.
                this.Mains = Mains != null ? Mains : new System.Collections.Generic.Dictionary<long, BL.SportEvent.GroupsContainer>();
                this.Extras = Extras != null ? Extras : new System.Collections.Generic.Dictionary<long, BL.SportEvent.GroupsContainer>();
            }
        }
    }
}
