/*
 * Works out the lowest revision that must still be kept by asking both the workspace server and
 * the revision manager for their own minimum.
 */
namespace Siemens.Automation.Portal.Project.Server
{
    using System;
    using History;
    using UploadDownload.RevisionManagement;
    using Workspace;

    internal class RevisionMaintenance : IRevisionMaintenance
    {
        private readonly IWorkspaceServer m_WorkspaceServer;
        private readonly IRevisionManager m_RevisionManager;

        public RevisionMaintenance(IWorkspaceServer workspaceServer, IRevisionManager revisionManager)
        {
            m_WorkspaceServer = workspaceServer;
            m_RevisionManager = revisionManager;
        }

        public int GetMinRevisionToMaintain()
        {
            // The lower of the two wins: workspace 120 and revision manager 95 give 95, so neither
            // side's floor is undercut.
            return Math.Min(m_WorkspaceServer.GetMinimumRevisionToMaintain(), m_RevisionManager.GetMinimumRevisionToMaintain());
        }
    }
}
