namespace Siemens.Automation.CommonTrace.Global
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Trace levels must be defined like this, because the number of trace levels is fixed within the
    /// Trace Explorer (you are not allowed to change the definition of TraceLevel enums actually, because
    /// it will effect the inner enum definition in the trace enging.
    /// 
    /// The enum is NOT DEFINED with a null!!!, so we can suppress this FxCop Rule
    /// </summary>
    [InternalUse]
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", 
        Justification="Enum is used for TracingLevel change would affect tracing mechanism.")]
    public enum TraceLevel
    {
        Debug = 16,
        ApplicationInfo = 8,
        Info = 4,
        Warning = 2,
        Error = 1
    }
}
