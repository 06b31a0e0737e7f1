using System;

namespace Siemens.Automation.Multiuser.Server.Common.Lifetime
{
    /// <summary>
    /// The machine-wide mutex a server holds for its whole run, so that a second instance waits
    /// until the first one has ended.
    /// </summary>
    public static class Lifecycle
    {
        public static readonly string DefaultMutexName = "Global\\" + ProductInfo.ServiceName + "_LIFECYCLE";

        /// <summary>
        /// Blocks until the named mutex is held; disposing the result releases it.
        /// </summary>
        public static IDisposable Acquire(string mutexName)
        {
            var mutex = ThreadSafeMutex.Acquire(mutexName);
            mutex.WaitForAcquired(System.Threading.Timeout.InfiniteTimeSpan);
            return new Releaser(mutex);
        }

        private sealed class Releaser : IDisposable
        {
            private ThreadSafeMutex m_Mutex;

            public Releaser(ThreadSafeMutex mutex)
            {
                m_Mutex = mutex;
            }

            public void Dispose()
            {
                if (m_Mutex == null)
                {
                    return;
                }
                m_Mutex.Release();
                m_Mutex.Dispose();
                m_Mutex = null;
            }
        }
    }
}
