/*
 * Window-level behaviour for the main window. Initialize stores the window and subscribes to its
 * Drop event, and a file drop then opens at most one file through the window's view model. Saved
 * window state is read straight from settings, so WindowBase writes size changes into whatever
 * object MainWindowState returns.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.IO;
using Siemens.Automation.Diagnostics.Report.Viewer.Util;
using Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces;
using Siemens.Automation.Diagnostics.Report.Viewer.Settings;
using System;
using System.Linq;
using System.Windows;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    public class MainWindowLogic : IMainWindowLogic
    {
        private readonly IIoService m_IoService;
        private readonly ISettings m_Settings;

        private IMainWindow m_MainWindow;

        public MainWindowLogic(IIoService ioService, ISettings settings)
        {
            if (ioService == null)
            {
                throw new ArgumentNullException(nameof(ioService));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            m_IoService = ioService;
            m_Settings = settings;
        }

        public virtual void Initialize(IMainWindow mainWindow)
        {
            if (mainWindow == null)
            {
                throw new ArgumentNullException(nameof(mainWindow));
            }

            m_MainWindow = mainWindow;
            m_MainWindow.Drop += HandleDrop;
        }

        public ISavedWindowState GetSavedWindowState()
        {
            return m_Settings.MainWindowState;
        }

        private void HandleDrop(object sender, DragEventArgs e)
        {
            // Drops that carry no file list, such as dragged text, are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only paths whose extension is ".dr" and that exist are kept, and the first of
                // them is taken. For example, dropping a.txt, b.dr (missing) and c.dr opens c.dr
                // only, and nothing opens if no path qualifies.
                string droppedFile =
                    ((string[])e.Data.GetData(DataFormats.FileDrop))
                        .Where(path => m_IoService.PathGetExtension(path) == ".dr")
                        .Where(path => m_IoService.FileExists(path))
                        .FirstOrDefault();

                if (!string.IsNullOrEmpty(droppedFile))
                {
                    m_MainWindow.ViewModel.OpenFile(droppedFile);
                }
            }
        }
    }
}
