using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Siemens.Automation.Tests.ViewModels
{
    /// <summary>
    /// A UI-thread-like context for the tests: Post queues the work, and the test thread runs it
    /// with <see cref="RunOne"/>, as a dispatcher would.
    /// </summary>
    internal sealed class QueueSynchronizationContext : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();
        private readonly SynchronizationContext m_Previous = Current;

        public QueueSynchronizationContext()
        {
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            m_Queue.Add(() => d(state));
        }

        /// <summary>
        /// Runs the next posted item on the calling thread; false when none came within 10 s.
        /// </summary>
        public bool RunOne()
        {
            Action action;
            if (!m_Queue.TryTake(out action, TimeSpan.FromSeconds(10)))
            {
                return false;
            }
            action();
            return true;
        }

        public void Dispose()
        {
            SetSynchronizationContext(m_Previous);
        }
    }
}
