/*
 * Loads the project repository upgrade steps, then binds project data access and its query
 * provider to one shared instance per kernel.
 */
using Ninject.Modules;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectRepositoryDataAccessModule : NinjectModule
    {
        public override void Load()
        {
            Kernel.Load<ProjectRepositoryUpgradeStepsModule>();
            Bind<IProjectDataAccess>().To<ProjectDataAccess>().InSingletonScope();
            Bind<IProjectQueryProvider>().To<ProjectQueryProvider>().InSingletonScope();
        }
    }
}
