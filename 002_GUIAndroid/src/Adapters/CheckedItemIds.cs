using System.Collections.Generic;
using System.Linq;
using Android.Widget;

namespace GUIAndroid.Adapters
{
    /// <summary>
    /// The ids a list's check boxes have checked, kept apart from the list's data so they survive
    /// a change of data, including ids the data no longer holds.
    /// </summary>
    public class CheckedItemIds
    {
        private readonly List<long> ids;

        public CheckedItemIds(IEnumerable<long> ids = null)
        {
            this.ids = ids == null ? new List<long>() : ids.ToList();
        }

        public long[] ToArray()
        {
            return ids.ToArray();
        }

        public bool Contains(long id)
        {
            return ids.Contains(id);
        }

        /// <summary>
        /// Replaces the checked ids; null checks nothing.
        /// </summary>
        public void Set(long[] newIds)
        {
            ids.Clear();
            if (newIds != null)
                ids.AddRange(newIds.Distinct());
        }

        /// <summary>
        /// Checks these ids too.
        /// </summary>
        public void Add(IEnumerable<long> newIds)
        {
            ids.AddRange(newIds.Distinct().Where(id => !ids.Contains(id)).ToList());
        }

        public void Clear()
        {
            ids.Clear();
        }

        /// <summary>
        /// Shows on a row's check box whether the id is checked, and tags the box with it for
        /// Follow, because a reused row shows another item.
        /// </summary>
        public void Show(CompoundButton check, long id)
        {
            check.Tag = id;
            check.Checked = ids.Contains(id);
        }

        /// <summary>
        /// Follows a check box the user clicked; its Tag holds the row's id.
        /// </summary>
        public void Follow(CompoundButton check)
        {
            long id = (long)check.Tag;

            if (check.Checked)
            {
                if (!ids.Contains(id))
                    ids.Add(id);
            }
            else
            {
                ids.Remove(id);
            }
        }
    }
}
