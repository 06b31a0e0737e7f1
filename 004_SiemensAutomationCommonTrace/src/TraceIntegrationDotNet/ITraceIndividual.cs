/*
 * Traces a formatted message at an int level and category, tests a level up front, and resets
 * trace output by TraceOutputResetMode.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.CommonTrace.Global;
using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public interface ITraceIndividual
    {
        void Trace(string sourceMethod, int traceLevel, string traceCategory, string format, params object[] args);
        bool IsTraceAllowed(int traceLevel);
        void TraceOutputReset(TraceOutputResetMode outputResetMode);
    }
}
