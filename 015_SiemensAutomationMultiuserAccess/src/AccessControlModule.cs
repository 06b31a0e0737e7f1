/*
 * Registers the access control server's Ninject bindings. These cover the service contract
 * implementation, logging, the parsed command-line options, the host box, WCF error handling and
 * Program itself. Program.Main loads this module into the kernel with the other modules, then
 * resolves Program from it, so each binding here is in place before anything is resolved.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Siemens.Automation.Multiuser.AccessControl.Configuration;
using Siemens.Automation.Multiuser.AccessControl.ErrorHandling;
using Siemens.Automation.Multiuser.AccessControl.Logging;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using log4net;
using Ninject;
using Ninject.Modules;

namespace Siemens.Automation.Multiuser.AccessControl
{
    class AccessControlModule : NinjectModule
    {
        private readonly CommandLineOptions m_CommandLineOptions;

        public AccessControlModule(CommandLineOptions commandLineOptions)
        {
            m_CommandLineOptions = commandLineOptions;
        }

        public override void Load()
        {
            Bind<IAccessControlContract>().To<AccessControlService>();

            // Making the provider a singleton means every ILog request goes through the same
            // AccessControlLogProvider instance.
            Bind<AccessControlLogProvider>().ToSelf().InSingletonScope();
            Bind<ILog>().ToProvider<AccessControlLogProvider>();

            // The options parsed in Main are bound as a constant, so Program and any other
            // consumer receive that exact instance.
            Bind<CommandLineOptions>().ToConstant(m_CommandLineOptions).InSingletonScope();

            Bind<AccessControlHostBox>().ToSelf();

            Bind<IErrorHandler>().To<AccessControlServerErrorHandler>();
            Bind<IFaultProvider>().To<AccessControlServerFaultProvider>();
            // The error handler and fault provider bound just above are what this behavior's
            // dependencies resolve to when the host applies it.
            Bind<IServiceBehavior>().To<ErrorHandlerBehavior>();

            Bind<Program>().ToSelf();
        }
    }
}
