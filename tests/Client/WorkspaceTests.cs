/*
 * Takes a workspace through its life on the server: creation with a computer name and path,
 * listing per project, moving, changing custom data under a ticket, setting its revision, and
 * deleting another workspace. After that deletion, calls on the deleted workspace throw
 * WorkspaceNotFoundException. The project comes from NewProjectWithRevision, so revision 1 exists
 * when the workspace revision is set.
 */
using System;
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Client
{
    [Collection(ClientCollection.Name)]
    public class WorkspaceTests
    {
        private readonly RepositoryServerHost m_Server;

        public WorkspaceTests(RepositoryServerHost server)
        {
            m_Server = server;
        }

        [Fact]
        public void WorkspacesAreCreatedListedMovedChangedAndDeleted()
        {
            var facade = m_Server.Facade;
            var project = m_Server.NewProjectWithRevision();

            var workspace = facade.CreateWorkspace(project, new WorkspaceInitData("PC1", "/work/one"));
            var other = facade.CreateWorkspace(project, new WorkspaceInitData("PC2", "/work/two"));
            Assert.NotEqual(workspace.WorkspaceId, other.WorkspaceId);
            Assert.Equal(project, workspace.Project);

            var listed = facade.GetProjectWorkspaceData(project);
            Assert.Contains(listed, x => x.Address.Equals(workspace) && x.InitData.ComputerName == "PC1" && x.InitData.LocalDirectoryPath == "/work/one");
            Assert.Contains(listed, x => x.Address.Equals(other));

            // A move replaces both the computer name and the local path; the workspace keeps its
            // address.
            facade.MoveWorkspace(workspace, new WorkspaceInitData("PC3", "/work/moved"));
            var moved = facade.GetWorkspaceData(workspace);
            Assert.Equal("PC3", moved.InitData.ComputerName);
            Assert.Equal("/work/moved", moved.InitData.LocalDirectoryPath);

            // Custom data is changed with the ticket last read; a stale ticket is refused.
            facade.UpdateWorkspaceCustomData(workspace, "{\"UserName\":\"alice\"}", moved.CustomdataChangeTicket);
            var changed = facade.GetWorkspaceData(workspace);
            Assert.Equal("{\"UserName\":\"alice\"}", changed.CustomData);
            // The ticket from before the last update is stale, so reusing it throws
            // WorkspaceCustomdataTicketOutdatedException.
            Assert.Throws<WorkspaceCustomdataTicketOutdatedException>(() => facade.UpdateWorkspaceCustomData(workspace, "{}", moved.CustomdataChangeTicket));

            facade.UpdateWorkspaceRevision(workspace, 1);
            Assert.Equal(1, facade.GetWorkspaceData(workspace).Revision);

            // DeleteWorkspace returns true for a workspace that exists.
            Assert.True(facade.DeleteWorkspace(other));
            Assert.DoesNotContain(facade.GetProjectWorkspaceData(project), x => x.Address.Equals(other));
            Assert.Throws<WorkspaceNotFoundException>(() => facade.GetWorkspaceData(other));
            Assert.Throws<WorkspaceNotFoundException>(() => facade.MoveWorkspace(other, new WorkspaceInitData("PC", "/x")));
        }
    }
}
