using System;
using System.IO;
using System.Threading;

namespace Siemens.Automation.Multiuser.Server.Common.Lifetime
{
    /// <summary>
    /// Stands in for a machine-wide named manual-reset EventWaitHandle, which Mono does not share
    /// between processes; it is built on NamedLockFile. The parent creates the event under a name
    /// and waits on it; the child opens it by that name (TryOpenExisting), sets it and disposes
    /// it, which passes the signal to the parent.
    /// </summary>
    public sealed class CrossProcessEvent : EventWaitHandle
    {
        private readonly string m_EventFile;
        private readonly string m_SetFile;
        private readonly bool m_IsCreator;
        private readonly Timer m_Poll;

        /// <summary>
        /// Creates the named event, not set.
        /// </summary>
        public CrossProcessEvent(string name)
            : this(name, isCreator: true)
        {
        }

        private CrossProcessEvent(string name, bool isCreator)
            : base(false, EventResetMode.ManualReset)
        {
            m_EventFile = NamedLockFile.GetPath(name, NamedLockFile.EventExtension);
            m_SetFile = NamedLockFile.GetPath(name, NamedLockFile.SetExtension);
            m_IsCreator = isCreator;
            if (isCreator)
            {
                NamedLockFile.TryDelete(m_SetFile);
                File.WriteAllText(m_EventFile, string.Empty);
                m_Poll = new Timer(_ => Poll(), null, NamedLockFile.PollInterval, NamedLockFile.PollInterval);
            }
        }

        /// <summary>
        /// Opens an event that another process created under this name. Setting the opened event
        /// reaches the creator when the opened event is disposed.
        /// </summary>
        public static bool TryOpenExisting(string name, out EventWaitHandle result)
        {
            if (!File.Exists(NamedLockFile.GetPath(name, NamedLockFile.EventExtension)))
            {
                result = null;
                return false;
            }
            result = new CrossProcessEvent(name, isCreator: false);
            return true;
        }

        private void Poll()
        {
            try
            {
                if (File.Exists(m_SetFile))
                {
                    Set();
                }
            }
            catch (ObjectDisposedException)
            {
                // A last tick after Dispose.
            }
        }

        protected override void Dispose(bool explicitDisposing)
        {
            if (m_IsCreator)
            {
                m_Poll.Dispose();
                NamedLockFile.TryDelete(m_EventFile);
                NamedLockFile.TryDelete(m_SetFile);
            }
            else if (explicitDisposing && WaitOne(0))
            {
                File.WriteAllText(m_SetFile, string.Empty);
            }
            base.Dispose(explicitDisposing);
        }
    }
}
