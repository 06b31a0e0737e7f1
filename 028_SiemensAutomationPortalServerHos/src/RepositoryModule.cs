/*
 * Registers the repository server's dependency bindings with Ninject. The settings objects handed
 * to the constructor are bound as constants, so every consumer sees those same instances. Many
 * infrastructure services are singletons, while the host box, the service contract implementation
 * and the error handling types get a new instance per request. Which role provider is bound, and
 * whether the access-control facade and role-resolver workflow are bound at all, depends on the
 * access-control feature flag at load time. Three service behaviors are registered for one
 * interface so the host box receives them together as its behavior array.
 */
using log4net;
using Ninject.Modules;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Server.Common.Alerts;
using Siemens.Automation.Multiuser.Server.Common.ErrorHandling;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Hosting;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Security.Audit;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.Host.Alerts;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Host.ErrorHandling;
using Siemens.Automation.Portal.Server.Host.Logging;
using Siemens.Automation.Portal.Server.Host.PerformanceMonitoring;
using Siemens.Automation.Portal.Server.Host.ProcessManagement;
using Siemens.Automation.Portal.Server.Host.Security;
using Siemens.Automation.Portal.Server.ServiceContract;
using System.IdentityModel.Policy;
using System.ServiceModel.Description;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.AccessControl.Facade;
using Siemens.Automation.Multiuser.AccessControl.Security;
using System.ServiceModel.Dispatcher;

namespace Siemens.Automation.Portal.Server.Host
{
    class RepositoryModule : NinjectModule
    {
        readonly ServerSettings m_ServerSettings;
        readonly ProjectContractConfiguration m_ProjectContractConfiguration;


        public RepositoryModule(ServerSettings serverSettings, ProjectContractConfiguration projectContractConfiguration)
        {
            m_ServerSettings = serverSettings;
            m_ProjectContractConfiguration = projectContractConfiguration;
        }

        public override void Load()
        {
            Bind<ServerSettings>().ToConstant(m_ServerSettings);
            Bind<ProjectContractConfiguration>().ToConstant(m_ProjectContractConfiguration);
            // The log provider is a singleton, so ILog values requested through it come from one
            // shared provider instance.
            Bind<RepositoryLogProvider>().ToSelf().InSingletonScope();
            Bind<AccessControlServerSettings>().ToSelf().InSingletonScope();
            Bind<ILog>().ToProvider<RepositoryLogProvider>();
            Bind<ISubprocessFactory>().To<SubprocessFactory>();
            Bind<IAccessControlProcessFactory>().To<AccessControlProcessFactory>();
            Bind<IPerfmon>().ToProvider<PerfmonProvider>().InSingletonScope();
            Bind<IAlertService>().To<PortalAlertService>().InSingletonScope();
            // ServerFolders is shared, so ProjectFolderManager and ProjectRepositoryDbStorage
            // resolve their paths from one instance.
            Bind<ServerFolders>().ToSelf().InSingletonScope();
            Bind<RepositoryHostBox>().ToSelf();
            Bind<ProjectRepositoryTimeOutConfig>().To<PortalServerTimeOutConfig>();
            Bind<DbStorage>().To<ProjectRepositoryDbStorage>();
            Bind<ProjectRepositoryResourceLimits>().To<PortalServerResourceLimitsConfigs>();
            // The port pool has no scope and is built by its provider on each request.
            Bind<IPortPool>().ToProvider<PortPoolProvider>();
            Bind<IProcessManager>().To<ProcessManager>().InSingletonScope();
            Bind<IAccessControlProcessManager>().To<AccessControlProcessManager>().InSingletonScope();
            Bind<IProjectFolderManager>().To<ProjectFolderManager>().InSingletonScope();
            Bind<ResourceLimits>().ToSelf().InSingletonScope();

            Bind<IProjectRepositoryContract>().To<ProjectRepositoryService>();
            Bind<IErrorHandler>().To<PortalServerErrorHandler>();
            Bind<IFaultProvider>().To<PortalServerFaultProvider>();

            // Evaluated once when the module loads; a later change in the flag does not alter
            // these bindings.
            if (AccessControlFeatureSet.IsEnabled())
            {
                Bind<IAccessControlCommunicationFacade>().ToMethod(CreateCommunicationFacade).InSingletonScope();
                // One binding for both interfaces, so in singleton scope IRoleProvider and
                // IRoleResolver resolve to the same object.
                Bind<IRoleProvider, IRoleResolver>().To<RepositoryAccessControlRoleProvider>().InSingletonScope();
                Bind<IRoleResolverWorkFlow>().To<RoleResolverWorkFlow>().InSingletonScope();
            }
            else
            {
                Bind<IRoleProvider, IRoleResolver>().To<RepositoryRoleProvider>().InSingletonScope();
            }

            Bind<IAuthorizationPolicy>().To<AclRolesPolicy>().InSingletonScope();
            // Each of these adds to the IServiceBehavior set rather than replacing the previous
            // binding.
            Bind<IServiceBehavior>().To<ErrorHandlerBehavior>();
            Bind<IServiceBehavior>().ToProvider<SecurityAuditBehaviorProvider>();
            Bind<IServiceBehavior>().ToProvider<ServiceAuthorizationBehaviorProvider>();
        }

        static IAccessControlCommunicationFacade CreateCommunicationFacade(Ninject.Activation.IContext context)
        {
            // Invoked by the singleton binding above, so the facade is created once, with a null
            // constructor argument.
            return new AccessControlCommunicationFacade(null);
        }

    }
}
