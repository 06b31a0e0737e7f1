namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Trace levels must be defined like this, because the number of trace levels is fixed within the
    /// Trace Explorer (you are not allowed to change the definition of TraceLevel enums actually, because
    /// it will effect the inner enum definition in the trace enging.
    /// </summary>
    [InternalUse]
    public enum TraceFilterLevel
    {
        /// <summary>
        /// Cumulative masks of the TraceLevel bits. Debug 31 = 16|8|4|2|1, Warning 3 = 2|1, and Off
        /// 0 lets nothing through.
        /// </summary>
        None            = 2,
        Debug           = 31,
        ApplicationInfo = 15,
        Info            = 7,
        Warning         = 3,
        Error           = 1,
        Off             = 0
    }
}
