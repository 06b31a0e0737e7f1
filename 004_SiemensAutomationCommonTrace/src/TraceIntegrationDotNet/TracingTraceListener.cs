/*
 * Sends output of the `System.Diagnostics` trace listener into the shared tracer. `Fail` messages
 * become Error entries with the failing location and stack trace, and `Write` and `WriteLine`
 * become Debug entries. Each entry takes its method, class and assembly from a stack frame a fixed
 * number of frames up. These are placed temporarily on the tracer's
 * `ITraceExceptionHandlerCustomization` and restored afterwards. Exceptions raised while tracing
 * go to `ExceptionService.ExceptionCaught` with the profile name `AssertionHandler`, and its
 * result decides whether they propagate.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Siemens.Automation.ComponentContracts;
using SCT = Siemens.Automation.CommonTrace.Global;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet {
    /// <summary>
    /// Trace listener that redirects outputs of e.g. Debug.Assert to tracelog.
    /// Can be registerd as a listener of the .Net TraceManager.
    /// </summary>
    [InternalUse]
    public class TracingTraceListener : TraceListener {
        /// <summary>
        /// Shared by all listener instances and also used as the lock object in `DoTracing`.
        /// </summary>
        private static ITrace s_Tracer = TraceManager.Instance.CreateTracer("Siemens.Automation.TraceIntegrationDotNet");
        internal static ITrace Tracer {
            get {
                return s_Tracer;
            }
        }

        internal bool FakeExceptionForTest = false;
        internal bool FakeException {
            get {
                return FakeExceptionForTest;
            }
            set {
                FakeExceptionForTest = value;
            }
        }

        /// <summary>
        /// .ctor
        /// </summary>
        public TracingTraceListener() : base() { }

        /// <summary>Overrides TraceListener.Fail</summary>
        /// <param name="message">asserion message</param>
        public override void Fail(string message) {
            try {
                TraceAssertion(message);
            }
            catch (Exception exc) {
                // `ExceptionService.ExceptionCaught` decides whether to rethrow; when it returns
                // false, the exception is swallowed and the assertion call returns normally.
                if (ExceptionService.ExceptionCaught(exc, "", "AssertionHandler")) {
                    throw;
                }
            }
        }

        /// <summary>Overrides TraceListener.Fail</summary>
        /// <param name="message">assertion message</param>
        /// <param name="detailMessage">assertion details message</param>
        public override void Fail(string message, string detailMessage) {
            try {
                StringBuilder detail = new StringBuilder();
                detail.Append(message);
                // A newline separates the parts only when both are non-empty. For example, `("a",
                // "b")` gives `"a"` + NewLine + `"b"`, while `("", "b")` gives `"b"`; appending a
                // null string adds nothing.
                if ((message != null) && (message.Length > 0) && (detailMessage != null) && (detailMessage.Length > 0)) {
                    detail.Append(System.Environment.NewLine);
                }
                detail.Append(detailMessage);
                TraceAssertion(detail.ToString());
            }
            catch (Exception exc) {
                if (ExceptionService.ExceptionCaught(exc, "", "AssertionHandler")) {
                    throw;
                }
            }
        }

        /// <summary>Overrides TraceListener.Write</summary>
        /// <param name="message">message to be traced</param>
        public override void Write(string message) {
            try {
                TraceMessage(message);
            }
            catch (Exception exc) {
                if (ExceptionService.ExceptionCaught(exc, "", "AssertionHandler")) {
                    throw;
                }
            }
        }

        /// <summary>Overrides TraceListener.WriteLine</summary>
        /// <param name="message">message to be traced</param>
        public override void WriteLine(string message) {
            // `WriteLine` goes through `Write`, so the same exception handling applies once. This
            // adds one more call level before the stack is captured.
            this.Write(((message + System.Environment.NewLine)));
        }

        private void TraceAssertion(string message) {
            if (s_Tracer != null) {
                // Skipping five frames is meant to step over this listener and the diagnostics
                // calls above it, so frame 0 names the asserting code. Adding or removing a method
                // between the public override and this line changes which frame is reported.
                StackTrace trace = new StackTrace(5, true);
                StackFrame frame = trace.GetFrame(0);
                // The file name and line numbers come from debug symbols; without them they are
                // null and 0.
                string assertMessage = String.Format(CultureInfo.InvariantCulture,
                    "Assertion failed in file {0} at line {1} / column {2}{3}\nStack trace:\n{4}",
                    frame.GetFileName(),
                    frame.GetFileLineNumber(),
                    frame.GetFileColumnNumber(),
                    (message != null && message.Length > 0) ? ":\n" + message : string.Empty,
                    trace.ToString());
                DoTracing(assertMessage,
                    SCT.TraceLevel.Error,
                    frame);
            }
        }
        private void TraceMessage(string message) {
            if (s_Tracer != null) {
                StackTrace trace = new StackTrace(5, true);
                StackFrame frame = trace.GetFrame(0);
                DoTracing(message,
                    SCT.TraceLevel.Debug,
                    frame);
            }
        }

        private void DoTracing(string message,
                               SCT.TraceLevel level,
                               StackFrame frame) {
            if (s_Tracer != null) {
                string assemblyName = string.Empty;
                string className = string.Empty;
                string methodName = string.Empty;

                if (frame != null) {
                    System.Reflection.MethodBase method = frame.GetMethod();
                    assemblyName = method.DeclaringType.Assembly.FullName;
                    className = method.DeclaringType.Name;
                    methodName = method.Name;
                }

                // The assembly and class attribution live on the shared tracer, so the previous
                // values are saved and written back in `finally`; other callers then see their own
                // attribution again.
                ITraceExceptionHandlerCustomization traceCustomization = s_Tracer as ITraceExceptionHandlerCustomization;
                System.Diagnostics.Debug.Assert(traceCustomization != null);
                string lastFileNameWithException = traceCustomization.AssemblyInfo;
                string lastClassName = traceCustomization.ClassName;
                try {
                    traceCustomization.AssemblyInfo = assemblyName;
                    traceCustomization.ClassName = className;

                    // Locking on the shared tracer serializes the actual trace calls across all
                    // listener instances.
                    lock (s_Tracer) {
                        // Only these four levels produce output; any other level value traces
                        // nothing.
                        switch (level) {
                            case SCT.TraceLevel.Error:
                                s_Tracer.Error(methodName, message);
                                break;
                            case SCT.TraceLevel.Warning:
                                s_Tracer.Warning(methodName, message);
                                break;
                            case SCT.TraceLevel.Info:
                                s_Tracer.Info(methodName, message);
                                break;
                            case SCT.TraceLevel.Debug:
                                s_Tracer.Debug(methodName, message);
                                break;
                        }
                    }
                }
                finally {
                    traceCustomization.AssemblyInfo = lastFileNameWithException;
                    traceCustomization.ClassName = lastClassName;
                }
            }
        }
    }
}
