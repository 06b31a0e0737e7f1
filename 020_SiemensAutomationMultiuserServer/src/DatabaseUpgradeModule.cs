/*
 * Binds one shared database upgrader per kernel, while a new upgrade step provider is created for
 * each request.
 */
using Ninject.Modules;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class DatabaseUpgradeModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IDatabaseUpgrader>().To<DatabaseUpgrader>().InSingletonScope();
            Bind<IDatabaseUpgradeStepProvider>().To<DatabaseUpgradeStepProvider>();
        }
    }
}
