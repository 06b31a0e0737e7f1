/*
 * Holds the allowed number of workspaces, set once in the constructor and read-only to other code.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class ProjectResourceLimits
    {
        public int NumberOfAllowedWorkspaces { get; private set; }

        public ProjectResourceLimits(int numberOfAllowedWorkspaces)
        {
            NumberOfAllowedWorkspaces = numberOfAllowedWorkspaces;
        }
    }
}
