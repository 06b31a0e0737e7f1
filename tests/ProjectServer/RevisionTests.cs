/*
 * Drives a project server through its V30 client to check how stored revisions behave. The first
 * test uploads three revisions under the project lock and retains the first. It then expects a
 * bulk delete to spare the retained revision and the latest one; once released, the first can be
 * deleted on its own. The second test adds two notes to an uploaded revision, reads them back in
 * order, and then reads again from the returned sync position. Both tests share one class fixture
 * server, so they check the revisions they created themselves, not absolute counts.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// The stored revisions (list, retain and release, delete) and the revision notes.
    /// </summary>
    public class RevisionTests : IClassFixture<ProjectServerFixture>
    {
        private readonly ProjectServerFixture m_Fixture;

        public RevisionTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void Retained_and_last_revisions_survive_a_delete_and_a_released_one_does_not()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            // Uploading, retaining and deleting below all run while this workspace holds the
            // project lock; the finally block releases it even when an assertion fails.
            Assert.True(client.TryAcquireProjectLock(workspace));
            try
            {
                var project = m_Fixture.NewFolder();
                // Each of the three uploads rewrites the same file and returns a new revision; the
                // array keeps them in upload order, oldest first.
                var revisions = Enumerable.Range(0, 3).Select(i =>
                {
                    File.WriteAllText(Path.Combine(project, "file.txt"), "version " + i);
                    return ProjectTransfer.Upload(client, workspace, project);
                }).ToArray();
                Assert.Subset(client.GetRevisionInfos().Select(r => r.Number).ToHashSet(), revisions.ToHashSet());

                client.RetainRevision(workspace, revisions[0]);
                Assert.True(client.GetRevisionInfos().Single(r => r.Number == revisions[0]).IsRetained);

                // The test expects true here even though two of the three survive: revisions[1]
                // goes, revisions[0] is retained and revisions[2] is the latest.
                Assert.True(client.DeleteRevisions(revisions));
                var left = client.GetRevisionInfos().Select(r => r.Number).ToArray();
                Assert.Contains(revisions[0], left);
                Assert.DoesNotContain(revisions[1], left);
                Assert.Contains(revisions[2], left);

                client.ReleaseRevision(workspace, revisions[0]);
                Assert.False(client.GetRevisionInfos().Single(r => r.Number == revisions[0]).IsRetained);
                Assert.True(client.DeleteRevisions(new[] { revisions[0] }));
                Assert.DoesNotContain(revisions[0], client.GetRevisionInfos().Select(r => r.Number));
                // A request naming the already deleted revisions[0] together with the latest one
                // is expected to report false.
                Assert.False(client.DeleteRevisions(new[] { revisions[0], revisions[2] }));

                // 999 is taken to be a number no upload in this fixture reached; the typed fault
                // carries it back in its detail.
                var missing = Assert.Throws<FaultException<RevisionNotFoundFault>>(() => client.RetainRevision(workspace, 999));
                Assert.Equal(999, missing.Detail.Revision);
            }
            finally
            {
                client.ReleaseProjectLock(workspace);
            }

            // Retaining needs the project lock. The contract declares no fault for it, so the
            // client gets a plain fault.
            int other = m_Fixture.CreateWorkspace();
            // This is the latest revision, which the deletes above left in place.
            int last = client.GetProjectState().LastRevision;
            Assert.ThrowsAny<FaultException>(() => client.RetainRevision(other, last));
            Assert.False(client.GetRevisionInfos().Single(r => r.Number == last).IsRetained);
        }

        [Fact]
        public void Revision_notes_are_added_and_read()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            Assert.True(client.TryAcquireProjectLock(workspace));
            int revision;
            try
            {
                revision = ProjectTransfer.Upload(client, workspace, m_Fixture.NewFolder());
            }
            finally
            {
                client.ReleaseProjectLock(workspace);
            }
            var created = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

            client.AddRevisionNote(revision, "alice", created, "first note");
            client.AddRevisionNote(revision, "bob", created.AddHours(1), "second note");

            // Position 0 reads from the start. The returned LastSyncPosition is the point to
            // continue from, so reading again from it yields no notes.
            var page = client.GetRevisionNotes(revision, 0);
            Assert.False(page.HasMore);
            Assert.Equal(new[] { "first note", "second note" }, page.Notes.Select(n => n.Text).ToArray());
            Assert.Equal(new[] { "alice", "bob" }, page.Notes.Select(n => n.CreatedBy).ToArray());
            Assert.All(page.Notes, n => Assert.Equal(revision, n.Revision));
            Assert.Empty(client.GetRevisionNotes(revision, page.LastSyncPosition).Notes);

            var missing = Assert.Throws<FaultException<RevisionNotFoundFault>>(() => client.AddRevisionNote(revision + 100, "alice", created, "nowhere"));
            Assert.Equal(revision + 100, missing.Detail.Revision);
        }
    }
}
