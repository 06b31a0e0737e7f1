using System;
using System.IO;
using System.Threading;

namespace Siemens.Automation.Multiuser.Server.Common.Lifetime
{
    /// <summary>
    /// A machine-wide named mutex that any thread of its owner may release (a Windows mutex may
    /// only be released by the thread that acquired it). The parent holds it while its child
    /// process runs; the child waits for it (MutexHelper) and stops when it is released. It is
    /// built on NamedLockFile, so it also works between processes under Mono.
    /// </summary>
    public sealed class ThreadSafeMutex : IDisposable
    {
        private readonly string m_Name;
        private readonly ManualResetEvent m_Acquired = new ManualResetEvent(false);
        private readonly object m_Sync = new object();
        private FileStream m_Lock;
        private bool m_Disposed;

        private ThreadSafeMutex(string name)
        {
            m_Name = name;
        }

        public string Name => m_Name;

        /// <summary>
        /// Starts acquiring the mutex and returns at once; WaitForAcquired tells when it is held.
        /// </summary>
        public static ThreadSafeMutex Acquire(string name)
        {
            var mutex = new ThreadSafeMutex(name);
            NamedLockFile.TryDelete(NamedLockFile.GetPath(name, NamedLockFile.ReleasedExtension));
            var thread = new Thread(mutex.AcquireLoop) { IsBackground = true, Name = "ThreadSafeMutex " + name };
            thread.Start();
            return mutex;
        }

        public bool WaitForAcquired(TimeSpan timeout)
        {
            return m_Acquired.WaitOne(timeout);
        }

        /// <summary>
        /// Gives the mutex up on purpose; a waiting child sees a regular release.
        /// </summary>
        public void Release()
        {
            lock (m_Sync)
            {
                if (m_Lock == null)
                {
                    throw new InvalidOperationException($"Mutex [{m_Name}] is not held.");
                }
                File.WriteAllText(NamedLockFile.GetPath(m_Name, NamedLockFile.ReleasedExtension), string.Empty);
                NamedLockFile.Unlock(m_Lock);
                m_Lock = null;
            }
        }

        /// <summary>
        /// A mutex still held is dropped without a release, so a waiting child sees it as
        /// abandoned (like a Windows mutex whose owning thread ends).
        /// </summary>
        public void Dispose()
        {
            lock (m_Sync)
            {
                m_Disposed = true;
                if (m_Lock != null)
                {
                    NamedLockFile.Unlock(m_Lock);
                    m_Lock = null;
                }
            }
        }

        private void AcquireLoop()
        {
            while (true)
            {
                lock (m_Sync)
                {
                    if (m_Disposed)
                    {
                        return;
                    }
                    m_Lock = NamedLockFile.TryLock(m_Name);
                    if (m_Lock != null)
                    {
                        m_Acquired.Set();
                        return;
                    }
                }
                Thread.Sleep(NamedLockFile.PollInterval);
            }
        }
    }
}
