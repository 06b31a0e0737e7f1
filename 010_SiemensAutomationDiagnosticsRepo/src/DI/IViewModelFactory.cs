/*
 * Creates the main window, report bundle and report view models, passing the caller's parent view
 * model, reports or HTML strings into each new instance.
 */
using System.Collections.Generic;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.DI
{
    public interface IViewModelFactory
    {
        MainWindowViewModel CreateMainWindowViewModel();

        ReportBundleViewModel CreateReportBundleViewModel(MainWindowViewModel parentViewModel, IEnumerable<ReportViewModel> reports);

        ReportViewModel CreateReportViewModel(
            MainWindowViewModel parentViewModel,
            string fullReportHtml,
            string stackTraceReportHtml);
    }
}
