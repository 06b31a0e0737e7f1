/*
 * Registers the access-control data services in the Ninject kernel. It first loads the
 * access-control upgrade-step bindings, then binds each data interface to one shared instance per
 * kernel, and publishes the lock timeout given at construction as a constant
 * AccessControlTimeOutConfig.
 */
using Ninject.Modules;
using Siemens.Automation.Multiuser.Server.Common.Security;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class AccessControlDataAccessModule : NinjectModule
    {
        private int m_AccessControlLockTimeOut;
        public AccessControlDataAccessModule(int accessControlLockTimeOut = 0)
        {
            m_AccessControlLockTimeOut = accessControlLockTimeOut;
        }

        public override void Load()
        {
            Kernel.Load<AccessControlUpgradeStepsModule>();
            Bind<IAccessControlDataAccess>().To<AccessControlDataAccess>().InSingletonScope();
            Bind<IAccessControlQueryProvider>().To<AccessControlQueryProvider>().InSingletonScope();
            Bind<IAclToDatabaseConverter>().To<AclToDatabaseConverter>().InSingletonScope();
            Bind<IAccountManager>().To<AccountManager>().InSingletonScope();
            // ToConstant gives every consumer the same config object; the timeout is 0 when the
            // constructor gets no argument.
            Bind<AccessControlTimeOutConfig>().ToConstant(new AccessControlTimeOutConfig(m_AccessControlLockTimeOut));
        }
    }
}
