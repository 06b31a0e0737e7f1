/*
 * Choice passed to ITraceEngineWrapper.OutputReset and ITraceIndividual.TraceOutputReset.
 */
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonTrace.Global
{
    [InternalUse]
    public enum TraceOutputResetMode
    {
        NewFile,
        NewFileAndDeleteOldFile
    }
}
