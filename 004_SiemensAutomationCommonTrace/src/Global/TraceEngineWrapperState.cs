/*
 * States of a trace engine wrapper; Uninitialized is the zero default value.
 */
namespace Siemens.Automation.CommonTrace.Global
{
    using Siemens.Automation.ComponentContracts;
    
    [InternalUse]
    public enum TraceEngineWrapperState
    {
        Uninitialized = 0,
        Opened = 1,
        Deactivated = 2,
    }
}
