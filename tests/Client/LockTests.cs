/*
 * Drives the lock calls of the client facade against the shared in-process repository server. One
 * test checks that the project lock has a single owner, and that an object lock taken by one
 * workspace is refused to another, which learns of it through the lock journal. The other test
 * checks that an upload without the project lock throws and leaves the project at revision 0. Each
 * test makes its own project, so the tests share only the server and its facade.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Client
{
    /// <summary>
    /// xUnit passes the shared RepositoryServerHost through the collection named by
    /// ClientCollection.Name, and tests in one collection run one after another, never in parallel.
    /// </summary>
    [Collection(ClientCollection.Name)]
    public class LockTests
    {
        private readonly RepositoryServerHost m_Server;

        public LockTests(RepositoryServerHost server)
        {
            m_Server = server;
        }

        [Fact]
        public void ProjectLockHasOneOwnerAndObjectLocksAreSynchronized()
        {
            var facade = m_Server.Facade;
            var project = m_Server.NewProject();
            var first = facade.CreateWorkspace(project, new WorkspaceInitData("PC1", "/one"));
            var second = facade.CreateWorkspace(project, new WorkspaceInitData("PC2", "/two"));

            // -1 means no workspace owns the project lock; it is read before, during and after
            // ownership so the release is seen to clear it.
            Assert.Equal(-1, facade.GetProjectState(project).ProjectLockOwner);
            Assert.True(facade.TryAcquireProjectLock(first));
            Assert.Equal(first.WorkspaceId, facade.GetProjectState(project).ProjectLockOwner);
            Assert.False(facade.TryAcquireProjectLock(second));
            // Releasing a lock the caller does not own throws rather than freeing the owner's lock
            // or passing silently.
            Assert.Throws<ProjectLockRequiredException>(() => facade.ReleaseProjectLock(second));
            facade.ReleaseProjectLock(first);
            Assert.Equal(-1, facade.GetProjectState(project).ProjectLockOwner);

            // The journal position is taken before any object lock exists, so a later sync from it
            // must report the lock taken next.
            var start = facade.SyncLockObjectInfos(0, second);
            var device = Guid.NewGuid();
            // NotHeldByOther lets the request succeed only while no other workspace holds the
            // object.
            var taken = facade.TryAcquireObjectLocks(new[] { device }, LockConditions.NotHeldByOther, first);
            Assert.True(taken.Acquired);
            Assert.Equal(new[] { device }, facade.GetLockedObjects(first));

            // A refused request still returns lock infos, here marking the device as held by
            // others from the second workspace's view.
            var refused = facade.TryAcquireObjectLocks(new[] { device }, LockConditions.NotHeldByOther, second);
            Assert.False(refused.Acquired);
            Assert.Contains(refused.LockInfos, x => x.Guid == device && x.IsHeldByOthers);
            var info = facade.GetLockObjectInfos(new[] { device }, second).Single();
            Assert.True(info.IsHeldByOthers);
            Assert.False(info.IsHeldByThis);

            // The other workspace learns of the lock from the journal since its last position.
            var sync = facade.SyncLockObjectInfos(start.JournalPosition, second);
            Assert.True(sync.Succeed);
            Assert.Contains(sync.LockInfos, x => x.Guid == device);
            Assert.True(sync.JournalPosition > start.JournalPosition);

            // Once first releases the device it holds nothing, and second can then take the same
            // object.
            facade.ReleaseObjectLocks(new[] { device }, first);
            Assert.Empty(facade.GetLockedObjects(first));
            Assert.True(facade.TryAcquireObjectLocks(new[] { device }, LockConditions.NotHeldByOther, second).Acquired);
        }

        [Fact]
        public void UploadWithoutTheProjectLockIsRefused()
        {
            var facade = m_Server.Facade;
            var project = m_Server.NewProject();
            var workspace = facade.CreateWorkspace(project, new WorkspaceInitData("PC1", "/one"));
            var folder = TestPlaces.NewFolder("client-nolock-");
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
                // The upload carries no changes, empty info, no cancellation and no progress;
                // lacking the project lock it throws, and LastRevision staying 0 shows no revision
                // was made.
                Assert.Throws<ProjectLockRequiredException>(() => facade.Upload(workspace, new DirectoryInfo(folder), new ChangeData[0], "{}", CancellationToken.None, null));
                Assert.Equal(0, facade.GetProjectState(project).LastRevision);
            }
            finally
            {
                TestPlaces.TryDelete(folder);
            }
        }
    }
}
