/*
 * ChildProcess fills in the process operations that ChildProcessBase.Execute calls in a fixed
 * order: start, begin reading redirected streams, poll for exit, kill if still running, close the
 * stream handles. Output and error are read on thread-pool threads through delegate BeginInvoke,
 * so line callbacks run while the wait loop polls. Dispose kills a running child, joins the
 * Execute delegate and then releases the Process.
 */
namespace Siemens.Automation.Utilities.Diagnostics {

    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;

    using ComponentContracts;

    [PublicUse]
    public class ChildProcess : ChildProcessBase {

        public ChildProcess(string exePath, string arguments) : base(exePath, arguments) {
        }

        protected override void ProcessStart() {
            this.Process.Start();
        }

        protected override void RedirectStandardOutput(out Action<StreamReader, Action<string>> outHandler, out IAsyncResult outResult) {
            outHandler = AsyncRead;
            // The IAsyncResult is kept so Execute can later either join this reader or, after a
            // kill, leave it running and mark it failed.
            outResult = outHandler.BeginInvoke(this.Process.StandardOutput, StandardOutputLineAction, null, null);
        }

        protected override void RedirectStandardError(out Action<StreamReader, Action<string>> errHandler, out IAsyncResult errResult) {
            errHandler = AsyncRead;
            errResult = errHandler.BeginInvoke(Process.StandardError, StandardErrorLineAction, null, null);
        }

        /// <summary>
        /// Reached once elapsed passes Timeout; the line goes to standard input, which Execute
        /// always redirects, and the child gets 500 ms before ProcessKillIfNotExited kills it.
        /// </summary>
        protected override void ProcessTimedOut() {

            // Tell the process to exit, wait a little and then kill it.
            this.Process.StandardInput.WriteLine("Timeout");
            this.Process.WaitForExit(500);
        }

        protected override void ProcessKillIfNotExited() {

            if (!this.Process.HasExited) {
                // IsKilled is set before the kill so Execute knows a reader may still be blocked
                // on the stream and must not be joined.
                IsKilled = true;
                this.Process.Kill();
            }
        }

        protected override bool ProcessWaitForExit() {
            // Each call blocks at most 500 ms, which sets how often WaitForProcess checks Cancel
            // and the timeout.
            return this.Process.WaitForExit(500);
        }

        protected override void ProcessCloseStandardHandlers(ProcessStartInfo processStartInfo) {

            // Standard input is closed unconditionally because Execute always redirects it; the
            // output and error streams exist only when redirected.
            if (processStartInfo == null) {
                throw new ArgumentException("ProcessStartInfo cannot be null.");
            }

            if (processStartInfo.RedirectStandardOutput) {
                Process.StandardOutput.Close();
            }

            if (processStartInfo.RedirectStandardError) {
                Process.StandardError.Close();
            }

            Process.StandardInput.Close();
        }

        protected override void Dispose(bool disposing) {

            // CleanUp sets IsDisposed, so a second Dispose does nothing.
            if (disposing && !IsDisposed) {

                if (Process != null) {

                    try {
                        if (!this.Process.HasExited) {
                            Process.Kill();
                        }
                    } catch (InvalidOperationException) {
                        // The child never started; its start failure comes from EndInvoke below.
                    } catch (Win32Exception) {
                        // The child ended between the check and the kill (a kill at its timeout
                        // is reaped a little later).
                    }
                }

                if (ExecAction != null) {
                    // Joining waits for Execute to finish and rethrows any exception it raised,
                    // including a start failure; doing it before Process.Dispose keeps Execute
                    // from touching a disposed Process.
                    ExecAction.EndInvoke(ExecAsyncResult);
                }

                if (Process != null) {
                    Process.Dispose();
                }

                CleanUp();
            }
        }
    }
}
