/*
 * Role passed with a sync point to ITraceEngineWrapper.WriteSyncPoint; None is zero.
 */
namespace Siemens.Automation.CommonTrace.Global
{
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public enum TraceEngineRole
    {
        None = 0,
        Producer = 1,
        Receiver = 2
    }
}
