/*
 * Contract for writing error, warning and information entries through a logger. Each level has two
 * overloads. One takes an explicit event ID and a short category; the other leaves them out. Both
 * carry a trace category string, the source method name, and a composite format string with its
 * arguments. TraceMetaInfoReader sends all of its warnings through the event ID form, and it swaps
 * a null logger for the one LoggerMockup.Create() returns.
 */
namespace Siemens.Automation.CommonTrace.Global
{
    using Siemens.Automation.ComponentContracts;    

    [InternalUse]
    public interface ILogger
    {
        #region Traces with specified eventID and category (for better visability in the event log files) 
        void EmitError(
            int eventID,
            short category,
            string traceCategory,
            string sourceMethod,
            string formatMessage,
            params object[] args);

        void EmitWarning(
            int eventID,
            short category,
            string traceCategory,
            string sourceMethod,
            string formatMessage,
            params object[] args);

        void EmitInformation(
            int eventID,
            short category,
            string traceCategory,
            string sourceMethod,
            string formatMessage,
            params object[] args);
        #endregion

        #region Traces with unspecified eventID and category
        void EmitError(
            string traceCategory,
            string sourceMethod,
            string formatMessage,
            params object[] args);

        void EmitWarning(
            string traceCategory,
            string sourceMethod,
            string formatMessage,
            params object[] args);

        void EmitInformation(
            string traceCategory,
            string sourceMethod,
            string formatMessage,
            params object[] args);
        #endregion
    }   
}
