/*
 * Wraps a started Process behind IProcess. When its output or error stream is redirected, a
 * background delegate call drains each stream and writes every line to the trace as info or error.
 * Close closes the process and then waits for both readers to finish.
 */
using Siemens.Automation.CommonTrace.TraceIntegrationDotNet;
using System;
using System.Diagnostics;
using System.IO;

namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    /// <summary>
    /// Adapter class for the System.Diagnostic.Process Class of .NET
    /// </summary>
    internal sealed class SystemProcess : IProcess
    {
        private static readonly ITrace s_Trace = TraceManager.Instance.CreateTracer(
            "Siemens.Automation.Diagnostics.Client.Utilities");

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Siemens.Usage", "USA1013:AssemblySystemForbidddenParts",
            Justification = "We need to use information from the ADIAG report process.")]
        private readonly Process m_Process;

        private Action<StreamReader, Action<string>> m_OutPutHandler;
        private Action<StreamReader, Action<string>> m_ErrorHandler;
        private IAsyncResult m_AsyncOutResult;
        private IAsyncResult m_AsyncErrorResult;

        /// <summary>
        /// The process must already be started, because Initialize reads its redirected streams at
        /// once.
        /// </summary>
        public SystemProcess(Process process)
        {
            m_Process = process;
            Initialize();
        }

        private void Initialize()
        {
            // StandardOutput and StandardError are only usable when redirected, so a reader starts
            // only for redirected streams. Reading continuously keeps the child from blocking on a
            // full pipe.
            if (m_Process.StartInfo.RedirectStandardOutput)
            {
                m_OutPutHandler = AsyncRead;
                m_AsyncOutResult = m_OutPutHandler.BeginInvoke(m_Process.StandardOutput, TraceLog, null, null);
            }

            if (m_Process.StartInfo.RedirectStandardError)
            {
                m_ErrorHandler = AsyncRead;
                m_AsyncErrorResult = m_ErrorHandler.BeginInvoke(m_Process.StandardError, TraceError, null, null);
            }
        }

        public int Id => m_Process.Id;

        public IntPtr Handle => m_Process.Handle;

        public int ExitCode => m_Process.ExitCode;

        public void Close()
        {
            m_Process.Close();

            if (m_OutPutHandler != null)
            {
                // EndInvoke blocks until the reader reaches end of stream and rethrows any
                // exception it raised. Clearing the handler makes a second Close skip this step.
                m_OutPutHandler.EndInvoke(m_AsyncOutResult);
                m_OutPutHandler = null;
            }

            if (m_ErrorHandler != null)
            {
                m_ErrorHandler.EndInvoke(m_AsyncErrorResult);
                m_ErrorHandler = null;
            }
        }

        public void WaitForExit()
        {
            m_Process.WaitForExit();
        }

        internal bool HasExited => m_Process.HasExited;

        private void TraceLog(string message)
        {
            if (s_Trace.IsInfoAllowed)
            {
                s_Trace.Info("SystemProcess.Ctor", message);
            }
        }

        private void TraceError(string message)
        {
            if (s_Trace.IsErrorAllowed)
            {
                s_Trace.Error("SystemProcess.Ctor", message);
            }
        }

        private static void AsyncRead(StreamReader reader, Action<string> lineHandler)
        {
            // ReadLine returns null once the child closes the stream, which ends the loop.
            while (reader.ReadLine() is { } line)
            {
                lineHandler(line);
            }
        }
    }
}
