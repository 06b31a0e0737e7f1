/*
 * Property names passed with the settings change notifications; each string equals both the
 * raising property's name and its key in the application settings store.
 */
namespace Siemens.Automation.Diagnostics.Report.Viewer.Settings
{
    public static class SettingsNames
    {
        public const string ViewFullReport = "ViewFullReport";
        public const string MainWindowWidth = "MainWindowWidth";
        public const string MainWindowHeight = "MainWindowHeight";
        public const string MainWindowMaximized = "MainWindowMaximized";
        public const string ReportListExpanded = "ReportListExpanded";
    }
}
