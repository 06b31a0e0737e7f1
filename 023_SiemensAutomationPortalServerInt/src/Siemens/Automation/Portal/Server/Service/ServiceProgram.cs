/*
 * Runs the process as a Windows service in two dependency-injection stages. A short-lived kernel
 * with a bootstrap logger reads ServerSettings from the configuration file. A second kernel, built
 * from modules that receive those settings, then constructs the service and this class and runs
 * them. Run holds the value from Lifecycle.Acquire for as long as ServiceBase.Run blocks, and
 * log4net is shut down on any exit from the try block, including exceptions.
 */
using System;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Portal.Server.Host;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Host.Logging;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Portal.Server.Service
{
    /// <summary>
    /// The program that runs the actual service.
    /// </summary>
    internal sealed class ServiceProgram
    {
        /// <summary>
        /// Main entry point.
        /// </summary>
        public static int Main()
        {
            // The settings are read before the try, so a failed read throws out of Main before
            // LogManager.Shutdown can run.
            var settings = GetSettingsFromFile();
            try
            {
                using (var kernel = new StandardKernel(
                    new TimeOutModule(),
                    new RepositoryModule(settings, ProjectContractConfiguration.Default),
                    new ProjectRepositoryDataAccessModule(),
                    new DatabaseUpgradeModule()
                    )
                ) {
                    kernel.Bind<PerformanceProfile>().ToConstant(settings.PerformanceProfile);
                    kernel.Bind<PortalServerService>().ToSelf();
                    kernel.Bind<ServiceProgram>().ToSelf();
                    // The kernel stays alive until Run returns, which happens only once the
                    // service has stopped.
                    return kernel.Get<ServiceProgram>().Run();
                }
            }
            finally
            {
                LogManager.Shutdown();
            }
        }

        private static ServerSettings GetSettingsFromFile()
        {
            ServerSettings settings;
            using (var kernel = new StandardKernel())
            {
                // The provider is a singleton, so every ILog request in this bootstrap kernel goes
                // through the same provider instance.
                kernel.Bind<BootstrapLogProvider>().ToSelf().InSingletonScope();
                kernel.Bind<ILog>().ToProvider<BootstrapLogProvider>();
                kernel.Bind<ConfigFile>().ToSelf();
                kernel.Bind<ServerSettings>().ToSelf();
                // Read is used rather than TryRead, so a missing or unreadable file stops start-up
                // with a ConfigFileException.
                settings = kernel.Get<ConfigFile>().Read();
            }
            return settings;
        }

        private readonly PortalServerService m_Service;
        private readonly ILog m_Log;

        public ServiceProgram(PortalServerService service, ILog log)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            m_Service = service;
            m_Log = log;
        }

        public int Run()
        {
            // The handler is subscribed before the service runs, so errors on any thread are
            // logged while the service is up.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            // ServiceBase.Run blocks until the service stops, and only then is the value from
            // Acquire disposed. ExitCode is whatever the service set, which is 0 unless it was
            // changed.
            using(Lifecycle.Acquire(Lifecycle.DefaultMutexName))
            {
                System.ServiceProcess.ServiceBase.Run(m_Service);
                return m_Service.ExitCode;
            }
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            if (ex == null)
            {
                // A thrown object that is not an Exception has no message to log, so it is wrapped
                // in an InvalidOperationException that carries its string form.
                throw new InvalidOperationException(string.Format("Unhandled exception (no details): {0}", e.ExceptionObject));
            }
            m_Log.ErrorFormat("Unhandled error: {0}", ex.Message);
            m_Log.DebugFormat("Details: {0}", ex);
            // Rethrowing keeps the exception unhandled; the handler only logs it and does not keep
            // the process alive.
            throw ex;
        }
    }
}
