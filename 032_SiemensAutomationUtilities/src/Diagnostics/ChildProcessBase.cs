/*
 * ChildProcessBase runs an external executable on a background delegate and reports a
 * ProcessResult, leaving the concrete Process calls to derived classes. Start only schedules
 * Execute, which builds the start info, starts the child, begins reading any redirected streams,
 * polls WaitForProcess until exit, cancel or timeout, then kills a leftover child and joins or
 * abandons the readers. Callers join through WaitForExit or Dispose; Cancel only raises a flag the
 * poll loop reads. Output and error are redirected only when their line callbacks are set before
 * Start.
 */
namespace Siemens.Automation.Utilities.Diagnostics {

    using System;
    using System.Diagnostics;
    using System.IO;

    using ComponentContracts;

    [PublicUse]
    public abstract class ChildProcessBase : IChildProcess, IDisposable {

        protected ChildProcessBase(string exePath, string arguments) {

            if (string.IsNullOrEmpty(exePath)) {
                throw new ArgumentNullException("exePath");
            }

            if (!Path.IsPathRooted(exePath)) {
                throw new ArgumentException("Must provide an absolute path for the executable.");
            }

            this.m_ExePath = exePath;
            this.m_Arguments = arguments;

            // Ten days by default; set Timeout before Start to bound a run.
            Timeout = TimeSpan.FromDays(10);
        }

        protected bool IsKilled {

            get;
            set;
        }

        /// <summary>
        /// Static, so it is shared by every instance in the process: once set, line reading stops
        /// after the current line in all of them until the next child begins executing.
        /// </summary>
        protected static bool IsFailed {

            get;
            private set;
        }

        protected Process Process {

            get;
            private set;
        }

        protected Action ExecAction {

            get;
            private set;
        }

        protected IAsyncResult ExecAsyncResult {

            get;
            private set;
        }

        protected bool IsDisposed {

            get;
            private set;
        }

        private bool m_Cancelled;
        private readonly string m_ExePath;
        private readonly string m_Arguments;

        /// <summary>
        /// Meant for derived Dispose overrides; dropping Process and ExecAction makes later joins
        /// skip them.
        /// </summary>
        protected void CleanUp() {

            this.Process = null;
            this.ExecAction = null;

            this.IsDisposed = true;
        }

        /// <summary>
        /// Once IsFailed is set, the next line read is dropped and the loop ends instead of waiting
        /// for end of stream.
        /// </summary>
        protected static void AsyncRead(StreamReader reader, Action<string> lineHandler) {

            if (reader == null || lineHandler == null) {
                throw new ArgumentException("StreamReader or handler cannot be null.");
            }

            string currentLine;

            while ((currentLine = reader.ReadLine()) != null) {

                if (IsFailed) {
                    break;
                }

                lineHandler(currentLine);
            }
        }

        protected abstract void ProcessStart();

        protected abstract void RedirectStandardOutput(out Action<StreamReader, Action<string>> outHandler, out IAsyncResult outResult);

        protected abstract void RedirectStandardError(out Action<StreamReader, Action<string>> errHandler, out IAsyncResult errResult);

        protected abstract void ProcessTimedOut();

        protected abstract void ProcessKillIfNotExited();

        protected abstract bool ProcessWaitForExit();

        protected abstract void ProcessCloseStandardHandlers(ProcessStartInfo processStartInfo);

        protected abstract void Dispose(bool disposing);

        public Action<string> StandardOutputLineAction {

            get;
            set;
        }

        public Action<string> StandardErrorLineAction {

            get;
            set;
        }

        public TimeSpan Timeout {

            get;
            set;
        }

        public ProcessResult Result {

            get;
            private set;
        }

        public string WorkingDirectory {

            get;
            set;
        }

        public void Start() {

            this.ExecAction = Execute;
            // Exceptions thrown by Execute surface only when ExecAsyncResult is joined by
            // WaitForExit or Dispose.
            this.ExecAsyncResult = this.ExecAction.BeginInvoke(null, null);
        }

