/*
 * Viewer settings that consumers read and change, with change notifications; the window state
 * object is fixed, but its members are writable.
 */
using System.ComponentModel;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Settings
{
    public interface ISettings : INotifyPropertyChanged
    {
        bool ViewFullReport { get; set; }

        ISavedWindowState MainWindowState { get; }

        bool ReportListExpanded { get; set; }
    }
}
