/*
 * Holds one workspace lock timeout, set once in the constructor and not changeable afterwards.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectTimeOutConfig
    {
        public int WorkspaceLockTimeOut { get; private set; }

        public ProjectTimeOutConfig(int workspaceLockTimeOut)
        {
            WorkspaceLockTimeOut = workspaceLockTimeOut;
        }
    }
}
