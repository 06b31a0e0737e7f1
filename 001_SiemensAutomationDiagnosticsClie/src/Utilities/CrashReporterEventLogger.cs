using System.Diagnostics.Tracing;

namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    internal static class CrashReporterEventLogger
    {
        /// <summary>
        /// The command line is expected to carry the report path after "/st:"; a missing or
        /// unreadable report produces no event.
        /// </summary>
        internal static void ExecuteCommand(string commandLine)
        {
            var exceptionInfo = XmlDataReader.ReadExceptionTypeAndMessage(commandLine);

            // SR service may or may not have sent exception message
            if (exceptionInfo != null && exceptionInfo.ExceptionType != null)
            {
                // ExceptionInfo sets both values or neither, so a non-null type also means the
                // message is non-null.
                CrashReporterEventSource.Log.ProcessCrashed(exceptionInfo.ExceptionType,
                    exceptionInfo.ExceptionMessage);
            }
        }
    }

    /// <summary>
    /// contains the logic involved in writing into OCP
    /// </summary>
    [EventSource(Name = "Siemens-Automation-Diagnostics-CrashReporterEventSource")]
    internal sealed class CrashReporterEventSource : EventSource
    {
        /// <summary>
        /// Kept equal to the Name in the EventSource attribute so listeners can match the source by
        /// this string.
        /// </summary>
        private const string EventSourceName = "Siemens-Automation-Diagnostics-CrashReporterEventSource";

        private CrashReporterEventSource()
        {
        }

        /// <summary>
        /// One shared instance per process; EventSource expects a single instance per name, and the
        /// private constructor keeps it that way.
        /// </summary>
        internal static CrashReporterEventSource Log { get; } = new CrashReporterEventSource();

        /// <summary>
        /// events logged into OCP as part of Diagnostics integration with WER
        /// </summary>
        /// <param name="exceptionName"> exception type as seen in Adiag report</param>
        /// <param name="exceptionMessage"> exception message as seen in Adiag report</param>
        [Event(1, Level = EventLevel.Error, Message = "Exception Type  {0}, Exception Message {1}",
             Opcode = EventOpcode.Info)]
        public void ProcessCrashed(string exceptionName, string exceptionMessage)
        {
            // Checking first skips the WriteEvent argument packing when no listener has enabled
            // this source.
            if (IsEventSourceEnabled())
            {
                // The event id 1 and the argument order must match the Event attribute above, or
                // the manifest and the payload disagree.
                WriteEvent(1, exceptionName, exceptionMessage);
            }
        }

        /// <summary>
        /// Determines if OCP writing can be enabled
        /// </summary>
        /// <returns> true or false </returns>
        private bool IsEventSourceEnabled()
        {
            return IsEnabled();
        }
    }
}
