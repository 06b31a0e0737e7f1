namespace Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces
{
    /// <summary>
    /// Logic attached to the report bundle control.
    /// </summary>
    public interface IReportBundleControlLogic : IViewLogic<IReportBundleControl>
    {
    }
}
