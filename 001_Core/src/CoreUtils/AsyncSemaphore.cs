/*
 * Lets a limited number of callers proceed without blocking threads: WaitAsync takes a free unit
 * or queues a pending task, and Release completes the oldest queued task or else returns a unit.
 * Both run under the queue's lock, so units stay free only while nobody waits.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.CoreUtils
{
    /// <summary>
    ///     http://stackoverflow.com/a/18766131
    /// </summary>
    public class AsyncSemaphore
    {
        /// <summary>
        /// One finished task shared by every call that finds a free unit.
        /// </summary>
        private readonly static Task s_completed = Task.FromResult(true);
        private readonly Queue<TaskCompletionSource<bool>> m_waiters = new Queue<TaskCompletionSource<bool>>();
        private int m_currentCount;

        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0)
            {
                throw new System.ArgumentOutOfRangeException("initialCount");
            }
            m_currentCount = initialCount;
        }       

        public Task WaitAsync()
        {
            lock (m_waiters)
            {
                if (m_currentCount > 0)
                {
                    --m_currentCount;
                    return s_completed;
                }
                else
                {
                    var waiter = new TaskCompletionSource<bool>();
                    m_waiters.Enqueue(waiter);
                    return waiter.Task;
                }
            }
        }

        public void Release()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (m_waiters)
            {
                if (m_waiters.Count > 0)
                {
                    toRelease = m_waiters.Dequeue();
                }
                else
                {
                    ++m_currentCount;
                }
            }
            // Completing outside the lock keeps a waiter's inline continuation from running while
            // the lock is held.
            if (toRelease != null)
                toRelease.SetResult(true);
        }
    }
}
