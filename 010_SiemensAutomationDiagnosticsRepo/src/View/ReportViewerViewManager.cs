using System.Diagnostics;
using System.Windows;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    /// <summary>
    /// Shows the viewer's views. The main window is shown by the part in
    /// ReportViewerViewManager.MainWindow.cs, which builds with the XAML views.
    /// </summary>
    public partial class ReportViewerViewManager : IViewManager
    {
        public MessageBoxResult ShowView(MessageBoxViewModel viewModel)
        {
            return MessageBox.Show(viewModel.Message, viewModel.Caption, viewModel.Button, viewModel.Icon);
        }

        /// <summary>
        /// Opens the folder in the system's file browser.
        /// </summary>
        public void OpenDirectory(string path)
        {
            Process.Start(path);
        }
    }
}
