namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    /// <summary>
    /// Base of the view models a window is bound to.
    /// </summary>
    public class WindowViewModel : NotifyObject
    {
    }
}
