/*
 * Shows message boxes from their view models, returning the user's choice, and opens a directory
 * by path.
 */
using System.Windows;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    public interface IViewManager
    {
        MessageBoxResult ShowView(MessageBoxViewModel viewModel);

        void OpenDirectory(string path);
    }
}
