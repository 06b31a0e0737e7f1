using System;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    /// <summary>
    /// One report of a bundle: its identity, when it occurred, the product build and the exception
    /// chain.
    /// </summary>
    public interface IDiagnosticsReport
    {
        Guid ReportId { get; }

        Guid ReportBundleId { get; }

        string Reason { get; }

        DateTime OcurredDate { get; }

        string FileVersion { get; }

        string BuildReason { get; }

        string Changeset { get; }

        string Configuration { get; }

        string BuildDefinition { get; }

        string BuildLabel { get; }

        string BranchName { get; }

        /// <summary>
        /// The outermost exception, or null when the report holds none.
        /// </summary>
        IExceptionInfo Exception { get; }

        IDiagnosticsReportBundle Bundle { get; }
    }
}
