namespace Siemens.Automation.Utilities.ApplicationConfiguration {

    using System.Threading;
    using System;

    /// <summary>
    /// One process-wide reader/writer lock; dispose the returned object in a using block on the
    /// thread that entered.
    /// </summary>
    internal static class Lock {

        private sealed class ExitReaderLock : IDisposable {

            public void Dispose() {
                s_ReaderWriterLock.ExitReadLock();
            }
        }

        private sealed class ExitWriterLock : IDisposable {

            public void Dispose() {
                s_ReaderWriterLock.ExitWriteLock();
            }
        }

        private static readonly ReaderWriterLockSlim s_ReaderWriterLock = 
            new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        // We expose singletons instead of newly created objects because
        // this functionality does not allow for instances due to the singleton ReaderWriterLockSlim object.
        // Instances may shoot in the leg; singletons cannot.
        private static readonly IDisposable s_ExitReadLock = new ExitReaderLock();

        /// <summary>
        /// Shared objects: every Dispose exits one lock level, so dispose exactly once per ReadLock
        /// or WriteLock call.
        /// </summary>
        private static readonly IDisposable s_ExitWriteLock = new ExitWriterLock(); 
        
        internal static IDisposable ReadLock() {
            s_ReaderWriterLock.EnterReadLock();
            return s_ExitReadLock;
        }

        internal static IDisposable WriteLock() {
            s_ReaderWriterLock.EnterWriteLock();
            return s_ExitWriteLock;
        }
    }
}
