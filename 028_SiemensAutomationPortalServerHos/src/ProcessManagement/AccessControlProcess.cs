using System;
using System.Diagnostics;
using log4net;
using log4net.Core;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;


namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	/// <summary>
	/// Owns the helper process, the mutex that keeps the helper running, its port allocation and
	/// its output forwarding, and releases all of them in Dispose.
	/// </summary>
	internal class AccessControlProcess : IAccessControlProcess
	{
		readonly Process m_Process;
		readonly ThreadSafeMutex m_Mutex;
		readonly PortAllocation m_PortAllocation;
		readonly TimeSpan m_StopTimeout;
		readonly ILog m_Log;

		bool m_IsDisposed;
		bool m_IsDisposing;
		bool m_IsStopped;

		readonly RedirectedOutput m_RedirectedOutput;

		internal AccessControlProcess(int port, Process process, ThreadSafeMutex mutex, PortAllocation portAllocation, TimeSpan stopTimeout, ILog log, RedirectedOutput redirectedOutput)
		{
			Port = port;
			m_Process = process;
			m_Mutex = mutex;
			m_PortAllocation = portAllocation;
			m_StopTimeout = stopTimeout;
			m_Log = log;
			m_RedirectedOutput = redirectedOutput;

			m_IsDisposed = false;
			m_IsDisposing = false;
		}
		
		public bool HasExited => m_Process.HasExited;

		public int Port { get; }

		public void Stop()
		{
			if (m_IsDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}

			// While Dispose is running it performs its own Stop, so repeated calls during disposal,
			// and calls after the mutex was released, are ignored.
			if (m_IsDisposing || m_IsStopped) { return; }

			m_IsStopped = true;

			// Releasing the mutex signals the helper to shut down; Stop does not wait for it to
			// exit.
			m_Mutex.Release();
			m_Log.Debug("Mutex released.");
		}

		public bool WaitForStop()
		{
			if (m_IsDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}

			m_Log.Debug("Waiting for access control server to stop.");

			if (TryWaitForExit())
			{
				m_Log.Debug("Access control process has stopped.");
				return true;
			}

			try
			{
				// Reached when the process did not exit within the stop timeout, or when waiting
				// was not possible. Kill failures are logged rather than thrown so that disposal
				// continues.
				m_Process.Kill();
				m_Log.Debug("Access control process killed.");
			}
			catch (InvalidOperationException e)
			{
				m_Log.Warn($"Failed to kill access control process. Details: [{e}]");
			}

			return false;
		}

		private bool TryWaitForExit()
		{
			try
			{
				return m_Process.WaitForExit((int)m_StopTimeout.TotalMilliseconds);
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		public void Dispose()
		{
			if (m_IsDisposed)
			{
				return;
			}

			if (m_IsDisposing) { return; }

			// Set after Stop, so the helper is released and ends by itself instead of being killed,
			// and before WaitForStop, so that a reentrant Dispose returns early.
			Stop();
			m_IsDisposing = true;
			WaitForStop();

			// Output forwarding is detached before the process is disposed, because detaching
			// calls into the process object.
			m_RedirectedOutput.Dispose();

			m_Process.Dispose();
			m_Mutex.Dispose();
			// The port is returned to its pool only after the process has stopped or been killed.
			m_PortAllocation.Dispose();

			m_IsDisposed = true;
		}
	}
}
