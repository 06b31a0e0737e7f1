/*
 * Builds the main window around a view model the caller already holds.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.View;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.DI
{
    public interface IViewFactory
    {
        MainWindow CreateMainWindow(MainWindowViewModel viewModel);
    }
}
