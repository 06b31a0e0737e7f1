/*
 * Exposes one TraceEventHandler event for each level, error, warning, information and debug, each
 * named for messages sent at that level.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public interface ITraceObserver
    {
        event TraceEventHandler ErrorMessageSent;
        event TraceEventHandler WarningMessageSent;
        event TraceEventHandler InformationMessageSent;
        event TraceEventHandler DebugMessageSent;
    }
}
