/*
 * Lets the kernel create AccessControlDataInitializer as itself, with a new instance for each
 * request.
 */
using Ninject.Modules;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class AccessControlDataInitializerModule : NinjectModule
    {
        public override void Load()
        {
            Bind<AccessControlDataInitializer>().ToSelf();
        }
    }
}
