using System;
using System.Collections.Generic;

namespace Core.BL
{
    [Serializable]
    public class SportEvent
    {
        /// <summary>
        /// The event joins its championship's Events unless one with its id is there. Name is the
        /// two teams joined by " - ", or the one that is given.
        /// </summary>
        public SportEvent(long id, string home, string away, Championship parent)
        {
            this.Id = id;
            this.Home = home;
            this.Away = away;
            // "A" and "B" give "A - B"; an empty home gives "B"; if both are empty, Name takes
            // away's value.
            this.Name = string.IsNullOrEmpty(home) ? away : string.IsNullOrEmpty(away) ? home : home + " - " + away;
            this.Parent = parent;
            // The collections start empty, so callers can add to them without null checks.
            this.MainCoefficients = new Dictionary<long, GroupsContainer>();
            this.ExtraCoefficients = new Dictionary<long, GroupsContainer>();
            this.ExtraScores = new List<ExtraScore>();
            // The constructor registers the event in parent.Events. A later event with the same id
            // stays out, so the first one registered is the one held there.
            if (parent != null && !parent.Events.ContainsKey(id))
                parent.Events.Add(id, this);
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public string Home { get; set; }
        public string Away { get; set; }
        public Championship Parent { get; set; }

        /// <summary>A score that changes records when it did, so a screen can flash it.</summary>
        public string Score
        {
            get { return score; }
            // The first assignment, from null, sets no date. Only a later, different value stamps
            // local time: null to "1:0" stamps nothing, while "1:0" to "2:0" stamps.
            set { if (score != null && score != value) ScoreModifyDate = DateTime.Now; score = value; }
        }
        private string score;
        public DateTime ScoreModifyDate { get; set; }

        public string AdditionalScore
        {
            get { return additionalScore; }
            // Same rule as Score: the first value sets no date.
            set { if (additionalScore != null && additionalScore != value) AdditionalScoreModifyDate = DateTime.Now; additionalScore = value; }
        }
        private string additionalScore;
        public DateTime AdditionalScoreModifyDate { get; set; }

        public string IntermediateScores
        {
            get { return intermediateScores; }
            // Same rule as Score: the first value sets no date.
            set { if (intermediateScores != null && intermediateScores != value) IntermediateScoresModifyDate = DateTime.Now; intermediateScores = value; }
        }
        private string intermediateScores;
        public DateTime IntermediateScoresModifyDate { get; set; }

        public string Comment { get; set; }
        public string TvChannel { get; set; }
        public string StatLink { get; set; }
        public string TimeName { get; set; }
        public long AdditionalTime { get; set; }
        public long CurrentMinute { get; set; }
        public long Number { get; set; }
        public long Order { get; set; }
        public long ExtrasCount { get; set; }
        public long BeginTimeUnixtimestamp { get; set; }
        public long StartDate { get; set; }
        public long HomeTeamId { get; set; }
        public long AwayTeamId { get; set; }
        public long? GameId { get; set; }
        public long? ShowVideo { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime StartTimeStamp { get; set; }
        /// <summary>
        /// Read-only alias of BeginTime; it has no value of its own.
        /// </summary>
        public DateTime Timestamp { get { return BeginTime; } }
        public bool IsDeleted { get; set; }
        public bool IsExistsInOfflineEvents { get; set; }
        public bool IsOdinarsOnly { get; set; }
        public bool IsOnline { get; set; }
        public bool IsTest { get; set; }
        /// <summary>
        /// Nothing here keeps isFinished in step with Status.
        /// </summary>
        public bool isFinished { get; set; }
        public EventBettingStatus BettingStatus { get; set; }
        public CurrentGivesStatusEnum CurrentGivesStatus { get; set; }
        public TimeTypesEnum TimeType { get; set; }
        public EventStatus Status { get; set; }
        public Dictionary<long, GroupsContainer> MainCoefficients { get; set; }
        public Dictionary<long, GroupsContainer> ExtraCoefficients { get; set; }
        public List<ExtraScore> ExtraScores { get; set; }

        /// <summary>
        /// Keep the numbers of these enums: serialised events store the numeric value.
        /// </summary>
        public enum EventBettingStatus
        {
            Normal = 0,
            TemporaryBlocked = 1,
            Blocked = 2,
            Closed = 3,
            WaitingForResult = 4,
            CheckingResults = 5,
            FinishedOrCanceledEvent = 6
        }

        public enum CurrentGivesStatusEnum
        {
            None = 0,
            Home = 1,
            Away = 2,
            Sergving = 3,
            Receiving = 4
        }

        public enum TimeTypesEnum
        {
            None = 0,
            BeginTime = 1,
            CurrentMinute = 2,
            MinuteInMinute = 3
        }

        public enum EventStatus
        {
            NotStarted = 0,
            Running = 1,
            Paused = 2,
            Finished = 3
        }

        /// <summary>
        /// One market of an event: its rows of outcomes, in the visual groups it belongs to.
        /// </summary>
        [Serializable]
        public class GroupsContainer
        {
            public GroupsContainer(long id, string name, long subTypeId, SportEvent parent)
            {
                this.Id = id;
                this.Name = name;
                // subTypeId is stored under the name SubEvId.
                this.SubEvId = subTypeId;
                this.Parent = parent;
                // Rows and VisualGroupIdsList start empty, so callers can add without null checks.
                this.Rows = new Dictionary<string, GroupsRow>();
                this.VisualGroupIdsList = new List<long>();
            }

            public long Id { get; set; }
            public string Name { get; set; }
            public bool IsTabular { get; set; }
            public int LocalOrder { get; set; }
            public int LocalOrder2 { get; set; }
            public long Order { get; set; }
            public long PriorityOrder { get; set; }
            public long SportId { get; set; }
            public long SubEvId { get; set; }
            public List<long> VisualGroupIdsList { get; set; }
            public SportEvent Parent { get; set; }
            public Dictionary<string, GroupsRow> Rows { get; set; }
        }

        /// <summary>
        /// One row of a market: its bets groups, each holding the coefficients.
        /// </summary>
        [Serializable]
        public class GroupsRow
        {
            public GroupsRow(string id, string name, long groupId, long totalNumber, long? displayPriority, GroupsContainer parent)
            {
                this.Id = id;
                this.Name = name;
                this.GroupId = groupId;
                this.TotalNumber = totalNumber;
                this.DisplayPriority = displayPriority;
                this.Parent = parent;
                this.Groups = new Dictionary<string, BetsGroup>();
                // Created is local time at construction and is never changed here.
                this.Created = DateTime.Now;
            }

            public string Id { get; set; }
            public string Name { get; set; }
            public long GroupId { get; set; }
            public long TotalNumber { get; set; }
            public long? DisplayPriority { get; set; }
            public GroupsContainer Parent { get; set; }
            public Dictionary<string, BetsGroup> Groups { get; set; }
            public int LocalOrder { get; set; }
            public DateTime Created { get; set; }
            public double P1Odd { get; set; }
            public double P2Odd { get; set; }
        }
    }
}
