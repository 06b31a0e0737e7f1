/*
 * Lets logic place a control into the report bundle's left panel.
 */
using System.Windows;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces
{
    public interface IReportBundleControl
    {
        void SetLeftPanel(FrameworkElement control);
    }
}
