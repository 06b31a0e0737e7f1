/*
 * The main window's surface for logic classes: the Drop event, the menu items, the content grid
 * and the bound view model, used by IViewLogic<IMainWindow> implementations.
 */
using System.Windows;
using System.Windows.Controls;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces
{
    public interface IMainWindow
    {
        event DragEventHandler Drop;

        Menu Menu { get; }

        MenuItem FileMenu { get; }

        MenuItem ViewMenu { get; }

        Grid ContentContainer { get; }

        MainWindowViewModel ViewModel { get; }
    }
}
