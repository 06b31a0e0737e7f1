using System;
using Siemens.Automation.Diagnostics.Report.Viewer.DI;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    /// <summary>
    /// The main window part of the view manager; it names MainWindow (MainWindow.xaml.cs), so it
    /// builds only together with the XAML views.
    /// </summary>
    public partial class ReportViewerViewManager : IReportViewerViewManager
    {
        private readonly IViewFactory m_ViewFactory;

        public ReportViewerViewManager(IViewFactory viewFactory)
        {
            if (viewFactory == null)
            {
                throw new ArgumentNullException(nameof(viewFactory));
            }

            m_ViewFactory = viewFactory;
        }

        public void ShowView(MainWindowViewModel viewModel)
        {
            MainWindow window = m_ViewFactory.CreateMainWindow(viewModel);
            window.Show();
        }
    }
}
