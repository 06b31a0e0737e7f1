namespace Siemens.Automation.Diagnostics.Report.Transform
{
    /// <summary>
    /// Layout of a report archive, as the reader detects it.
    /// </summary>
    public enum ReportFileType
    {
        /// <summary>No report found where one of the layouts keeps it.</summary>
        Unknown,

        /// <summary>One report file at the root (or under "Portal"), without a bundle id.</summary>
        SingleReport,

        /// <summary>One report file at the root that names its bundle (ReportBundleID).</summary>
        SingleReportWithBundleId,

        /// <summary>One folder per report, named after the report id.</summary>
        MultipleReports
    }
}
