/*
 * Lets the kernel construct LocalServerAccessControlDataInitializer as itself, with a new instance
 * for each request.
 */
using Ninject.Modules;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class LocalServerAccessControlDataInitializerModule : NinjectModule
    {
        public override void Load()
        {
            Bind<LocalServerAccessControlDataInitializer>().ToSelf();
        }
    }
}
