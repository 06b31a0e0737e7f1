/*
 * Opens the dialogs the diagnostics UI needs: a Windows Forms folder picker that returns the
 * chosen path, and modal WPF windows for message box and browser view models. Each WPF window uses
 * the view model as its DataContext and is owned by the current application's main window, so it
 * needs a running WPF Application; Program creates the ViewManager right after InitializeWpfUi.
 */
using System;
using System.Windows.Forms;
using Siemens.Automation.Diagnostics.Diagnostics;
using Siemens.Automation.Diagnostics.Diagnostics.NewUI.ViewModel;
using Siemens.Automation.Diagnostics.Diagnostics.NewUI.View;
using Siemens.Automation.UI.Common.WPF.View;

namespace Siemens.Automation.Diagnostics.UI
{
    public class ViewManager
    {
        /// <summary>
        /// Returns true with the picked path only on OK; any other result gives false and a null
        /// path, and a null currentPath leaves the dialog's start folder unchanged.
        /// </summary>
        public bool ShowFolderBrowserDialog(string currentPath, out string result)
        {
            var folderBrowserDialog = new FolderBrowserDialog();

            if (currentPath != null)
            {
                folderBrowserDialog.SelectedPath = currentPath;
            }

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                result = folderBrowserDialog.SelectedPath;
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }

        public void ShowView(Siemens.Automation.UI.Common.ViewModel.MessageBoxViewModel viewModel)
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            var window = new Siemens.Automation.UI.Common.WPF.View.MessageBox
            {
                DataContext = viewModel,
                Owner = System.Windows.Application.Current.MainWindow
            };
            // ShowDialog blocks until the window closes, and its result is ignored.
            _ = window.ShowDialog();
        }

        public void ShowView(BrowserViewModel viewModel)
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            var window = new BrowserWindow
            {
                DataContext = viewModel,
                Owner = System.Windows.Application.Current.MainWindow
            };
            _ = window.ShowDialog();
        }
    }
}
