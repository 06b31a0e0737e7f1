/*
 * View manager that can also show the main window view model.
 */
namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    public interface IReportViewerViewManager : IViewManager
    {
        void ShowView(MainWindowViewModel viewModel);
    }
}
