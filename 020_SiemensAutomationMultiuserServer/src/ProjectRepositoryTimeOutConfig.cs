/*
 * Holds one project lock timeout value, set once in the constructor and read-only to other code.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectRepositoryTimeOutConfig
    {
        public int ProjectLockTimeOut { get; private set; }

        public ProjectRepositoryTimeOutConfig(int projectLockTimeOut)
        {
            ProjectLockTimeOut = projectLockTimeOut;
        }
    }
}
