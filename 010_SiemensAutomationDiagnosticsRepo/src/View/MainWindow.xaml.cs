/*
 * Main application window that hosts the report bundle view. The constructor checks its three
 * collaborators, loads the XAML, makes the main view model its DataContext and hands itself to the
 * logic object, which hooks window events. It then stretches the injected report bundle control
 * over the content grid. The control's DataContext is bound to CurrentReportBundle, and its
 * Visibility is bound to that DataContext through IsNullToVisibilityConverter. Saved size and
 * maximized state are supplied by the logic object through the WindowBase override.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Web;
using System.Windows.Markup;
using Siemens.Automation.Diagnostics.Report.Viewer.View;
using Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces;
using System.Windows.Data;
using Siemens.Automation.Diagnostics.Report.Viewer.Util;
using System.Windows.Controls.Primitives;

using System.Diagnostics.Eventing.Reader;
using Siemens.Automation.Diagnostics.Report.Viewer.Settings;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;
using Siemens.Automation.Diagnostics.Report.Viewer.Threading;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : WindowBase, IMainWindow
    {
        private readonly MainWindowViewModel m_ViewModel;
        private readonly IMainWindowLogic m_Logic;

        public MainWindowViewModel ViewModel
        {
            get { return m_ViewModel; }
        }

        public System.Windows.Controls.Menu Menu
        {
            get { return menu; }
        }

        public System.Windows.Controls.MenuItem FileMenu
        {
            get { return menu_File; }
        }

        public System.Windows.Controls.MenuItem ViewMenu
        {
            get { return menu_View; }
        }

        public Grid ContentContainer
        {
            get { return grid_content; }
        }

        public MainWindow(IDispatcher dispatcher, IMainWindowLogic logic, MainWindowViewModel viewModel, ReportBundleControl reportBundleControl)
            : base(dispatcher)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (logic == null)
            {
                throw new ArgumentNullException(nameof(logic));
            }

            if (reportBundleControl == null)
            {
                throw new ArgumentNullException(nameof(reportBundleControl));
            }

            // Both fields must be set before InitializeComponent, because loading the XAML raises
            // Initialized, whose WindowBase handler calls GetSavedWindowState, which reads
            // m_Logic.
            m_ViewModel = viewModel;
            m_Logic = logic;

            InitializeComponent();

            DataContext = viewModel;
            logic.Initialize(this);

            reportBundleControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            reportBundleControl.VerticalAlignment = VerticalAlignment.Stretch;
            // In WPF, NaN means automatic size, so together with Stretch the control fills the
            // grid cell instead of keeping a fixed size from its XAML.
            reportBundleControl.Height = double.NaN;
            reportBundleControl.Width = double.NaN;

            // Binding "." watches the control's own DataContext, which the next binding sets, so
            // Visibility follows whether the current bundle is null, as mapped by the converter.
            reportBundleControl.SetBinding(VisibilityProperty, new Binding(".") { Converter = new IsNullToVisibilityConverter() });
            reportBundleControl.SetBinding(FrameworkElement.DataContextProperty, new Binding("CurrentReportBundle"));

            grid_content.Children.Add(reportBundleControl);
        }

        protected override ISavedWindowState GetSavedWindowState()
        {
            return m_Logic.GetSavedWindowState();
        }
    }
}
