/*
 * Holds a window's height, width and maximized flag as readable, writable state.
 */
namespace Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings
{
    public interface ISavedWindowState
    {
        bool IsMaximized { get; set; }

        int Height { get; set; }

        int Width { get; set; }
    }
}
