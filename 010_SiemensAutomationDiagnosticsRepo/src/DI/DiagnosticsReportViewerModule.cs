/*
 * Ninject module that wires the viewer's services when the kernel loads it. The two factories are
 * created by hand around the module's kernel and bound as constants, so every request gets that
 * same instance. The I/O service, view manager and settings are singletons, while the dispatcher,
 * the main window view model and the two logic classes get a new instance per request.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.IO;
using Siemens.Automation.Diagnostics.Report.Viewer.Settings;
using Siemens.Automation.Diagnostics.Report.Viewer.Threading;
using Siemens.Automation.Diagnostics.Report.Viewer.View;
using Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;
using Ninject.Modules;

namespace Siemens.Automation.Diagnostics.Report.Viewer.DI
{
    public class DiagnosticsReportViewerModule : NinjectModule
    {
        public override void Load()
        {
            ViewModelFactory viewModelFactory = new ViewModelFactory(Kernel);
            this.Bind<IViewModelFactory>().ToConstant(viewModelFactory);
            ViewFactory viewFactory = new ViewFactory(Kernel);
            Bind<IViewFactory>().ToConstant(viewFactory);

            Bind<IDispatcher>().To<AppDispatcher>();
            Bind<IIoService>().To<ReportViewerIoService>().InSingletonScope();

            Bind<IReportViewerViewManager>().To<ReportViewerViewManager>().InSingletonScope();
            Bind<MainWindowViewModel>().ToSelf();

            Bind<IMainWindowLogic>().To<MainWindowLogic>();

            Bind<ISettings>().To<DiagnosticsReportViewerSettings>().InSingletonScope();

            Bind<IReportBundleControlLogic>().To<ReportBundleControlLogic>();
        }
    }
}
