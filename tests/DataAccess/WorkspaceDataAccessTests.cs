/*
 * Tests workspace records of a project under a limit of two. Ids are handed out from 0, and custom
 * data is guarded by a change ticket that each update replaces. It also covers revision and path
 * updates, a single lock owner, and deletion that releases the lock and frees the id for reuse.
 * The last part opens the same files through new containers to show that all of it was written to
 * disk.
 */
using System;
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    public class WorkspaceDataAccessTests
    {
        [Fact]
        public void WorkspacesAreCreatedListedChangedAndDeleted()
        {
            using (var folder = new DatabaseFolder())
            {
                var workspaces = folder.Project(allowedWorkspaces: 2).Get<IWorkspaceDataAccess>();

                WorkspaceRecordV15 first, second, third;
                Assert.True(workspaces.TryCreateWorkspace("pc1", "/w/one", out first));
                Assert.True(workspaces.TryCreateWorkspace("pc2", "/w/two", out second));
                // Ids start at 0 and count up.
                Assert.Equal(new[] { 0, 1 }, new[] { first.WorkspaceId, second.WorkspaceId });
                // A third workspace is refused by the limit of two.
                Assert.False(workspaces.TryCreateWorkspace("pc3", "/w/three", out third));

                // Custom data: the current ticket is taken and a new one handed out; the old one is stale.
                var ticket = workspaces.UpdateWorkspaceCustomData(0, "data", first.CustomdataChangeTicket);
                Assert.NotEqual(first.CustomdataChangeTicket, ticket);
                Assert.Throws<WorkspaceCustomdataTicketOutdatedException>(() => workspaces.UpdateWorkspaceCustomData(0, "other", first.CustomdataChangeTicket));

                // The value 5 becomes Revision; the reread below shows PreviousRevision 1.
                workspaces.UpdateRevisionNumber(0, 5);
                workspaces.UpdatePath(0, "pc9", "/w/nine");

                int owner;
                // No owner has been set yet.
                Assert.False(workspaces.TryGetLockOwner(out owner));
                // The first workspace, id 0, is an owner like any other.
                workspaces.SetLockOwner(0);
                Assert.True(workspaces.TryGetLockOwner(out owner));
                Assert.Equal(0, owner);
                // Setting another workspace replaces the owner.
                workspaces.SetLockOwner(1);
                Assert.True(workspaces.TryGetLockOwner(out owner));
                Assert.Equal(1, owner);

                // Deleting a workspace releases its lock and frees its id.
                workspaces.DeleteWorkspace(1);
                Assert.False(workspaces.TryGetLockOwner(out owner));
                Assert.Throws<WorkspaceNotFoundException>(() => workspaces.GetWorkspace(1));
                Assert.True(workspaces.TryCreateWorkspace("pc4", "/w/four", out third));
                // The freed id 1 is handed out again to the next workspace.
                Assert.Equal(1, third.WorkspaceId);

                // What was written is read back from the file by a fresh server.
                var reread = folder.Project().Get<IWorkspaceDataAccess>().GetWorkspaces().Single(w => w.WorkspaceId == 0);
                Assert.Equal("data", reread.CustomData);
                // The ticket returned by the successful update is the one that was stored.
                Assert.Equal(ticket, reread.CustomdataChangeTicket);
                Assert.Equal(5, reread.Revision);
                Assert.Equal(1, reread.PreviousRevision);
                Assert.Equal("pc9", reread.MachineName);
                Assert.Equal("/w/nine", reread.LocalPath);
                // There are two workspaces: 0 and the recreated 1.
                Assert.Equal(2, folder.Project().Get<IWorkspaceDataAccess>().GetWorkspaces().Count);
            }
        }
    }
}
