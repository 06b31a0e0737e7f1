/*
 * Dotted component names for the common services. Each is the shared root prefix, a CommonServices
 * segment and one or two further segments, grouped by the inline comments into misc, project
 * management, structure, commanding and service support.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is a static helper class containing common service tracing components names.")]
    public static class TracingCommonServiceComponents
    {
        // Misc
        public const string Help                 = "Siemens.Automation.CommonServices.Help";
        /// <summary>
        /// Like Help, a single segment after CommonServices.
        /// </summary>
        public const string LibraryService       = "Siemens.Automation.CommonServices.LibraryService";
        public const string ClipboardService     = "Siemens.Automation.CommonServices.ClipboardService";

        // ProjectManagement
        public const string ProjectManager        = "Siemens.Automation.CommonServices.ProjectManager";
        public const string VersionService        = "Siemens.Automation.CommonServices.VersionService";
        public const string SettingsService       = "Siemens.Automation.CommonServices.SettingsService";
        /// <summary>
        /// Its own segment, not nested below VersionService, despite the shared word.
        /// </summary>
        public const string ProjectVersionService = "Siemens.Automation.CommonServices.ProjectVersionService";

        // Structure
        public const string StructureService                 = "Siemens.Automation.CommonServices.StructureService";
        public const string IconService                      = "Siemens.Automation.CommonServices.IconService";
        /// <summary>
        /// Same leaf as TraceCategoryDefinitions.EventDatabase, but this value carries the full
        /// prefix, so the two strings never compare equal.
        /// </summary>
        public const string EventDatabase                    = "Siemens.Automation.CommonServices.EventDatabase";
        public const string PrintService                     = "Siemens.Automation.CommonServices.PrintService";

        // Commanding services
        public const string CommandProcessor                 = "Siemens.Automation.CommonServices.CommandProcessor";
        /// <summary>
        /// Commanding names; neither equals the Undo values in TracingFrameApplicationComponents or
        /// TracingObjectFrameComponents.
        /// </summary>
        public const string UndoManager                      = "Siemens.Automation.CommonServices.UndoManager";
        /// <summary>
        /// The only name here two segments deep, nested below UndoManager's value.
        /// </summary>
        public const string UndoManagerStackItems            = "Siemens.Automation.CommonServices.UndoManager.StackItems";

        // Service support
        public const string GenericBrowser                   = "Siemens.Automation.CommonServices.GenericBrowser";
        /// <summary>
        /// Separate from GenericBrowser; neither value is a prefix of the other.
        /// </summary>
        public const string Browsing                         = "Siemens.Automation.CommonServices.Browsing";
        /// <summary>
        /// Differs from TracingDomainServicesComponents.CompareTree, which lives under
        /// DomainServices.Bracket.
        /// </summary>
        public const string Compare                          = "Siemens.Automation.CommonServices.Compare";
        public const string Scripting                        = "Siemens.Automation.CommonServices.Scripting";
        public const string DataExchange                     = "Siemens.Automation.CommonServices.DataExchange";
        public const string Migration                        = "Siemens.Automation.CommonServices.Migration";
        public const string ApplicationResourceLimits        = "Siemens.Automation.CommonServices.ApplicationResourceLimits";
        public const string ReleaseManagement                = "Siemens.Automation.CommonServices.ReleaseManagement";
    }
}
