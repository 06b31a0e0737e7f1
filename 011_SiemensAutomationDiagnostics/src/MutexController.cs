using System;
using System.Threading;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// The class represents a wrapper class to handle access to mutex obijects.
    /// </summary>
    internal class MutexController : IDisposable
    {
        /// <summary>
        /// Represents main mutex object.
        /// </summary>
        private readonly Mutex m_Mutex;

        /// <summary>
        /// Initializes a new instance of the <see cref="MutexController"/> class.
        /// </summary>
        /// <param name="guid">The guid used as the name of the mutex.</param>
        public MutexController(Guid guid)
        {
            // The lock is created unowned and named by the guid, so every process using the same
            // guid shares one system-wide lock.
            m_Mutex = new Mutex(false, guid.ToString());
        }

        /// <summary>
        /// Blocks the current thread until the current WaitHandle receives a signal.
        /// </summary>
        public void Waitone()
        {
            m_Mutex.WaitOne();
        }

        /// <summary>
        /// Represents the releasing of mutex object if current thread calls upon.
        /// </summary>
        public void Dispose()
        {
            // Releasing throws unless the calling thread holds the lock, so dispose only after a
            // successful Waitone on the same thread.
            m_Mutex.ReleaseMutex();
            m_Mutex.Dispose();
        }
    }
}
