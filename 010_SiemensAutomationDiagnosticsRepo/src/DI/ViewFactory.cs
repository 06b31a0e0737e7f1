/*
 * Resolves MainWindow from the kernel, passing the view model as the constructor argument
 * "viewModel"; a rename of that parameter isn't caught at compile time.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.View;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;
using Ninject;
using Ninject.Parameters;

namespace Siemens.Automation.Diagnostics.Report.Viewer.DI
{
    public class ViewFactory : AbstractFactory, IViewFactory
    {
        public ViewFactory(Ninject.IKernel kernel) : base(kernel)
        {
        }

        public MainWindow CreateMainWindow(MainWindowViewModel viewModel)
        {
            return Kernel.Get<MainWindow>(new ConstructorArgument("viewModel", viewModel));
        }
    }
}
