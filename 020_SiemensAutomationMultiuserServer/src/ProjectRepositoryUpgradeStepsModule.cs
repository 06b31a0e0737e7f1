/*
 * Registers four project repository database upgrade steps, V7 to V10, as separate bindings of
 * IDatabaseUpgradeStep, so a request for all steps yields each of them as a new instance.
 */
using Ninject.Modules;
using Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectRepositoryUpgradeStepsModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IDatabaseUpgradeStep>().To<ProjectDatabaseUpgradeStepV7>();
            Bind<IDatabaseUpgradeStep>().To<ProjectDatabaseUpgradeStepV8>();
            Bind<IDatabaseUpgradeStep>().To<ProjectDatabaseUpgradeStepV9>();
            Bind<IDatabaseUpgradeStep>().To<ProjectDatabaseUpgradeStepV10>();
        }
    }
}
