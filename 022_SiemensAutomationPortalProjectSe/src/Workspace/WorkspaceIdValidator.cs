/*
 * Checks workspace ids against the configured workspace count: user workspace ids must lie from 1
 * to count minus one, any workspace id from 0 to count minus one.
 */
using System;
using Siemens.Automation.Portal.Project.Server.Configuration;

namespace Siemens.Automation.Portal.Project.Server.Workspace
{
    class WorkspaceIdValidator
    {
        private const int m_MinWorkspaceIdValue = 0;

        private readonly int m_AllowedMaxNumberOfWorkspaces;

        public WorkspaceIdValidator(ResourceLimits resource) : this(resource.NumberOfAllowedWorkspaces)
        {
        }

        private WorkspaceIdValidator(int numberOfAllowedWorkspaces)
        {
            // Stores the highest valid id; 10 allowed workspaces give 9, so ids 0 to 9 make ten.
            m_AllowedMaxNumberOfWorkspaces = numberOfAllowedWorkspaces - 1;
        }

        public void ThrowIfNotValidUserWorkspaceId(int workspaceId)
        {
            // The {1} inserts the constant 1, the lowest user workspace id, since id 0 is rejected
            // here.
            string message = $"Current implementation limitation is {1}-{m_AllowedMaxNumberOfWorkspaces}";
            if (workspaceId > m_AllowedMaxNumberOfWorkspaces || workspaceId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(workspaceId), message);
            }
        }


        public void ThrowIfNotValidWorkspaceId(int workspaceId)
        {
            string message = $"Current implementation limitation is {m_MinWorkspaceIdValue}-{m_AllowedMaxNumberOfWorkspaces}";
            if (workspaceId > m_AllowedMaxNumberOfWorkspaces || workspaceId < m_MinWorkspaceIdValue)
            {
                throw new ArgumentOutOfRangeException(nameof(workspaceId), message);
            }
        }
    }
}
