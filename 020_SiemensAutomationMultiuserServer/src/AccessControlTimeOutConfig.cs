/*
 * Holds one access-control lock timeout, set once in the constructor and read-only to other code.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class AccessControlTimeOutConfig
    {
        public int AccessControlLockTimeOut { get; private set; }

        public AccessControlTimeOutConfig(int accessControlLockTimeOut)
        {
            AccessControlLockTimeOut = accessControlLockTimeOut;
        }
    }
}
