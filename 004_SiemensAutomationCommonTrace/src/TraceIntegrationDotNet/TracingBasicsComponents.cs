/*
 * Dotted component names for basic infrastructure tracing, all beginning with the same root prefix
 * followed by a subsystem path.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is a static helper class containing common service tracing components names.")]
    public static class TracingBasicsComponents
    {
        public const string TraceIntegrationDotNet      = "Siemens.Automation.TraceIntegrationDotNet";
        /// <summary>
        /// One segment below TraceIntegrationDotNet, so the two names share a prefix but remain
        /// separate strings.
        /// </summary>
        public const string TraceIntegrationDotNetTrashCan      = "Siemens.Automation.TraceIntegrationDotNet.TrashCan";
        /// <summary>
        /// Packaging, Compression, LifeCycleManagement and ThreadSynchronizer sit directly under
        /// the Basics segment; the next two go through Threading.
        /// </summary>
        public const string Packaging                   = "Siemens.Automation.Basics.Packaging";
        public const string Compression                 = "Siemens.Automation.Basics.Compression";
        public const string LifeCycleManagement         = "Siemens.Automation.Basics.LifeCycleManagement";
        public const string ThreadSynchronizer          = "Siemens.Automation.Basics.ThreadSynchronizer";
        public const string CallScheduling              = "Siemens.Automation.Basics.Threading.CallScheduling";
        /// <summary>
        /// Extends CallScheduling by a Logging segment.
        /// </summary>
        public const string CallSchedulerLogging        = "Siemens.Automation.Basics.Threading.CallScheduling.Logging";
    }
}
