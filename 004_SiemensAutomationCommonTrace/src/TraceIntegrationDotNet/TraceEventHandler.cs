/*
 * Handler signature for the trace events of ITraceObserver and IAspectTraceManager.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public delegate void TraceEventHandler(object sender, TraceEventArgs e);
}
