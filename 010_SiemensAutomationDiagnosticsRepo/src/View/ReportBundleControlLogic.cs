/*
 * Default logic for the report bundle control: Initialize receives the view and does nothing, and
 * the method is virtual so subclasses can extend it.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.Util;
using Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces;
using System.Windows;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    public class ReportBundleControlLogic : Interfaces.IReportBundleControlLogic
    {
        public virtual void Initialize(Interfaces.IReportBundleControl view)
        {
        }
    }
}
