/*
 * Reports the current trace filter level, as an int, for a tracer index.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;
    using Siemens.Automation.CommonTrace.Global;

    [InternalUse]
    public interface IInternalTraceManager
    {
        int GetCurrentTraceFilterLevel(int tracerIndex);
    }
}
