/*
 * Mutable implementation of IDiagnosticsReport that gives each interface getter a public setter.
 * Nothing is checked or defaulted, so unset strings and Exception stay null and both Guids stay
 * Guid.Empty.
 */
using System;

namespace Siemens.Automation.Diagnostics.Report.Transform.Model
{
    public class DiagnosticsReport : IDiagnosticsReport
    {
        public Guid ReportId { get; set; }

        public Guid ReportBundleId { get; set; }

        public string Reason { get; set; }

        public DateTime OcurredDate { get; set; }

        public string FileVersion { get; set; }

        public string BuildReason { get; set; }

        public string Changeset { get; set; }

        public string Configuration { get; set; }

        public string BuildDefinition { get; set; }

        public string BuildLabel { get; set; }

        public string BranchName { get; set; }

        public IExceptionInfo Exception { get; set; }

        /// <summary>
        /// This back-link and the bundle's Reports are set separately, so the caller must keep them
        /// consistent.
        /// </summary>
        public IDiagnosticsReportBundle Bundle { get; set; }
    }
}
