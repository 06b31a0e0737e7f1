/*
 * Checks workspace handling on a fixture project server: creating, listing, reading, moving,
 * updating custom data under a change ticket, and deleting. It also checks pointing a workspace at
 * a revision and the fault raised when the workspace limit is passed. The first two tests share
 * the class fixture. The limit test starts its own fixture and disposes it through using.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// The workspaces of a project, through the V30 contract.
    /// </summary>
    public class WorkspaceTests : IClassFixture<ProjectServerFixture>
    {
        private readonly ProjectServerFixture m_Fixture;

        public WorkspaceTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void Workspaces_are_created_listed_read_moved_given_custom_data_and_deleted()
        {
            var client = m_Fixture.Client;
            int first = m_Fixture.CreateWorkspace("PC1");
            int second = m_Fixture.CreateWorkspace("PC2");

            Assert.NotEqual(first, second);
            var listed = client.GetWorkspaces().Select(w => w.WorkspaceId).ToArray();
            // Workspace 0 is expected in the listing besides the ones this test created.
            Assert.Contains(0, listed);
            Assert.Contains(first, listed);
            Assert.Contains(second, listed);

            // Moving replaces the computer name and local path held in the workspace's init data,
            // as read back below.
            client.MoveWorkspace(first, new WorkspaceInitDataDo { ComputerName = "PC3", LocalDirectoryPath = "/moved" });
            var moved = client.GetWorkspace(first);
            Assert.Equal("PC3", moved.InitData.ComputerName);
            Assert.Equal("/moved", moved.InitData.LocalDirectoryPath);

            // Custom data is changed with the current ticket; the ticket then changes, so the old
            // one is refused.
            var ticket = moved.CustomdataChangeTicket;
            client.UpdateWorkspaceCustomData(first, "{\"a\":1}", ticket);
            var updated = client.GetWorkspace(first);
            Assert.Equal("{\"a\":1}", updated.CustomData);
            Assert.NotEqual(ticket, updated.CustomdataChangeTicket);
            var outdated = Assert.Throws<FaultException<WorkspaceCustomdataTicketOutdatedFault>>(() => client.UpdateWorkspaceCustomData(first, "{\"a\":2}", ticket));
            // The fault names the workspace whose ticket was outdated.
            Assert.Equal(first, outdated.Detail.Id);

            Assert.True(client.DeleteWorkspace(second));
            Assert.DoesNotContain(second, client.GetWorkspaces().Select(w => w.WorkspaceId));
            var notFound = Assert.Throws<FaultException<WorkspaceNotFoundFault>>(() => client.GetWorkspace(second));
            Assert.Equal(second, notFound.Detail.Id);
            // Deleting a workspace that is already gone returns false instead of faulting, unlike
            // GetWorkspace above.
            Assert.False(client.DeleteWorkspace(second));
        }

        [Fact]
        public void A_workspace_follows_a_revision_the_project_has()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            Assert.True(client.TryAcquireProjectLock(workspace));
            try
            {
                int revision = ProjectTransfer.Upload(client, workspace, m_Fixture.NewFolder());

                // The revision exists because the upload just before created it.
                client.UpdateWorkspaceRevision(workspace, revision);

                Assert.Equal(revision, client.GetWorkspace(workspace).Revision);
                // revision + 1 has not been uploaded yet, so the server is expected to refuse it
                // with an argument fault rather than a not-found fault.
                Assert.Throws<FaultException<InvalidProjectArgumentFault>>(() => client.UpdateWorkspaceRevision(workspace, revision + 1));
            }
            finally
            {
                client.ReleaseProjectLock(workspace);
            }
        }

        [Fact]
        public void More_workspaces_than_the_limit_fail_with_their_fault()
        {
            // A project of its own, so the other tests keep free workspaces.
            using (var fixture = new ProjectServerFixture())
            {
                // Workspace 0 stands for the server, so 63 more fit into the limit of 64.
                for (int i = 1; i < 64; i++)
                {
                    // Each call adds one workspace; after i = 63 the project holds 64, counting
                    // workspace 0.
                    fixture.CreateWorkspace("PC" + i);
                }

                var fault = Assert.Throws<FaultException<MaxWorkspaceLimitReachedFault>>(() => fixture.CreateWorkspace("one too many"));
                // The fault reports the limit it hit, 64.
                Assert.Equal(64, fault.Detail.Limit);
            }
        }
    }
}
