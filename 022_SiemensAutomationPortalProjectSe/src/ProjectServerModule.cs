/*
 * Builds the project server's Ninject dependency graph. The constructor picks the contract-version
 * configuration from the options, and Load registers services, storage, locking, error handling,
 * WCF service behaviors and security. Every versioned project contract resolves through
 * IProjectService, which is the logging wrapper around ProjectService. Whether access control is
 * enabled decides, at load time, which role provider is bound and whether the access-control
 * facade is bound at all.
 */
namespace Siemens.Automation.Portal.Project.Server
{
    using System;
    using System.IdentityModel.Policy;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using Configuration;
    using CommonServices.ProjectDelta;
    using Multiuser.Communication.Common;
    using Locking;
    using log4net;
    using Logging;
    using Siemens.Automation.Project.Server.ServiceContract;
    using PerformanceMonitoring;
    using UploadDownload;
    using UploadDownload.RevisionManagement;
    using History;
    using Customdata;
    using Workspace;
    using Chat;
    using Multiuser.Server.Common.ErrorHandling;
    using ErrorHandling;
    using Multiuser.AccessControl.Security;
    using Multiuser.Server.Common.Alerts;
    using Multiuser.Server.Common.Configuration;
    using Multiuser.Server.Common.Security;
    using Multiuser.Server.DataAccess;
    using Ninject;
    using Ninject.Modules;
    using Security;
    using Multiuser.AccessControl.ServiceContract.Facade;
    using Multiuser.AccessControl.Facade;
    using Portal.Server.Host.Alerts;
    using Multiuser.Server.Common.Security.Audit;
    using Lifetime;

    internal class ProjectServerModule : NinjectModule
    {
        private readonly Options m_Options;
        private readonly ProjectContractConfiguration m_ProjectContractConfiguration;

        public ProjectServerModule(Options options)
        {
            m_Options = options;
            // With no supported versions in the options the default configuration is used;
            // otherwise one is built from the given list.
            m_ProjectContractConfiguration = m_Options.SupportedContractVersions == null ? ProjectContractConfiguration.Default : new ProjectContractConfiguration(m_Options.SupportedContractVersions);
        }

        public override void Load()
        {
            // ToConstant hands every request the single instance built in the constructor.
            Bind<ProjectContractConfiguration>().ToConstant(m_ProjectContractConfiguration);
            Bind<ProjectLogProvider>().ToSelf().InSingletonScope();
            // Each ILog request goes through the singleton ProjectLogProvider.
            Bind<ILog>().ToProvider<ProjectLogProvider>();
            Bind<IProjectPerfmon>().ToProvider<PerfmonProvider>().InSingletonScope();
            Bind<Options>().ToConstant(m_Options).InSingletonScope();
            Bind<IAlertService>().To<ProjectAlertService>().InSingletonScope();

            // Built once, from the Options constant bound above.
            Bind<ProjectFolders>()
                .ToMethod(ctx => new ProjectFolders(ctx.Kernel.Get<Options>()))
                .InSingletonScope();

            Bind<IProjectDeltaAccess>().To<ProjectDeltaAccess>();
            // Loads another module into the same kernel, adding its bindings next to these.
            Kernel.Load(new ProjectDeltaModule());

            Bind<IRevisionAccess>().To<RevisionAccess>().InSingletonScope();
            // No scope is given here, so each request gets a new ProjectDbStorage.
            Bind<DbStorage>().To<ProjectDbStorage>();
            Bind<ProjectTimeOutConfig>().To<ProjectServerTimeOutConfig>();

            Bind<IRevisionManager>().To<RevisionManager>().InSingletonScope();

            Bind<IWorkspaceServer>().To<WorkspaceServer>().InSingletonScope();
            Bind<IHistoryServer>().To<HistoryServer>().InSingletonScope();
            Bind<ICustomdataServer>().To<CustomdataServer>().InSingletonScope();

            // The upload, download and export servers have no scope, so each resolution creates a
            // new instance.
            Bind<IUploadServer>().To<UploadServer>();
            Bind<IDownloadServer>().To<DownloadServer>();
            Bind<IExportDatabaseServer>().To<ExportDataBaseServer>();
            
            Bind<ILockServer>().To<LockServer>();
            Bind<ILockRepository>().To<LockRepository>().InSingletonScope();
            Bind<ILockJournalCleanupStrategy>().To<LockJournalCleanupStrategy>();

            Bind<IErrorHandler>().To<ProjectServerErrorHandler>();
            Bind<IFaultProvider>().To<ProjectServerFaultProvider>();
            Bind<IRevisionMaintenance>().To<RevisionMaintenance>().InSingletonScope();

            Bind<IImportDatabaseServer>().To<ImportDatabaseServer>();
            
            // Apply role checks and access control check and security audits to all service operations
            Bind<IServiceBehavior>().ToProvider<ServiceAuthorizationBehaviorProvider>();
            // Several IServiceBehavior bindings stand side by side; resolving all of them yields
            // each registered behavior.
            Bind<IServiceBehavior>().To<ErrorHandlerBehavior>();
            Bind<IServiceBehavior>().ToProvider<SecurityAuditBehaviorProvider>();
            Bind<IServiceBehavior>().To<KeepAliveServiceBehavior>();
            Bind<KeepAliveOperationBehavior>().ToSelf();

            // Consumers get LoggingProjectService, while LoggingProjectService itself receives
            // ProjectService through the conditional binding below, so it never resolves itself.
            Bind<IProjectService>().To<LoggingProjectService>();
            Bind<IProjectService>().To<ProjectService>()
                .WhenInjectedInto<LoggingProjectService>();

            // Each contract version is resolved through IProjectService when requested, so every
            // version gets the logging wrapper and a fresh instance.
            Bind<IProjectContractV14>().ToMethod(context => context.Kernel.Get<IProjectService>());
            Bind<IProjectContractV15>().ToMethod(context => context.Kernel.Get<IProjectService>());
            Bind<IProjectContractV30>().ToMethod(context => context.Kernel.Get<IProjectService>());

            if (AccessControlFeatureSet.IsEnabled())
            {
                Bind<IAccessControlCommunicationFacade>().ToMethod(CreateCommunicationFacade).InSingletonScope();
                // Both interfaces share one binding, so in singleton scope the same provider
                // instance serves as role provider and role resolver.
                Bind<IRoleProvider, IRoleResolver>().To<ProjectAccessControlRoleProvider>().InSingletonScope();
                Bind<IRoleResolverWorkFlow>().To<RoleResolverWorkFlow>().InSingletonScope();
            }
            else
            {
                Bind<IRoleProvider, IRoleResolver>().To<ProjectRoleProvider>().InSingletonScope();
            }
            // Bound in both branches above, so the policy is present whichever role provider is in
            // use.
            Bind<IAuthorizationPolicy>().To<AclRolesPolicy>().InSingletonScope();

            Bind<IChatServer>().To<ChatServer>();

            Bind<ResourceLimits>().ToSelf().InSingletonScope();
            Bind<WorkspaceIdValidator>().ToSelf().InSingletonScope();

            Bind<ProjectHostBox>().ToSelf();

            Bind<ProjectResourceLimits>().To<ProjectResourceLimitsConfig>();

            Bind<Program>().ToSelf();
        }

        private static IAccessControlCommunicationFacade CreateCommunicationFacade(Ninject.Activation.IContext context)
        {
            // The cast of null to Func<string> selects the constructor overload that takes a
            // delegate.
            return new AccessControlCommunicationFacade((Func<string>)null);
        }
    }
}
