/*
 * Component names for the object frame. Base is the shared root prefix with an ObjectFrame
 * segment, and each other name adds one segment to Base's value.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is a static helper class containing object frame tracing components names.")]
    public static class TracingObjectFrameComponents
    {
        public const string Base               = "Siemens.Automation.ObjectFrame";
        public const string ChangeList         = "Siemens.Automation.ObjectFrame.ChangeList";
        public const string ChangeService      = "Siemens.Automation.ObjectFrame.ChangeService";
        /// <summary>
        /// The value ends in Collections, plural, while the constant name is singular.
        /// </summary>
        public const string Collection         = "Siemens.Automation.ObjectFrame.Collections";
        /// <summary>
        /// A sibling of Collections, not nested below it; its value does not start with the
        /// Collections value.
        /// </summary>
        public const string CollectionPage     = "Siemens.Automation.ObjectFrame.CollectionPage";
        public const string Conversion         = "Siemens.Automation.ObjectFrame.Conversion";
        public const string Delete             = "Siemens.Automation.ObjectFrame.Delete";
        public const string Events             = "Siemens.Automation.ObjectFrame.Events";
        public const string Filter             = "Siemens.Automation.ObjectFrame.Filter";
        public const string Persistence        = "Siemens.Automation.ObjectFrame.Persistence";
        public const string Private            = "Siemens.Automation.ObjectFrame.Private";
        public const string TextualReferences  = "Siemens.Automation.ObjectFrame.TextualReferences";
        /// <summary>
        /// Shares the Undo name with TracingFrameApplicationComponents, but the values differ in
        /// the middle segment.
        /// </summary>
        public const string Undo               = "Siemens.Automation.ObjectFrame.Undo";
        public const string NameService         = "Siemens.Automation.ObjectFrame.NameService";
    }
}
