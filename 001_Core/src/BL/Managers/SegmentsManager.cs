using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;

namespace Core.BL.Managers
{
    /// <summary>
    /// The active user segment, which sections it allows, and its sync with the server.
    /// </summary>
    public static class SegmentsManager
    {
        public enum AllowedSections
        {
            /// <summary>
            /// Members are matched against a segment's Sections by ToString(), so renaming one
            /// changes the string looked for.
            /// </summary>
            Toto
        }

        public class SyncronizeSegmentsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public SyncronizeSegmentsCompletedEventArgs(List<Segment> segments, string description, CallError error)
                : base(error)
            {
                this.Segments = segments;
                this.Description = description;
            }

            public List<Segment> Segments { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// The segment change event. Its subscribers take either the previous segment alone, or
        /// the sender, the new segment and the previous one; += and -= accept both shapes.
        /// </summary>
        public sealed class SegmentChangedEvent
        {
            /// <summary>
            /// The two handler shapes are kept apart, and removing one shape never touches the
            /// other.
            /// </summary>
            private Action<Segment> oldSegmentHandlers;
            private Action<object, Segment, Segment> fullHandlers;

            public static SegmentChangedEvent operator +(SegmentChangedEvent e, Action<Segment> handler)
            {
                e.oldSegmentHandlers += handler;
                return e;
            }

            public static SegmentChangedEvent operator +(SegmentChangedEvent e, Action<object, Segment, Segment> handler)
            {
                e.fullHandlers += handler;
                return e;
            }

            public static SegmentChangedEvent operator -(SegmentChangedEvent e, Action<Segment> handler)
            {
                e.oldSegmentHandlers -= handler;
                return e;
            }

            public static SegmentChangedEvent operator -(SegmentChangedEvent e, Action<object, Segment, Segment> handler)
            {
                e.fullHandlers -= handler;
                return e;
            }

            internal void Raise(Segment oldSegment, Segment newSegment)
            {
                // Each delegate is read into a local before the null check, so a concurrent -=
                // cannot empty it between the check and the call.
                var full = fullHandlers;
                if (full != null)
                    full(null, newSegment, oldSegment);
                var old = oldSegmentHandlers;
                if (old != null)
                    old(oldSegment);
            }
        }

        private static SegmentChangedEvent activeSegmentChangedEvent = new SegmentChangedEvent();

        /// <summary>
        /// The setter swaps the whole event, which drops every handler attached to the old
        /// instance.
        /// </summary>
        public static SegmentChangedEvent ActiveSegmentChangedEvent
        {
            get { return activeSegmentChangedEvent; }
            set { activeSegmentChangedEvent = value; }
        }

        /// <summary>Id 0 means no segment.</summary>
        public static Segment ActiveSegment { get; private set; } = new Segment { Id = 0, Sections = new List<string>() };

        static SegmentsManager()
        {
            // Runs once, on first use of this class. The handler is never removed, and each
            // re-select request resyncs in the current language.
            BaseSource.ReSelectSegmentNeedeEvent += async (sender, args) =>
                await SyncronizeSegmentsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
        }

        public static bool IsSectionAllowed(AllowedSections section)
        {
            // Read once, so a sync that replaces ActiveSegment mid-call cannot mix two segments.
            var segment = ActiveSegment;
            return segment.Sections != null && segment.Sections.Contains(section.ToString());
        }

        /// <summary>
        /// Fetches the segments; the first one becomes the active segment, and a change of its
        /// id raises ActiveSegmentChangedEvent.
        /// </summary>
        public static async Task<SyncronizeSegmentsCompletedEventArgs> SyncronizeSegmentsTaskAsync(CancellationToken token, string langIso3)
        {
            var result = await Core.DAL.SegmentsManager.SyncronizeSegmentsTaskAsync(token, langIso3);
            // On an error, a null list or an empty list, the active segment stays as it was; the
            // result is returned either way.
            if (result.Error == null && result.Segments != null && result.Segments.Count > 0)
            {
                var oldSegment = ActiveSegment;
                ActiveSegment = result.Segments.First();
                // Compared by id: a new Segment with the same id replaces the old one without
                // raising the event.
                if (oldSegment.Id != ActiveSegment.Id)
                    activeSegmentChangedEvent.Raise(oldSegment, ActiveSegment);
            }
            return result;
        }
    }
}
