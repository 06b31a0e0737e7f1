/*
 * Dotted component names for domain services. Each is the shared root prefix, a DomainServices
 * segment and a leaf, except the two tree names, which add a Bracket segment.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is a static helper class containing common service tracing components names.")]
    public static class TracingDomainServicesComponents
    {
        /// <summary>
        /// The names from TagService to DomainGrid each add one segment after DomainServices.
        /// </summary>
        public const string TagService      = "Siemens.Automation.DomainServices.TagService";
        public const string DataTypeService = "Siemens.Automation.DomainServices.DataTypeService";
        public const string AddressService  = "Siemens.Automation.DomainServices.AddressService";
        public const string FolderService   = "Siemens.Automation.DomainServices.FolderService";
        public const string XRefService     = "Siemens.Automation.DomainServices.XRefService";
        public const string CompileService  = "Siemens.Automation.DomainServices.CompileService";
        public const string LoadService     = "Siemens.Automation.DomainServices.LoadService";
        public const string ConnectionService="Siemens.Automation.DomainServices.ConnectionService";
        public const string OnlineService   = "Siemens.Automation.DomainServices.OnlineService";
        public const string EpromService    = "Siemens.Automation.DomainServices.EpromService";
        public const string LegitimationService="Siemens.Automation.DomainServices.LegitimationService";
        public const string LifeListService ="Siemens.Automation.DomainServices.LifeListService";
        public const string DomainGrid      ="Siemens.Automation.DomainServices.DomainGrid";

        /// <summary>
        /// Two segments below DomainServices, Bracket and then Online; OnlineService above is a
        /// separate single-segment name.
        /// </summary>
        public const string OnlineTree      = "Siemens.Automation.DomainServices.Bracket.Online";
        /// <summary>
        /// Bracket.Compare; unrelated in value to TracingCommonServiceComponents.Compare.
        /// </summary>
        public const string CompareTree     = "Siemens.Automation.DomainServices.Bracket.Compare";
        /// <summary>
        /// Back to a single segment after DomainServices, like the services listed first.
        /// </summary>
        public const string EnumTypeService = "Siemens.Automation.DomainServices.EnumTypeService";
    }
}
