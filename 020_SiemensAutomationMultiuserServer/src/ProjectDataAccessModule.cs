/*
 * Wires the project data services. It loads the project upgrade steps, then binds most interfaces
 * to one instance per kernel. Workspace and lock-journal access go through a caching class, which
 * receives the plain implementation through a conditional binding. Customdata data access is
 * created per request, but the singleton page provider keeps the one instance it was built with.
 */
using Ninject.Modules;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectDataAccessModule : NinjectModule
    {
        public override void Load()
        {
            Kernel.Load<ProjectUpgradeStepsModule>();
            Bind<IWorkspaceDataAccess>().To<CachedWorkspaceDataAccess>().InSingletonScope();
            // The condition gives the database-backed class only to CachedWorkspaceDataAccess;
            // every other consumer of the interface gets the cache.
            Bind<IWorkspaceDataAccess>().To<WorkspaceDataAccess>().WhenInjectedInto<CachedWorkspaceDataAccess>().InSingletonScope();
            Bind<ILockJournalDataAccess>().To<CachingLockJournalDataAccess>().InSingletonScope();
            Bind<ILockJournalDataAccess>().To<LockJournalDataAccess>().WhenInjectedInto<CachingLockJournalDataAccess>().InSingletonScope();
            Bind<ILockJournalDataProvider>().To<LockJournalDataProvider>().InSingletonScope();
            Bind<IWorkspaceQueryProvider>().To<WorkspaceQueryProvider>().InSingletonScope();
            Bind<ILockJournalQueryProvider>().To<LockJournalQueryProvider>().InSingletonScope();
            Bind<IHistoryDataAccess>().To<HistoryDataAccess>().InSingletonScope();
            Bind<IDatabaseFileAccess>().To<DatabaseFileAccess>().InSingletonScope();
            Bind<IExportAllDatabase>().To<ExportAllDatabase>();
            Bind<ICustomdataDataAccess>().To<CustomdataDataAccess>();
            Bind<ICustomdataPageProvider>().To<CustomdataPageProvider>().InSingletonScope();
        }
    }
}
