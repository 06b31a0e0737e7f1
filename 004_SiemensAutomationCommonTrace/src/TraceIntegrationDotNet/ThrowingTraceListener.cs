using System.Text;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet {
    /// <summary>
    /// Listener implementation which throws an exception for fatal errors (e.g. from
    /// Debug.Assert calls).
    /// </summary>
    [InternalUse]
    public class ThrowingTraceListener : System.Diagnostics.TraceListener {
        /// <summary>
        /// .ctor
        /// </summary>
        public ThrowingTraceListener() : base() { }

        /// <summary>Throws an exception for fatal errors (e.g. those from Debug.Assert)</summary>
        /// <param name="message">message to use in the exception</param>
        public override void Fail(string message) {
            // A null or empty message falls back to a fixed text so the exception always carries a
            // message.
            if (message != null && message.Length > 0) {
                // Throwing from Fail turns a failed Debug.Assert into an exception instead of a
                // dialog or a silent trace.
                throw new AssertionException(message);
            }
            throw new AssertionException("Assertion failed");
        }

        /// <summary>Throws an exception for fatal errors (e.g. those from Debug.Assert)</summary>
        /// <param name="message">message to use in the exception</param>
        /// <param name="detailMessage">detail message to use in the exception</param>
        public override void Fail(string message, string detailMessage) {
            // Joins both parts with a newline only when both are non-empty, e.g. "A" and "B" give
            // "A\nB", while "" and "B" give "B".
            StringBuilder detail = new StringBuilder();
            detail.Append(message);
            if ((message != null) && (message.Length > 0) && (detailMessage != null) && (detailMessage.Length > 0)) {
                detail.Append(System.Environment.NewLine);
            }
            detail.Append(detailMessage);
            // Goes through the single-argument Fail, so an empty result also uses the fixed text.
            Fail(detail.ToString());
        }

        /// <summary>Not implemented</summary>
        /// <param name="message">ignored</param>
        public override void Write(string message) {
            // Not implemented
        }

        /// <summary>
        /// Overrides TraceListener.WriteLine; Not implemented
        /// </summary>
        /// <param name="message">ignored</param>
        public override void WriteLine(string message) {
            // Not implemented
        }
    }
}
