/*
 * Adds the V10 access-control database upgrade step to the kernel's IDatabaseUpgradeStep bindings,
 * with a new instance for each request.
 */
using Ninject.Modules;
using Siemens.Automation.Multiuser.Server.DataAccess.Version.UpgradeSteps;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class AccessControlUpgradeStepsModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IDatabaseUpgradeStep>().To<AccessControlDatabaseUpgradeStepV10>();
        }
    }
}