        private void Execute() {

            // Reset per run so a kill in an earlier child does not stop line reading in this one.
            IsFailed = false;

            // Working directory falls back to the executable's folder, so a program in a folder
            // named Tools runs with Tools as its current directory unless WorkingDirectory is set.
            ProcessStartInfo processStartInfo = new ProcessStartInfo {
                FileName = this.m_ExePath,
                Arguments = this.m_Arguments ?? string.Empty,
                WorkingDirectory = this.WorkingDirectory ?? Path.GetDirectoryName(this.m_ExePath) ?? string.Empty,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = (StandardOutputLineAction != null),
                RedirectStandardError = (StandardErrorLineAction != null),
                RedirectStandardInput = true
            };

            this.Process = new Process {
                StartInfo = processStartInfo
            };

            // Stream handles exist only after a successful start, so a start failure skips the
            // close in finally and propagates.
            bool started = false;

            try {

                ProcessStart();
                started = true;

                Action<StreamReader, Action<string>> outHandler;
                IAsyncResult outResult;

                if (processStartInfo.RedirectStandardOutput) {
                    RedirectStandardOutput(out outHandler, out outResult);
                } else {
                    // No-op handler and null result fill the slots for a stream that is not
                    // redirected; the joins below check the same flag, so these are never invoked.
                    outHandler = (streamReader, action) => { };
                    outResult = null;
                }

                Action<StreamReader, Action<string>> errHandler;
                IAsyncResult errResult;

                if (processStartInfo.RedirectStandardError) {
                    RedirectStandardError(out errHandler, out errResult);
                } else {
                    errHandler = (streamReader, action) => { };
                    errResult = null;
                }

                this.Result = WaitForProcess();

                // Runs for every result, including Cancelled and Timeout, so a child still alive
                // after WaitForProcess returns is killed here.
                ProcessKillIfNotExited();

                // Kill only waits for the process to terminate, not for its output to flush to the output streams.
                if (processStartInfo.RedirectStandardOutput) {
                    // After a kill a still-running reader may be blocked, so IsFailed is set
                    // instead of joining it; otherwise EndInvoke waits until every line has
                    // reached the callback and rethrows any callback exception.
                    if (this.IsKilled && outResult != null && !outResult.IsCompleted) {
                        IsFailed = true;
                    } else {
                        outHandler.EndInvoke(outResult);
                    }
                }

                if (processStartInfo.RedirectStandardError) {
                    if (this.IsKilled && errResult != null && !errResult.IsCompleted) {
                        IsFailed = true;
                    } else {
                        errHandler.EndInvoke(errResult);
                    }
                }
                

            } finally {
                if (started) {
                    ProcessCloseStandardHandlers(processStartInfo);
                }
            }
        }

        /// <summary>
        /// Noticed only on the next WaitForProcess iteration, up to one ProcessWaitForExit wait
        /// later.
        /// </summary>
        public void Cancel() {

            this.m_Cancelled = true;
        }

        public void WaitForExit() {

            try {
                // Rethrows any exception from Execute; the fields are cleared even then, so a
                // later Dispose skips the join.
                this.ExecAction.EndInvoke(this.ExecAsyncResult);
            } finally {

                this.ExecAction = null;
                this.ExecAsyncResult = null;
            }
        }

        public bool WaitForExit(int msTimeout) {

            // The full msTimeout is slept even when Execute finishes sooner; false leaves the
            // fields untouched so the call can be repeated.
            System.Threading.Thread.Sleep(msTimeout);

            if (this.ExecAsyncResult.IsCompleted) {

                this.ExecAction.EndInvoke(this.ExecAsyncResult);

                this.ExecAction = null;
                this.ExecAsyncResult = null;

                return true;
            }

            return false;
        }

        private ProcessResult WaitForProcess() {

            // Elapsed is taken before each wait, so the last iteration runs past Timeout: with
            // Timeout 1 s and 500 ms waits, elapsed reads about 0, 0.5, 1.0 and just over 1.0, and
            // Timeout is returned after roughly 1.5 s.
            DateTime start = DateTime.UtcNow;
            TimeSpan elapsed;

            do {

                elapsed = DateTime.UtcNow - start;

                bool processExited = ProcessWaitForExit();

                if (this.m_Cancelled) {
                    this.Process.StandardInput.WriteLine("Cancel");
                    // The child gets the rest of the timeout to react to Cancel, but Cancelled is
                    // returned whether it exits or not; Execute then kills it if it is still
                    // running.
                    this.Process.WaitForExit((int)(Timeout - elapsed).TotalMilliseconds);
                    return ProcessResult.Cancelled;
                }

                if (!processExited) {
                    // In a do-while, continue jumps to the elapsed check, so a running child just
                    // loops again.
                    continue;
                }

                // Any non-zero exit code becomes an Error result carrying that code.
                if (Process.ExitCode != 0) {
                    return ProcessResult.Error(Process.ExitCode);
                }

                return ProcessResult.Success;

            } while (elapsed <= Timeout);

            ProcessTimedOut();

            return ProcessResult.Timeout;
        }

        public void Dispose() {
            // All teardown lives in the derived Dispose(bool); no finalizer is declared here, so
            // suppressing finalization only matters for subclasses that add one.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
