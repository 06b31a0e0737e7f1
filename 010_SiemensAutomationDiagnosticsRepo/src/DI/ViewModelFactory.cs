/*
 * Resolves each view model from the kernel, handing the caller's values over as Ninject
 * ConstructorArguments matched by parameter name. Because MainWindowViewModel is bound per
 * request, each CreateMainWindowViewModel call returns a new instance.
 */
using System.Collections.Generic;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;
using Ninject;
using Ninject.Parameters;

namespace Siemens.Automation.Diagnostics.Report.Viewer.DI
{
    public class ViewModelFactory : AbstractFactory, IViewModelFactory
    {
        public ViewModelFactory(Ninject.IKernel kernel) : base(kernel)
        {
        }

        public MainWindowViewModel CreateMainWindowViewModel()
        {
            return Kernel.Get<MainWindowViewModel>();
        }

        public ReportBundleViewModel CreateReportBundleViewModel(MainWindowViewModel parentViewModel, IEnumerable<ReportViewModel> reports)
        {
            // The strings "parentViewModel" and "reports" must equal the constructor parameter
            // names; a mismatch only shows up when the kernel resolves the type at run time.
            return Kernel.Get<ReportBundleViewModel>(new ConstructorArgument("parentViewModel", parentViewModel), new ConstructorArgument("reports", reports));
        }

        public ReportViewModel CreateReportViewModel(MainWindowViewModel parentViewModel, string fullReportHtml, string stackTraceReportHtml)
        {
            return Kernel.Get<ReportViewModel>(new ConstructorArgument("parentViewModel", parentViewModel), new ConstructorArgument("fullReportHtml", fullReportHtml), new ConstructorArgument("stackTraceReportHtml", stackTraceReportHtml));
        }
    }
}
