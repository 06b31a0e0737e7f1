/*
 * Registers the workspace steps V6, V12 and V13 and the history steps V7 to V11 as bindings of
 * IDatabaseUpgradeStep. Each binding is transient, so every resolution of the step collection
 * builds new objects. ProjectDataAccessModule loads this module.
 */
using Ninject.Modules;
using Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectUpgradeStepsModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IDatabaseUpgradeStep>().To<WorkspaceDatabaseUpgradeStepV6>();
            Bind<IDatabaseUpgradeStep>().To<WorkspaceDatabaseUpgradeStepV12>();
            Bind<IDatabaseUpgradeStep>().To<WorkspaceDatabaseUpgradeStepV13>();
            Bind<IDatabaseUpgradeStep>().To<HistoryDatabaseUpgradeStepV7>();
            Bind<IDatabaseUpgradeStep>().To<HistoryDatabaseUpgradeStepV8>();
            Bind<IDatabaseUpgradeStep>().To<HistoryDatabaseUpgradeStepV9>();
            Bind<IDatabaseUpgradeStep>().To<HistoryDatabaseUpgradeStepV10>();
            Bind<IDatabaseUpgradeStep>().To<HistoryDatabaseUpgradeStepV11>();
        }
    }
}
