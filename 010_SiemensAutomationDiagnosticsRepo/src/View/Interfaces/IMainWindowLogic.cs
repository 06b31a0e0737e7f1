/*
 * Main window logic that also returns the saved window size state.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces
{
    public interface IMainWindowLogic : IViewLogic<IMainWindow>
    {
        ISavedWindowState GetSavedWindowState();
    }
}
