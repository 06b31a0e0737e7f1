/*
 * Drives the report viewer's view models through a Ninject kernel set up in the constructor. The
 * IO service is a non-public type created by reflection. The view manager records each folder it
 * is asked to open in m_OpenedDirectories. The settings are one shared singleton backed by the
 * application's real settings store. The constructor snapshots five stored settings and Dispose
 * writes them back and saves them, because the tests change and persist those values.
 * OpenAsDropped does what dropping a file on the window does: it gets a main window view model
 * from the factory and opens the path in it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Ninject;
using Siemens.Automation.Diagnostics.Report.Viewer.DI;
using Siemens.Automation.Diagnostics.Report.Viewer.IO;
using Siemens.Automation.Diagnostics.Report.Viewer.Settings;
using Siemens.Automation.Diagnostics.Report.Viewer.View;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;
using Xunit;

namespace Siemens.Automation.Tests.ReportViewer
{
    /// <summary>
    /// The viewer's view models wired as DiagnosticsReportViewerModule wires them (that module names
    /// the XAML main window and stays out of the build); the WPF host's view manager records calls.
    /// </summary>
    public class ViewerTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "ViewerTests-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> m_OpenedDirectories = new List<string>();
        private readonly StandardKernel m_Kernel = new StandardKernel();
        /// <summary>
        /// The real, per-user store; tests that call Save or Reload act on the user's persisted
        /// viewer settings.
        /// </summary>
        private readonly ApplicationSettingsBase m_Store = SettingsStore();
        private readonly object[] m_SavedSettings;

        public ViewerTests()
        {
            Directory.CreateDirectory(m_Folder);
            // The snapshot is taken before any test writes, in the same order as SettingNames, so
            // Dispose can restore by index.
            m_SavedSettings = SettingNames.Select(name => m_Store[name]).ToArray();

            m_Kernel.Bind<IViewModelFactory>().ToConstant(new ViewModelFactory(m_Kernel));
            // The second argument lets Activator use a non-public constructor; the type is looked
            // up by full name in the assembly that holds AbstractIoService.
            m_Kernel.Bind<IIoService>().ToConstant((IIoService)Activator.CreateInstance(
                typeof(AbstractIoService).Assembly.GetType("Siemens.Automation.Diagnostics.Report.Viewer.IO.ReportViewerIoService"), true));
            m_Kernel.Bind<IReportViewerViewManager>().ToConstant(WpfHostStandIns.ViewManager(m_OpenedDirectories));
            m_Kernel.Bind<MainWindowViewModel>().ToSelf();
            m_Kernel.Bind<ISettings>().To<DiagnosticsReportViewerSettings>().InSingletonScope();
        }

        public void Dispose()
        {
            // The user's own viewer settings are put back.
            for (int i = 0; i < SettingNames.Length; i++)
            {
                m_Store[SettingNames[i]] = m_SavedSettings[i];
            }
            // Save persists the restored values; without it the values written by the tests would
            // stay in the store.
            m_Store.Save();
            m_Kernel.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// The order must stay aligned with m_SavedSettings, which is indexed by position.
        /// </summary>
        private static readonly string[] SettingNames = { "ViewFullReport", "MainWindowWidth", "MainWindowHeight", "MainWindowMaximized", "ReportListExpanded" };

        /// <summary>The viewer's settings store (Properties.Settings.Default).</summary>
        private static ApplicationSettingsBase SettingsStore()
        {
            var type = typeof(ISettings).Assembly.GetType("Siemens.Automation.Diagnostics.Report.Viewer.Properties.Settings");
            // Default is a static property, hence the null target.
            return (ApplicationSettingsBase)type.GetProperty("Default").GetValue(null);
        }

        /// <summary>A .dr with a report per reason, each with its own exception.</summary>
        private string DrFile(params string[] reasons)
        {
            string path = Path.Combine(m_Folder, "bundle.dr");
            var bundle = Guid.NewGuid();
            ReportFiles.WriteMultiReport(path, reasons.Select(reason =>
            {
                var id = Guid.NewGuid();
                return new KeyValuePair<Guid, string>(id, ReportFiles.ReportXml(reason, id, bundle, DateTime.UtcNow, "5.4.3.2",
                    ReportFiles.ExceptionItem("Exception", "System.Exception", "failure in " + reason, "Run")));
            }).ToList());
            return path;
        }

        private MainWindowViewModel OpenAsDropped(string path)
        {
            var mainWindow = m_Kernel.Get<IViewModelFactory>().CreateMainWindowViewModel();
            mainWindow.OpenFile(path);
            return mainWindow;
        }

        [Fact]
        public void DroppedFileListsItsReportsSortedByReason()
        {
            string path = DrFile("alpha", "Portal", "Beta");

            var bundle = OpenAsDropped(path).CurrentReportBundle;

            Assert.Equal(new[] { "Portal", "Beta", "alpha" }, bundle.Reports.Select(r => r.Reason));
            // Opening a file selects the first listed report.
            Assert.Same(bundle.Reports.First(), bundle.SelectedReport);
            var report = bundle.Reports.First();
            Assert.Equal("5.4.3.2", report.Version);
            Assert.Equal("main", report.BranchName);
            Assert.Equal("bundle.dr", report.FileName);
            Assert.Equal("failure in Portal", report.Exceptions.Single().Message);
            Assert.Contains("5.4.3.2", report.HtmlReport);
        }

        [Fact]
        public void SwitchingToStackTraceIsSavedInTheSettings()
        {
            // Starting from the full report makes the uncheck below a real change.
            m_Kernel.Get<ISettings>().ViewFullReport = true;
            var reports = OpenAsDropped(DrFile("Crash", "Hang")).CurrentReportBundle.Reports.ToList();
            string fullReport = reports[0].HtmlReport;

            reports[0].ViewFullReportIsChecked = false;

            Assert.NotEqual(fullReport, reports[0].HtmlReport);
            Assert.Contains("failure in Hang", reports[0].HtmlReport);
            // The stack-trace view leaves out the version that the full report shows.
            Assert.DoesNotContain("5.4.3.2", reports[0].HtmlReport);
            // The setting is shared, so unchecking one report unchecks the others too.
            Assert.False(reports[1].ViewFullReportIsChecked);
            m_Store.Reload();
            // Reload drops in-memory values and reads the persisted ones, so a fresh settings
            // object seeing false proves the switch was saved.
            Assert.False(new DiagnosticsReportViewerSettings().ViewFullReport);
        }

        [Fact]
        public void OpenDirectoryGoesToTheViewManager()
        {
            string path = DrFile("Crash");
            var report = OpenAsDropped(path).CurrentReportBundle.SelectedReport;

            report.OpenDirectoryCommand.Execute(null);

            // The view manager is asked for the folder that holds the opened .dr file.
            Assert.Equal(new[] { m_Folder }, m_OpenedDirectories);
        }

        [Fact]
        public void WindowSizeAndStateAreSavedAndRestored()
        {
            // The setters on the returned state must write through to the settings, because Reload
            // below discards anything that was not saved.
            var saved = new MainWindowLogic(m_Kernel.Get<IIoService>(), m_Kernel.Get<ISettings>()).GetSavedWindowState();
            saved.Width = 812;
            saved.Height = 634;
            saved.IsMaximized = true;

            m_Store.Reload();
            var restored = new MainWindowLogic(m_Kernel.Get<IIoService>(), new DiagnosticsReportViewerSettings()).GetSavedWindowState();

            Assert.Equal(new object[] { 812, 634, true }, new object[] { restored.Width, restored.Height, restored.IsMaximized });
        }
    }
}
