/*
 * Keeps one project server subprocess per project name, caps how many run at once, and stops them
 * on request or on disposal. A single lock guards the name-to-subprocess dictionary. Starting
 * holds the lock through subprocess creation, while stopping copies what it needs under the lock
 * and waits outside it. Subprocesses leave the dictionary through the OnExit callback handed to
 * the factory, which also updates the performance counters. Log and Perfmon come from property
 * injection, and null-object implementations stand in when they are not set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Host.PerformanceMonitoring;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    internal class ProcessManager : IProcessManager, IDisposable
    {
        /// <summary>
        /// Takes only the running-project cap from the resource limits.
        /// </summary>
        public ProcessManager(ISubprocessFactory subprocessFactory, ResourceLimits resourceLimits) :
            this(subprocessFactory, resourceLimits.MaxRunningProjects)
        {
        }

        private ProcessManager(ISubprocessFactory subprocessFactory, int maxRunningProjectLimit)
        {
            m_Subprocesses = new Dictionary<string, ISubprocess>();
            m_SubprocessFactory = subprocessFactory;
            m_MaxRunningProjectLimit = maxRunningProjectLimit;
        }

        public int StartProcessByName(string processName)
        {
            ISubprocess subprocess;
            // The lock is held while the factory launches and waits for the child. Concurrent
            // starts therefore run one at a time, and a second start for the same name finds the
            // first entry instead of launching a duplicate.
            lock (m_SyncRootObject)
            {
                if (TryGetSubprocess(processName, out subprocess))
                {
                    return subprocess.Port;
                }
                // The already-running check comes first, so a running name still returns its port
                // at the cap. With a cap of 3 and three entries, a fourth distinct name throws.
                if (m_Subprocesses.Count >= m_MaxRunningProjectLimit)
                    throw new MaxRunnigProjectsLimitReachedException(
                        "Maximum number of running projects exceeds resource limit")
                    { Name = processName, MaxRunningProjectNumber = m_MaxRunningProjectLimit };

                subprocess = CreateSubprocess(processName);
            }

            return subprocess.Port;
        }

        public void StopProcessByName(string processName)
        {
            ISubprocess subprocess;
            lock (m_SyncRootObject)
            {
                // Unknown or already-removed names return without doing anything.
                if (!m_Subprocesses.TryGetValue(processName, out subprocess))
                    return;
            }

            // Stop and WaitForStop run outside the lock, so other calls and OnExit are not blocked
            // while this waits up to the stop timeout.
            subprocess.Stop();
            // False means the child did not exit in time and a kill was attempted. The entry stays
            // until OnExit removes it.
            if (!subprocess.WaitForStop())
                m_Log.Error("Project server [" + processName + "] was not correctly stopped.");
        }

        public void StopAllProcesses()
        {
            string[] names;
            lock (m_SyncRootObject)
            {
                // The names are snapshotted because StopProcessByName takes the lock itself and
                // OnExit may remove entries while this loop runs.
                names = m_Subprocesses.Keys.ToArray();
            }

            foreach (var name in names)
            {
                StopProcessByName(name);
            }
        }

        private ISubprocess CreateSubprocess(string processName)
        {
            // Blocks until the child acknowledges startup or the factory throws. On a throw,
            // nothing is added and no counter changes.
            var subprocess = m_SubprocessFactory.CreateAndWait(processName, OnExit);
            m_Subprocesses.Add(processName, subprocess);
            // Incremented only after Add succeeds, which pairs with the single decrement in
            // OnExit.
            m_Perfmon.IncNrOfActiveProjects();
            Log.DebugFormat("Project server [{0}] URI is [{1}].", processName, subprocess.Port);
            return subprocess;
        }

        private bool TryGetSubprocess(string processName, out ISubprocess subprocess)
        {
            if (m_Subprocesses.TryGetValue(processName, out subprocess))
            {
                Log.InfoFormat("Project server [{0}] is already running.", processName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is the exit callback. It removes the entry, disposes the subprocess, and updates
        /// the counters only when the Remove found the entry, so each started process counts down
        /// once.
        /// </summary>
        public void OnExit(ISubprocess subprocess)
        {
            Log.InfoFormat("Project server for project [{0}] has been shut down or terminated.",
                subprocess.ProjectName);

            bool wasRegistered;
            lock (m_SyncRootObject)
            {
                // Remove returns false when the entry is already gone, which keeps the counters
                // from being decremented twice.
                wasRegistered = m_Subprocesses.Remove(subprocess.ProjectName);
            }

            // Disposal happens whether or not the entry was registered. A repeated Dispose on the
            // subprocess returns early.
            subprocess.Dispose();

            if (!wasRegistered)
                return;

            m_Perfmon.DecNrOfActiveProjects();
            m_Perfmon.RemoveProjectCounters(subprocess.ProjectName);
        }

        /// <summary>
        /// Used only by Dispose. It works on a snapshot so no lock is held while waiting on
        /// children.
        /// </summary>
        private void StopSubprocesses()
        {
            ISubprocess[] subprocesses;
            lock (m_SyncRootObject)
            {
                subprocesses = m_Subprocesses.Values.ToArray();
            }

            // Every child is released first so all of them can shut down together. Otherwise each
            // Dispose would wait up to its stop timeout before the next child was even asked to
            // stop.
            foreach (var subprocess in subprocesses)
            {
                subprocess.Stop();
            }

            foreach (var subprocess in subprocesses)
            {
                subprocess.Dispose();
            }

            // Entries are cleared directly rather than through OnExit, so no counters change here.
            lock (m_SyncRootObject)
            {
                m_Subprocesses.Clear();
            }
        }

        public void Dispose()
        {
            StopSubprocesses();
        }

        private readonly int m_MaxRunningProjectLimit;
        private readonly Dictionary<string, ISubprocess> m_Subprocesses;
        private readonly ISubprocessFactory m_SubprocessFactory;
        private readonly object m_SyncRootObject = new object();

        [Inject]
        public ILog Log
        {
            // Falls back to NullLog when nothing was injected.
            get { return m_Log ?? NullLog.Instance; }
            set { m_Log = value; }
        }

        private ILog m_Log;

        [Inject, Optional]
        public IPerfmon Perfmon
        {
            // Write-only, and a null value maps back to NullPerfmon, so m_Perfmon is never null.
            set { m_Perfmon = value ?? NullPerfmon.Instance; }
        }

        private IPerfmon m_Perfmon = NullPerfmon.Instance;
    }
}
