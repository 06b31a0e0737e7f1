/*
 * Component names for the frame application, under the shared root prefix and a FrameApplication
 * segment. CascadedProgress nests two segments below FeedbackUI, through Progress.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is a static helper class containing frame application tracing components names.")]
    public static class TracingFrameApplicationComponents
    {
        /// <summary>
        /// Not the same string as TracingObjectFrameComponents.Undo.
        /// </summary>
        public const string Undo = "Siemens.Automation.FrameApplication.Undo";
        public const string Portal = "Siemens.Automation.FrameApplication.Portal";
        public const string FeedbackUI = "Siemens.Automation.FrameApplication.FeedbackUI";
        public const string CascadedProgress = "Siemens.Automation.FrameApplication.FeedbackUI.Progress.CascadedProgress";
    }
}
