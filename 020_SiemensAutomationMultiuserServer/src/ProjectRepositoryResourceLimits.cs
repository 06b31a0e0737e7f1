/*
 * Holds the number of projects a repository is allowed, set once in the constructor and read-only
 * afterwards.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectRepositoryResourceLimits
    {
        public int NumberOfAllowedProjects { get; private set; }

        public ProjectRepositoryResourceLimits(int numberOfAllowedProjects)
        {
            NumberOfAllowedProjects = numberOfAllowedProjects;
        }
    }
}
