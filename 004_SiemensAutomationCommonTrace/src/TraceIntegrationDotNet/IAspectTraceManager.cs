/*
 * Keeps a tracer and a TraceFilterLevel per AspectCategory. SetAspectTraceLevel also returns a
 * level, two flags switch aspect and non-aspect tracing, and AspectTraceMessage raises
 * TraceEventHandler events.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public interface IAspectTraceManager
    {
        IAspectTracer GetAspectTracer(AspectCategory category);
        TraceFilterLevel GetAspectTraceLevel(AspectCategory category);
        TraceFilterLevel SetAspectTraceLevel(AspectCategory category, TraceFilterLevel newLevel);

        TraceFilterLevel MaxTraceLevel { get;}

        bool IsAspectTracingAllowed { get; set; }
        bool IsNonAspectTracingAllowed { get; set; }

        event TraceEventHandler AspectTraceMessage;
    }
}
