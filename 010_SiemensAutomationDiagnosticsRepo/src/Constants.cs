namespace Siemens.Automation.Diagnostics.Report.Viewer
{
    public static class Constants
    {
        /// <summary>
        /// File pattern for Diagnostics Reports.
        /// </summary>
        public const string DiagnosticsReportFilePattern = "*.dr";

        /// <summary>
        /// File extension for Diagnostics Reports.
        /// </summary>
        public const string DiagnosticsReportFileExtension = ".dr";

        /// <summary>
        /// Name of directory in user's temp directory that the Report Viewer will create for use 
        /// storing miscellaneous temporary files.
        /// </summary>
        public const string ViewerTempDirectoryName = "TIA Diagnostics Report Viewer";
    }
}
