/*
 * Checks the project lock and object locks with workspaces created per test, and the lock journal
 * that reports lock changes after a position. The project lock can be taken again by its holder
 * but not by another workspace. Object locks are granted or refused by LockConditionsDo flags, and
 * WorkspaceUpToDate compares a workspace's revision with the revision that last changed the
 * object. Each test releases the locks it takes, since all tests share one server.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// The project lock, object locks and their conditions, the lock journal sync and the
    /// project state.
    /// </summary>
    public class LockingTests : IClassFixture<ProjectServerFixture>
    {
        /// <summary>
        /// Shared by all four tests, so workspaces and journal entries from one test remain on the
        /// server for the next.
        /// </summary>
        private readonly ProjectServerFixture m_Fixture;

        public LockingTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void One_workspace_at_a_time_holds_the_project_lock_and_the_state_names_it()
        {
            var client = m_Fixture.Client;
            int first = m_Fixture.CreateWorkspace("PC1");
            int second = m_Fixture.CreateWorkspace("PC2");

            Assert.True(client.TryAcquireProjectLock(first));
            // A second acquire by the holder succeeds again.
            Assert.True(client.TryAcquireProjectLock(first));
            Assert.False(client.TryAcquireProjectLock(second));
            Assert.Equal(first, client.GetProjectState().ProjectLockOwner);

            // Releasing from a workspace that does not hold the lock faults, and the fault names
            // that workspace.
            var fault = Assert.Throws<FaultException<ProjectLockRequiredFault>>(() => client.ReleaseProjectLock(second));
            Assert.Equal(second, fault.Detail.WorkspaceId);

            client.ReleaseProjectLock(first);
            // -1 means that no workspace holds the project lock.
            Assert.Equal(-1, client.GetProjectState().ProjectLockOwner);
            Assert.True(client.TryAcquireProjectLock(second));
            client.ReleaseProjectLock(second);
        }

        [Fact]
        public void Object_locks_are_refused_as_the_conditions_say_and_released()
        {
            var client = m_Fixture.Client;
            int first = m_Fixture.CreateWorkspace("PC1");
            int second = m_Fixture.CreateWorkspace("PC2");
            Guid motor = Guid.NewGuid(), valve = Guid.NewGuid();

            // With NotHeldByOther, the lock is granted only while no other workspace holds the
            // objects.
            var locked = client.TryLockObjects(new[] { motor, valve }, first, LockConditionsDo.NotHeldByOther);
            Assert.True(locked.Accuired);
            Assert.All(locked.LockInfos, info => Assert.True(info.IsHeldByThis));
            Assert.Equal(new[] { motor, valve }.OrderBy(g => g), client.GetLockedObjects(first).OrderBy(g => g));

            // Held by the first workspace: refused while the condition asks for it, granted without.
            var refused = client.TryLockObjects(new[] { motor }, second, LockConditionsDo.NotHeldByOther);
            Assert.False(refused.Accuired);
            Assert.True(refused.LockInfos.Single().IsHeldByOthers);
            Assert.Empty(client.GetLockedObjects(second));
            // With no conditions, the second workspace also gets motor, so both now hold it.
            Assert.True(client.TryLockObjects(new[] { motor }, second, LockConditionsDo.None).Accuired);
            Assert.Contains(motor, client.GetLockedObjects(second));

            client.ReleaseObjectLocks(new[] { motor, valve }, first);
            Assert.Empty(client.GetLockedObjects(first));
            // Motor is still held by the second workspace, so the first sees it as held by others.
            var infos = client.GetLockObjectInfos(new[] { motor, valve }, first);
            Assert.All(infos, info => Assert.False(info.IsHeldByThis));
            Assert.True(infos.Single(i => i.Guid == motor).IsHeldByOthers);
            client.ReleaseObjectLocks(new[] { motor }, second);
            // After the second workspace releases too, nothing blocks the first under
            // NotHeldByOther.
            Assert.True(client.TryLockObjects(new[] { motor }, first, LockConditionsDo.NotHeldByOther).Accuired);
            client.ReleaseObjectLocks(new[] { motor }, first);
        }

        [Fact]
        public void An_object_changed_in_a_newer_revision_is_locked_only_by_an_up_to_date_workspace()
        {
            var client = m_Fixture.Client;
            int uploader = m_Fixture.CreateWorkspace("PC1");
            int other = m_Fixture.CreateWorkspace("PC2");
            var motor = Guid.NewGuid();
            Assert.True(client.TryAcquireProjectLock(uploader));
            int revision;
            try
            {
                // New workspaces are at revision 1, so the object is changed in revision 2 or later.
                ProjectTransfer.Upload(client, uploader, m_Fixture.NewFolder());
                // This upload changes motor, so its revision is the one WorkspaceUpToDate compares
                // against.
                revision = ProjectTransfer.Upload(client, uploader, m_Fixture.NewFolder(), "{}",
                    new ChangeDataDo { ObjectId = motor, ChangeType = ChangeType.Edit, ObjectName = "Motor" });
            }
            finally
            {
                client.ReleaseProjectLock(uploader);
            }

            // The other workspace is still below the revision that changed motor, so the lock is
            // refused and the info reports that revision.
            var refused = client.TryLockObjects(new[] { motor }, other, LockConditionsDo.WorkspaceUpToDate);
            Assert.False(refused.Accuired);
            Assert.False(refused.LockInfos.Single().IsUpToDate);
            Assert.Equal(revision, refused.LockInfos.Single().Revision);

            // At that revision, with no one holding motor, both conditions together are met.
            client.UpdateWorkspaceRevision(other, revision);
            Assert.True(client.TryLockObjects(new[] { motor }, other, LockConditionsDo.WorkspaceUpToDate | LockConditionsDo.NotHeldByOther).Accuired);
            client.ReleaseObjectLocks(new[] { motor }, other);
        }

        [Fact]
        public void The_lock_journal_sync_gives_the_changes_after_a_position()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            // The journal is drained from 0 until HasMore is false, so position ends past every
            // earlier change on this server.
            var start = client.SyncLockObjectInfos(workspace, 0);
            long position = start.JournalPosition;
            while (start.HasMore)
            {
                start = client.SyncLockObjectInfos(workspace, position);
                position = start.JournalPosition;
            }
            var gear = Guid.NewGuid();

            // This single lock change after the drained position must be the only one the next
            // sync reports.
            client.TryLockObjects(new[] { gear }, workspace, LockConditionsDo.None);

            var sync = client.SyncLockObjectInfos(workspace, position);
            Assert.True(sync.Succeed);
            var info = sync.LockInfos.Single();
            Assert.Equal(gear, info.Guid);
            Assert.True(info.IsHeldByThis);
            // The journal position moves past the reported change.
            Assert.True(sync.JournalPosition > position);
            // Syncing from the new position gives no infos, since no lock has changed since.
            Assert.Empty(client.SyncLockObjectInfos(workspace, sync.JournalPosition).LockInfos);
            client.ReleaseObjectLocks(new[] { gear }, workspace);
        }
    }
}
