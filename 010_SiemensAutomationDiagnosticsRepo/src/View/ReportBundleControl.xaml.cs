/*
 * User control that shows a report bundle, with a replaceable left panel and an HTML report area.
 * The constructor checks its dependencies, loads the XAML, watches the HTML control's DataContext
 * and then passes itself to its logic object. Each DataContext change starts a 100 ms one-shot
 * timer, and when it fires, focus moves to the report list panel through the dispatcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;
using Siemens.Automation.Diagnostics.Report.Viewer.Threading;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    /// <summary>
    /// Interaction logic for ReportBundleControl.xaml
    /// </summary>
    public partial class ReportBundleControl : UserControl, IReportBundleControl
    {
        private readonly Interfaces.IReportBundleControlLogic m_ViewLogic;
        private readonly IDispatcher m_Dispatcher;

        public ReportBundleControl(Interfaces.IReportBundleControlLogic viewLogic, IDispatcher dispatcher)
        {
            if (viewLogic == null)
            {
                throw new ArgumentNullException(nameof(viewLogic));
            }

            if (dispatcher == null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }

            m_ViewLogic = viewLogic;
            m_Dispatcher = dispatcher;

            InitializeComponent();

            htmlReportControl.DataContextChanged += HtmlReportControl_DataContextChanged;

            m_ViewLogic.Initialize(this);
        }

        private void HtmlReportControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Delay(100)
                .ContinueWith(_ => 
                {
                    // The timer's Elapsed event runs on a pool thread, so the focus call is
                    // marshalled to the UI thread via the dispatcher.
                    m_Dispatcher.Invoke(() => 
                    {
                        return panel_ReportList.Focus();
                    });
                });
        }

        public static Task Delay(double milliseconds)
        {
            // The returned task completes once, when the single-shot timer elapses, and
            // TrySetResult avoids an exception if Elapsed were raised again.
            var tcs = new TaskCompletionSource<bool>();
            var timer = new System.Timers.Timer();
            timer.Elapsed += (obj, args) =>
            {
                tcs.TrySetResult(true);
            };
            timer.Interval = milliseconds;
            timer.AutoReset = false;
            timer.Start();
            return tcs.Task;
        }

        public void SetLeftPanel(FrameworkElement control)
        {
            // Clearing first leaves the passed control as the panel's only child.
            grid_LeftPanel.Children.Clear();
            grid_LeftPanel.Children.Add(control);
        }   
    }
}
