/*
 * Keeps the viewer's user settings in memory, copied once from the application settings store at
 * construction, and writes each change straight back. Every setter compares first; on a real
 * change it updates the field, copies the value into the store, calls Save and raises a change
 * notification named from SettingsNames. The window size and maximized flag are private and
 * reachable only through the RelaySavedWindowState built in the constructor, so writes through
 * MainWindowState take the same persist-and-notify path.
 */
using System.ComponentModel;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings;
using DiagnosticsReportViewerSettingsRoot = Siemens.Automation.Diagnostics.Report.Viewer.Properties.Settings;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Settings
{
    public class DiagnosticsReportViewerSettings : NotifyObject, ISettings, INotifyPropertyChanged
    {
        #region Fields

        private bool m_ViewFullReport;
        private int m_MainWindowWidth;
        private int m_MainWindowHeight;
        private bool m_MainWindowMaximized;
        private bool m_ReportBundleListExpanded;
        /// <summary>
        /// Created once, so MainWindowState returns the same object on every read.
        /// </summary>
        private RelaySavedWindowState m_MainWindowState;

        #endregion

        #region Constructors

        /// <summary>
        /// Later edits to the store made elsewhere aren't seen, since the getters read only these
        /// fields.
        /// </summary>
        public DiagnosticsReportViewerSettings()
        {
            m_ViewFullReport = DiagnosticsReportViewerSettingsRoot.Default.ViewFullReport;
            m_MainWindowWidth = DiagnosticsReportViewerSettingsRoot.Default.MainWindowWidth;
            m_MainWindowHeight = DiagnosticsReportViewerSettingsRoot.Default.MainWindowHeight;
            m_MainWindowMaximized = DiagnosticsReportViewerSettingsRoot.Default.MainWindowMaximized;
            m_ReportBundleListExpanded = DiagnosticsReportViewerSettingsRoot.Default.ReportListExpanded;

            // The delegates close over this instance's private properties, not the fields, so
            // setting MainWindowState.Width runs the MainWindowWidth setter with its Save and
            // notification.
            m_MainWindowState = new RelaySavedWindowState(
                () => MainWindowMaximized,
                v => MainWindowMaximized = v,
                () => MainWindowWidth,
                v => MainWindowWidth = v,
                () => MainWindowHeight,
                v => MainWindowHeight = v);
        }

        #endregion

        #region ISettings related

        public bool ViewFullReport
        {
            get
            {
                // Only ViewFullReport takes a lock on the instance, so its compare, store, Save
                // and notify steps don't interleave with another thread holding the same lock.
                lock (this)
                {
                    return m_ViewFullReport;
                }
            }
            set
            {
                lock (this)
                {
                    if (value != m_ViewFullReport)
                    {
                        m_ViewFullReport = value;
                        DiagnosticsReportViewerSettingsRoot.Default.ViewFullReport = value;
                        DiagnosticsReportViewerSettingsRoot.Default.Save();

                        OnPropertyChanged(SettingsNames.ViewFullReport);
                    }
                }
            }
        }

        private int MainWindowWidth
        {
            get
            {
                return m_MainWindowWidth;
            }
            set
            {
                // Equal values do nothing: setting 800 when the width is 800 neither saves nor
                // notifies, while setting 1024 stores, saves and raises MainWindowWidth.
                if (value != m_MainWindowWidth)
                {
                    m_MainWindowWidth = value;
                    DiagnosticsReportViewerSettingsRoot.Default.MainWindowWidth = value;
                    DiagnosticsReportViewerSettingsRoot.Default.Save();

                    OnPropertyChanged(SettingsNames.MainWindowWidth);
                }
            }
        }

        private int MainWindowHeight
        {
            get
            {
                return m_MainWindowHeight;
            }
            set
            {
                if (value != m_MainWindowHeight)
                {
                    m_MainWindowHeight = value;
                    DiagnosticsReportViewerSettingsRoot.Default.MainWindowHeight = value;
                    DiagnosticsReportViewerSettingsRoot.Default.Save();

                    // Notifications use the private property names, so listeners on ISettings see
                    // MainWindowWidth, MainWindowHeight or MainWindowMaximized rather than
                    // MainWindowState.
                    OnPropertyChanged(SettingsNames.MainWindowHeight);
                }
            }
        }

        private bool MainWindowMaximized
        {
            get
            {
                return m_MainWindowMaximized;
            }
            set
            {
                if (value != m_MainWindowMaximized)
                {
                    m_MainWindowMaximized = value;
                    DiagnosticsReportViewerSettingsRoot.Default.MainWindowMaximized = value;
                    DiagnosticsReportViewerSettingsRoot.Default.Save();

                    OnPropertyChanged(SettingsNames.MainWindowMaximized);
                }
            }
        }

        public ISavedWindowState MainWindowState
        {
            get
            {
                return m_MainWindowState;
            }
        }

        public bool ReportListExpanded
        {
            get
            {
                return m_ReportBundleListExpanded;
            }
            set
            {
                if (value != m_ReportBundleListExpanded)
                {
                    m_ReportBundleListExpanded = value;
                    DiagnosticsReportViewerSettingsRoot.Default.ReportListExpanded = value;
                    // Save writes the whole settings store, so every value held there is persisted
                    // together.
                    DiagnosticsReportViewerSettingsRoot.Default.Save();

                    OnPropertyChanged(SettingsNames.ReportListExpanded);
                }
            }
        }

        #endregion
    }
}
