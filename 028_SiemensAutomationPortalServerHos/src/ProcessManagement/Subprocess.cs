/*
 * Wraps a running project server process together with the mutex it watches, its port allocation
 * and its redirected output, and owns their disposal. Stopping is cooperative: Stop releases the
 * mutex, and WaitForStop waits up to the stop timeout and tries to kill the process if it has not
 * exited. The process's Exited event is forwarded to the exit callback until Dispose unsubscribes.
 * Flags for stopped, disposing and disposed make a second Stop or Dispose return without effect,
 * while Stop and WaitForStop throw once disposed.
 */
using System;
using System.Diagnostics;
using log4net;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
    internal sealed class Subprocess : ISubprocess, IDisposable
    {
        /// <summary>
        /// Takes ownership of the process, mutex, port allocation and redirected output, all of
        /// which Dispose releases.
        /// </summary>
        internal Subprocess(
            string projectName, int port,
            Action<Subprocess> exitCallbak, Process process, ThreadSafeMutex mutex,
            PortAllocation portAllocation, TimeSpan stopTimeout, ILog log, RedirectedOutput redirectedOutput)
        {
            Port = port;
            m_ExitCallbak = exitCallbak;
            m_Process = process;
            m_Mutex = mutex;
            m_PortAllocation = portAllocation;
            m_StopTimeout = stopTimeout;
            m_Log = log;
            m_RedirectedOutput = redirectedOutput;
            ProjectName = projectName;

            process.Exited += ProcessExited;

            m_IsDisposed = false;
            m_IsDisposing = false;
        }

        private void ProcessExited(object sender, EventArgs e)
        {
            // Passes this instance so the receiver can read ProjectName and dispose it. This runs
            // on whichever thread raises Exited.
            m_ExitCallbak(this);
        }

        public bool HasExited
        {
            get { return m_Process.HasExited; }
        }

        public int Port { get; }
        public string ProjectName { get; }

        /// <summary>
        /// Asks the child to stop by releasing the mutex it waits on. During Dispose, and once the
        /// mutex is released, this does nothing, because Dispose calls it itself.
        /// </summary>
        public void Stop()
        {
            if (m_IsDisposed)
                throw new ObjectDisposedException(GetType().Name);

            if (m_IsDisposing || m_IsStopped)
            {
                return;
            }

            // The flag is set before releasing, so the mutex is released at most once however
            // often Stop is called.
            m_IsStopped = true;
            m_Mutex.Release();
            m_Log.Debug("Mutex released. Project [" + ProjectName + "]");
        }

        public bool WaitForStop()
        {
            if (m_IsDisposed)
                throw new ObjectDisposedException(GetType().Name);

            m_Log.Debug("Waiting for project server [" + ProjectName + "] to stop.");

            // True only when the process exited within the stop timeout.
            if (TryWaitForExit())
            {
                m_Log.Debug("Project server [" + ProjectName + "] has stopped.");
                return true;
            }

            try
            {
                // Kill throws InvalidOperationException when the process has already exited; that
                // case is logged as a warning. The result stays false either way.
                m_Process.Kill();
                m_Log.Debug("Project server [" + ProjectName + "] process killed.");
            }
            catch (InvalidOperationException ex)
            {
                // Log warning
                m_Log.Warn(string.Format("Failed to kill project server for [{0}]. Details: [{1}]", ProjectName, ex));
            }

            return false;
        }

        private bool TryWaitForExit()
        {
            try
            {
                // The timeout is truncated to whole milliseconds; for example, a timeout of 30.5
                // seconds waits 30500 ms.
                return m_Process.WaitForExit((int) m_StopTimeout.TotalMilliseconds);
            }
            catch (InvalidOperationException)
            {
                // Treated as not exited, so WaitForStop goes on to try Kill.
                return false;
            }
        }

        public void Dispose()
        {
            if (m_IsDisposed)
                return;
            // This guard stops re-entry, for example when Exited fires during WaitForStop and the
            // callback disposes this same instance.
            if (m_IsDisposing)
                return;

            // Stop runs before the flag is set, so the child is released and ends by itself
            // instead of being killed after the stop timeout.
            Stop();
            m_IsDisposing = true;
            // This still runs after the disposing flag is set, because WaitForStop checks only the
            // disposed flag.
            WaitForStop();

            // The handler is removed before the process is disposed, so the exit callback cannot
            // run against released resources.
            m_Process.Exited -= ProcessExited;
            m_RedirectedOutput.Dispose();
            m_Process.Dispose();
            m_Mutex.Dispose();
            m_PortAllocation.Dispose();

            // Set last, so Stop and WaitForStop throw ObjectDisposedException only after every
            // resource is released.
            m_IsDisposed = true;
        }

        private readonly Process m_Process;
        private readonly ThreadSafeMutex m_Mutex;
        private readonly PortAllocation m_PortAllocation;
        private readonly TimeSpan m_StopTimeout;
        private readonly ILog m_Log;
        private readonly Action<Subprocess> m_ExitCallbak;

        private bool m_IsDisposed;
        private bool m_IsDisposing;
        private bool m_IsStopped;
        private readonly RedirectedOutput m_RedirectedOutput;
    }
}
