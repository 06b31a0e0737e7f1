/*
 * Per-component tracing: hands out ITrace objects per class by HierarchyName, tests an int trace
 * level, and writes a formatted message with class, method, level and time.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal interface IComponentTrace
    {
        ITrace GetTracerForClass(HierarchyName hierarchyName);
        bool IsTraceAllowed(int traceLevel);

        string AssemblyName { get; }
        string ComponentName { get; }

        void PerformTracing(
            string className,
            string sourceMethod,
            int traceLevel,
            long traceTime,
            string format,
            params object[] args);
    }
}
