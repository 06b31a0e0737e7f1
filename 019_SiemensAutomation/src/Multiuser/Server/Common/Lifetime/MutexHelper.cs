using System.IO;
using System.Threading;

namespace Siemens.Automation.Multiuser.Server.Common.Lifetime
{
    public static class MutexHelper
    {
        /// <summary>
        /// Opens the parent's lifetime mutex (a ThreadSafeMutex of the same name) for waiting. The
        /// returned local mutex is held by a watcher thread for as long as the parent holds the
        /// named one: waiting on it returns once the parent released it, and throws
        /// AbandonedMutexException once the parent dropped it without a release (or ended).
        /// Returns whether the named mutex was held by someone when it was opened; if not, the
        /// wait returns at once, as it would for a Windows mutex nobody owns.
        /// </summary>
        public static bool AccuireOrOpen(string name, out Mutex mutex)
        {
            Mutex local = null;
            bool held = false;
            var ready = new ManualResetEvent(false);
            var watcher = new Thread(() =>
            {
                local = new Mutex(true);
                FileStream lockFile = NamedLockFile.TryLock(name);
                held = lockFile == null;
                ready.Set();
                while (lockFile == null)
                {
                    Thread.Sleep(NamedLockFile.PollInterval);
                    lockFile = NamedLockFile.TryLock(name);
                }

                var releasedMarker = NamedLockFile.GetPath(name, NamedLockFile.ReleasedExtension);
                bool released = !held || File.Exists(releasedMarker);
                NamedLockFile.Unlock(lockFile);
                NamedLockFile.TryDelete(releasedMarker);
                NamedLockFile.TryDelete(NamedLockFile.GetPath(name, NamedLockFile.LockExtension));
                if (released)
                {
                    local.ReleaseMutex();
                }
                // Otherwise the thread ends owning the local mutex, which abandons it.
            })
            { IsBackground = true, Name = "MutexHelper " + name };
            watcher.Start();
            ready.WaitOne();
            ready.Dispose();
            mutex = local;
            return held;
        }
    }
}
