/*
 * Copies each line the child process writes to stdout or stderr onto this process's console. The
 * constructor subscribes the handlers and starts the asynchronous reads. A static lock serializes
 * writes across all instances, so lines from several helpers do not interleave.
 */
using System;
using System.Diagnostics;
using Siemens.Automation.Multiuser.Communication.Common;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	public class RedirectedOutput
	{
		static readonly object s_ConsoleSyncObject = new object();

		readonly Process m_Process;
		bool m_IsDisposed;
		bool m_IsDisposing;

		internal RedirectedOutput(Process process)
		{
			m_Process = process;
			process.OutputDataReceived += RedirectConsoleOutput;
			process.ErrorDataReceived += RedirectConsoleError;
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();

			m_IsDisposed = false;
			m_IsDisposing = false;
		}

		public void Dispose()
		{
			if (m_IsDisposed)
				return;
			if (m_IsDisposing)
				return;
			m_IsDisposing = true;

			// An InvalidOperationException from cancelling is ignored, so the handlers below are
			// still detached and the instance is still marked disposed.
			try
			{
				m_Process.CancelOutputRead();
				m_Process.CancelErrorRead();
			}
			catch (InvalidOperationException ex)
			{
				ex.Ignore("");
			}

			m_Process.OutputDataReceived -= RedirectConsoleOutput;
			m_Process.ErrorDataReceived -= RedirectConsoleError;
			m_IsDisposed = true;
		}

		private static void RedirectConsoleError(object sender, DataReceivedEventArgs e)
		{
			lock (s_ConsoleSyncObject)
			{
				Console.Error.WriteLine(e.Data);
			}
		}

		private static void RedirectConsoleOutput(object sender, DataReceivedEventArgs e)
		{
			lock (s_ConsoleSyncObject)
			{
				Console.Out.WriteLine(e.Data);
			}
		}
	}
}
