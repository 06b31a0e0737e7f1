using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using Siemens.Automation.Diagnostics.Report.Transform;
using Siemens.Automation.Diagnostics.Report.Transform.Model;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel;
using Siemens.Automation.Diagnostics.Report.Viewer.DI;
using Siemens.Automation.Diagnostics.Report.Viewer.Extensions;
using Siemens.Automation.Diagnostics.Report.Viewer.IO;

namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    /// <summary>
    /// View model of the main window: opens a diagnostics report file (.dr) and shows its reports
    /// as the current report bundle.
    /// </summary>
    public class MainWindowViewModel : WindowViewModel
    {
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IIoService m_IoService;
        private readonly IReportViewerViewManager m_ViewManager;
        private readonly IDiagnosticsReportReader m_ReportReader = new DiagnosticsReportReader();

        private ReportBundleViewModel m_CurrentReportBundle;

        /// <summary>
        /// The bundle of the file opened last; null until a file is opened.
        /// </summary>
        public ReportBundleViewModel CurrentReportBundle
        {
            get => m_CurrentReportBundle;
            set => UpdateProperty(ref m_CurrentReportBundle, value, () => CurrentReportBundle);
        }

        public MainWindowViewModel(IViewModelFactory viewModelFactory, IIoService ioService, IReportViewerViewManager viewManager)
        {
            if (viewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(viewModelFactory));
            }

            if (ioService == null)
            {
                throw new ArgumentNullException(nameof(ioService));
            }

            if (viewManager == null)
            {
                throw new ArgumentNullException(nameof(viewManager));
            }

            m_ViewModelFactory = viewModelFactory;
            m_IoService = ioService;
            m_ViewManager = viewManager;
        }

        /// <summary>
        /// Reads the report file and makes its reports the current bundle. A file that cannot be
        /// read as a report is reported through the view manager and leaves the current bundle.
        /// </summary>
        public void OpenFile(string path)
        {
            IDiagnosticsReportBundle bundle;
            try
            {
                using (Stream stream = m_IoService.FileOpen(path, FileMode.Open))
                {
                    bundle = m_ReportReader.ReadDiagnosticsReportFile(stream);
                }
            }
            catch (DiagnosticsReportReaderException e)
            {
                ShowError(path, e.Message);
                return;
            }
            catch (IOException e)
            {
                ShowError(path, e.Message);
                return;
            }

            List<ReportViewModel> reports = bundle.Reports.Select(report => CreateReportViewModel(path, report)).ToList();
            CurrentReportBundle = m_ViewModelFactory.CreateReportBundleViewModel(this, reports);
        }

        private ReportViewModel CreateReportViewModel(string path, IDiagnosticsReport report)
        {
            ReportViewModel viewModel = m_ViewModelFactory.CreateReportViewModel(this, GetFullReportHtml(report), GetStackTraceHtml(report));

            viewModel.ReportId = report.ReportId;
            viewModel.ReportBundleId = report.ReportBundleId;
            viewModel.Reason = report.Reason;
            viewModel.Version = report.FileVersion;
            viewModel.BuildDefinition = report.BuildDefinition;
            viewModel.BranchName = report.BranchName;
            viewModel.Time = report.OcurredDate;
            viewModel.Exceptions = report.Exception.Flatten();
            viewModel.FullFileName = path;
            viewModel.FileName = m_IoService.PathGetFileName(path);
            viewModel.FileLastWriteTime = m_IoService.FileGetLastWriteTime(path);

            return viewModel;
        }

        private void ShowError(string path, string message)
        {
            m_ViewManager.ShowView(new MessageBoxViewModel(
                $"The file '{path}' could not be opened as a diagnostics report: {message}",
                "Diagnostics Report Viewer",
                MessageBoxButton.OK,
                MessageBoxImage.Error));
        }

        #region HTML

        /// <summary>
        /// The report's data followed by its exceptions.
        /// </summary>
        private static string GetFullReportHtml(IDiagnosticsReport report)
        {
            StringBuilder html = new StringBuilder("<html><body>");
            html.Append("<h2>").Append(Encode(report.Reason)).Append("</h2><table>");
            AppendRow(html, "Report id", report.ReportId.ToString());
            AppendRow(html, "Report bundle id", report.ReportBundleId.ToString());
            AppendRow(html, "Date", report.OcurredDate.ToString());
            AppendRow(html, "File version", report.FileVersion);
            AppendRow(html, "Build reason", report.BuildReason);
            AppendRow(html, "Changeset", report.Changeset);
            AppendRow(html, "Configuration", report.Configuration);
            AppendRow(html, "Build definition", report.BuildDefinition);
            AppendRow(html, "Build label", report.BuildLabel);
            AppendRow(html, "Branch", report.BranchName);
            html.Append("</table>");
            AppendExceptions(html, report);
            return html.Append("</body></html>").ToString();
        }

        /// <summary>
        /// Only the report's exceptions, each with its call stack.
        /// </summary>
        private static string GetStackTraceHtml(IDiagnosticsReport report)
        {
            StringBuilder html = new StringBuilder("<html><body>");
            AppendExceptions(html, report);
            return html.Append("</body></html>").ToString();
        }

        private static void AppendExceptions(StringBuilder html, IDiagnosticsReport report)
        {
            foreach (IExceptionInfo exception in report.Exception.Flatten())
            {
                html.Append("<h3>").Append(Encode(exception.Type)).Append(": ").Append(Encode(exception.Message)).Append("</h3><pre>");
                foreach (IStackFrame frame in exception.CallStack)
                {
                    html.Append("   at ").Append(Encode(frame.Class)).Append('.').Append(Encode(frame.MethodName));
                    if (!string.IsNullOrEmpty(frame.FileName))
                    {
                        html.Append(" in ").Append(Encode(frame.FileName)).Append(':').Append(Encode(frame.LineNumber));
                    }
                    html.Append('\n');
                }
                html.Append("</pre>");
            }
        }

        private static void AppendRow(StringBuilder html, string name, string value)
        {
            html.Append("<tr><td>").Append(Encode(name)).Append("</td><td>").Append(Encode(value)).Append("</td></tr>");
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        #endregion
    }
}
