/*
 * View model for one diagnostic report, holding file details, exceptions and the HTML currently
 * shown, plus links to its bundle and the main window view model. It receives two HTML renderings
 * at construction and shows either the full one or the stack-trace one, according to
 * ViewFullReportIsChecked. That flag and the shared ViewFullReport setting are kept in step both
 * ways: changing the flag writes the setting, a setting change updates the flag, and the flag's
 * own PropertyChanged swaps HtmlReport. OpenDirectoryCommand opens the folder of FullFileName
 * through the view manager and is enabled only when a file name is set.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.IO;
using Siemens.Automation.Diagnostics.Report.Viewer.Settings;
using Siemens.Automation.Diagnostics.Report.Transform.Model;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml.Serialization;
namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    public class ReportViewModel : Common.ViewModel.ReportViewModelBase
    {
        private readonly IIoService m_IoService;
        private readonly IReportViewerViewManager m_ViewManager;
        private readonly ISettings m_Settings;
        private readonly MainWindowViewModel m_ParentViewModel;

        /// <summary>
        /// Set by ReportBundleViewModel when this report is placed in a bundle.
        /// </summary>
        private ReportBundleViewModel m_BundleViewModel;

        /// <summary>
        /// Both renderings must be non-null and never change after construction. SetHtmlReport
        /// copies one of them into HtmlReport.
        /// </summary>
        private readonly string m_FullReportHtml;
        private readonly string m_StackTraceReportHtml;

        #region Properties

        private string m_FullFileName;
        private string m_FileName;
        private string m_BranchName;
        private string m_HtmlErrorReport;
        private DateTime m_FileLastWriteTime;
        private IEnumerable<IExceptionInfo> m_Exceptions;
        private bool m_IsLatest;

        public string FullFileName
        {
            get => m_FullFileName;
            set
            {
                if (value != m_FullFileName)
                {
                    m_FullFileName = value;
                    OnPropertyChanged(nameof(FullFileName));
                }
            }
        }

        public string FileName
        {
            get => m_FileName;
            set
            {
                if (value != m_FileName)
                {
                    m_FileName = value;
                    OnPropertyChanged(nameof(FileName));
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, Time raises no change notification, so bindings do not see
        /// later assignments.
        /// </summary>
        public DateTime Time { get; set; }

        public string BranchName
        {
            get => m_BranchName;
            set
            {
                if (value != m_BranchName)
                {
                    m_BranchName = value;
                    OnPropertyChanged(nameof(BranchName));
                }
            }
        }

        public IEnumerable<IExceptionInfo> Exceptions
        {
            get => m_Exceptions;
            set => UpdateProperty(ref m_Exceptions, value, () => Exceptions);
        }

        public string HtmlReport
        {
            get => m_HtmlErrorReport;
            set
            {
                if (value != m_HtmlErrorReport)
                {
                    m_HtmlErrorReport = value;
                    OnPropertyChanged(nameof(HtmlReport));
                }
            }
        }

        public DateTime FileLastWriteTime
        {
            get => m_FileLastWriteTime;
            set
            {
                if (value != m_FileLastWriteTime)
                {
                    m_FileLastWriteTime = value;
                    OnPropertyChanged(nameof(FileLastWriteTime));
                }
            }
        }

        /// <summary>
        /// Starts true, but the constructor immediately overwrites it from settings.
        /// </summary>
        private bool m_ViewFullReportIsChecked = true;
        public bool ViewFullReportIsChecked
        {
            get
            {
                return m_ViewFullReportIsChecked;
            }
            set
            {
                // Order matters here: the field is updated before the setting is written. So if
                // the settings object raises its change event, HandleSettingsPropertyChanged
                // assigns the same value, and the equality check stops the loop.
                if (value != m_ViewFullReportIsChecked)
                {
                    m_ViewFullReportIsChecked = value;
                    m_Settings.ViewFullReport = value;
                    OnPropertyChanged(nameof(ViewFullReportIsChecked));
                }
            }
        }

        public MainWindowViewModel ParentViewModel => m_ParentViewModel;

        /// <summary>
        /// Compared by reference, so assigning the same bundle again raises no notification.
        /// </summary>
        public ReportBundleViewModel BundleViewModel
        {
            get => m_BundleViewModel;
            set
            {
                if (value != m_BundleViewModel)
                {
                    m_BundleViewModel = value;
                    OnPropertyChanged(nameof(BundleViewModel));
                }
            }
        }

        public bool IsLatest
        {
            get => m_IsLatest;
            set
            {
                if (value != m_IsLatest)
                {
                    m_IsLatest = value;
                    OnPropertyChanged(nameof(IsLatest));
                }
            }
        }

        #endregion

        #region Commands

        public ICommand OpenDirectoryCommand => m_OpenDirectoryCommand.Value;

        private readonly Lazy<RelayCommand> m_OpenDirectoryCommand;

        #endregion

        /// <summary>
        /// All six arguments are required, and a null one throws ArgumentNullException naming it.
        /// </summary>
        public ReportViewModel(IIoService ioService, IReportViewerViewManager viewManager, ISettings settings, MainWindowViewModel parentViewModel, string fullReportHtml, string stackTraceReportHtml)
        {
            if (ioService == null)
            {
                throw new ArgumentNullException(nameof(ioService));
            }

            if (viewManager == null)
            {
                throw new ArgumentNullException(nameof(viewManager));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (parentViewModel == null)
            {
                throw new ArgumentNullException(nameof(parentViewModel));
            }

            if (fullReportHtml == null)
            {
                throw new ArgumentNullException(nameof(fullReportHtml));
            }

            if (stackTraceReportHtml == null)
            {
                throw new ArgumentNullException(nameof(stackTraceReportHtml));
            }

            m_IoService = ioService;
            m_ViewManager = viewManager;
            m_Settings = settings;
            m_ParentViewModel = parentViewModel;
            m_FullReportHtml = fullReportHtml;
            m_StackTraceReportHtml = stackTraceReportHtml;
            m_OpenDirectoryCommand = RelayCommand.Lazy(OpenDirectoryCommandExecute, OpenDirectoryCommandCanExecute);

            // Subscribed before the initial sync below, so a stored setting of false already swaps
            // in the stack-trace HTML through HandlePropertyChanged.
            PropertyChanged += (s, e) => HandlePropertyChanged(e.PropertyName);

            ViewFullReportIsChecked = m_Settings.ViewFullReport;
            // Every report subscribes to the shared settings. When settings raise the change,
            // unticking the flag on one report writes false, and each other report then sets its
            // own flag and switches to stack-trace HTML.
            m_Settings.PropertyChanged += (s, e) => HandleSettingsPropertyChanged(e.PropertyName);

            // Needed for the case where the flag did not change above (setting true), since then
            // no PropertyChanged ran and HtmlReport would still be null.
            SetHtmlReport();
        }

        private void HandlePropertyChanged(string propertyName)
        {
            if (propertyName == nameof(ViewFullReportIsChecked))
            {
                SetHtmlReport();
            }
        }

        private void HandleSettingsPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(ISettings.ViewFullReport))
            {
                // The assignment goes through the property setter, which ignores an equal value
                // and otherwise writes the setting back and raises PropertyChanged.
                ViewFullReportIsChecked = m_Settings.ViewFullReport;
            }
        }

        private void SetHtmlReport()
        {
            if (ViewFullReportIsChecked)
            {
                HtmlReport = m_FullReportHtml;
            }
            else
            {
                HtmlReport = m_StackTraceReportHtml;
            }
        }

        /// <summary>
        /// A null or empty FullFileName disables the command.
        /// </summary>
        private bool OpenDirectoryCommandCanExecute()
        {
            return !string.IsNullOrEmpty(this.FullFileName);
        }

        private void OpenDirectoryCommandExecute()
        {
            // The folder is the directory part of FullFileName as returned by the IO service, and
            // the view manager opens it.
            string directory = m_IoService.PathGetDirectoryName(this.FullFileName);
            m_ViewManager.OpenDirectory(directory);
        }
    }
}
