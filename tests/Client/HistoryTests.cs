/*
 * Builds a revision history through the shared server's facade and checks history ranges, change
 * data, revision lists, retaining, notes and deletion. It then repeats an upload and a download
 * with a facade limited to contract V14. Upload is the single path to a new revision: it rewrites
 * file.txt in the test's folder, takes the project lock, uploads the folder with the given change
 * data and the text as custom data, and releases the lock. Each test instance makes its own
 * folder, and Dispose removes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Facade;
using Xunit;

namespace Siemens.Automation.Tests.Client
{
    [Collection(ClientCollection.Name)]
    public class HistoryTests : IDisposable
    {
        private readonly RepositoryServerHost m_Server;
        /// <summary>
        /// One folder serves each test instance; Upload overwrites file.txt in it each time, and
        /// downloads also land in it.
        /// </summary>
        private readonly string m_Folder = TestPlaces.NewFolder("client-history-");

        public HistoryTests(RepositoryServerHost server)
        {
            m_Server = server;
        }

        public void Dispose()
        {
            TestPlaces.TryDelete(m_Folder);
        }

        /// <summary>
        /// The helper takes an ICommunicationFacade so the V14 test can pass its own facade.
        /// </summary>
        private int Upload(ICommunicationFacade facade, WorkspaceAddress workspace, string text, params ChangeData[] changes)
        {
            File.WriteAllText(Path.Combine(m_Folder, "file.txt"), text);
            Assert.True(facade.TryAcquireProjectLock(workspace));
            try
            {
                // The text goes into the JSON unescaped, so it must not contain quotes or
                // backslashes. The call returns the number of the new revision.
                return facade.Upload(workspace, new DirectoryInfo(m_Folder), changes, "{\"text\":\"" + text + "\"}", CancellationToken.None, null);
            }
            finally
            {
                // The lock is released in finally so a failing upload does not leave it held for
                // the next one.
                facade.ReleaseProjectLock(workspace);
            }
        }

        [Fact]
        public void HistoryChangeDataRevisionsRetainNotesAndDeletion()
        {
            var facade = m_Server.Facade;
            var project = m_Server.NewProject();
            // A named workspace is used instead of workspace 0, so the history entries carry its
            // id.
            var workspace = facade.CreateWorkspace(project, new WorkspaceInitData("PC1", "/one"));
            var device = new ChangeData(Guid.NewGuid(), ChangeType.Create, "PLC_1", "Device");
            var block = new ChangeData(Guid.NewGuid(), ChangeType.Edit, "Main", "Block");

            // In a new project these uploads are revisions 1, 2 and 3: the first records two
            // changes, the second deletes the device, and the third has none.
            var first = Upload(facade, workspace, "one", device, block);
            var second = Upload(facade, workspace, "two", new ChangeData(device.ObjectId, ChangeType.Delete, "PLC_1", "Device"));
            var third = Upload(facade, workspace, "three");

            // The range is half-open: [first, third) holds two revisions.
            var history = facade.GetHistory(project, first, third);
            // For example, first = 1 and third = 3 give revisions 1 and 2.
            Assert.Equal(new[] { first, second }, history.Select(x => x.Revision).OrderBy(x => x));
            Assert.All(history, x => Assert.Equal(workspace.WorkspaceId, x.WorkspaceId));
            Assert.Contains("\"text\":\"one\"", history.Single(x => x.Revision == first).CustomData);
            // The call without bounds returns three entries, so revision 0 of the project is not
            // part of the history.
            Assert.Equal(3, facade.GetHistory(project).Length);

            var changes = facade.GetFullChangeData(project, first);
            Assert.Equal(2, changes.Length);
            var created = changes.Single(x => x.ObjectId == device.ObjectId);
            Assert.Equal(ChangeType.Create, created.ChangeType);
            Assert.Equal("PLC_1", created.ObjectName);
            Assert.Equal("Device", created.ObjectType);
            // A revision's changed objects are the object ids of its change data, here both
            // objects of the first upload.
            Assert.Equal(new[] { device.ObjectId, block.ObjectId }.OrderBy(x => x), facade.GetChangedObjects(first, project).OrderBy(x => x));
            Assert.Equal(ChangeType.Delete, facade.GetFullChangeData(project, second).Single().ChangeType);

            // Newest first, as the administration's rollback takes the first as the last one.
            Assert.Equal(new[] { third, second, first, 0 }, facade.GetRevisionInfos(project).Select(x => x.Number));

            Assert.True(facade.CanRetainOrReleaseRevision(project));
            // Retaining and releasing need the project lock (as the administration takes it).
            var admin = new WorkspaceAddress(0, project);
            Assert.True(facade.TryAcquireProjectLock(admin));
            facade.RetainRevision(admin, first);
            // The retained flag shows up in the revision infos, and releasing clears it again.
            Assert.True(facade.GetRevisionInfos(project).Single(x => x.Number == first).IsRetained);
            facade.ReleaseRevision(admin, first);
            Assert.False(facade.GetRevisionInfos(project).Single(x => x.Number == first).IsRetained);
            // Revision 99 does not exist in this project.
            Assert.Throws<RevisionNotFoundException>(() => facade.RetainRevision(admin, 99));
            facade.ReleaseProjectLock(admin);

            Assert.True(facade.CanGetOrAddRevisionNotes(project));
            var noteTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            facade.AddRevisionNote(project, second, "alice", noteTime, "checked");
            var notes = facade.GetRevisionNotes(project, second, 0);
            var note = Assert.Single(notes.Notes);
            Assert.Equal("alice", note.CreatedBy);
            Assert.Equal("checked", note.Text);
            // The returned time is converted to UTC before comparing, so a value handed back in
            // local time still matches.
            Assert.Equal(noteTime, note.CreationDateUtc.ToUniversalTime());

            Assert.True(facade.CanDeleteRevisions(project));
            // DeleteRevisions returns true, after which the revision is gone from the infos and
            // cannot be downloaded; no lock is taken here, unlike for retaining.
            Assert.True(facade.DeleteRevisions(project, new[] { first }));
            Assert.DoesNotContain(first, facade.GetRevisionInfos(project).Select(x => x.Number));
            Assert.Throws<RevisionNotFoundException>(() => facade.DownloadRevision(admin, new DirectoryInfo(m_Folder), first, CancellationToken.None, null));
        }

        /// <summary>
        /// A client that speaks only contract V14 gets the project server through V14: its change
        /// data are the modified objects of the revision, recorded as edits, and what V14 lacks
        /// is reported unavailable.
        /// </summary>
        [Fact]
        public void AClientOfContractV14IsServedThroughV14()
        {
            var project = m_Server.NewProject();
            // Only this facade is limited to V14; it is disposed at the end, and the shared facade
            // keeps its full contract.
            using (var facade = new CommunicationFacade(null, null, new[] { ProjectContractVersion.V14 }))
            {
                var workspace = facade.CreateWorkspace(project, new WorkspaceInitData("Old", "/old"));
                var device = Guid.NewGuid();
                // The upload carries a Create change, which comes back below as an Edit.
                var revision = Upload(facade, workspace, "v14", new ChangeData(device, ChangeType.Create, "PLC_1", "Device"));

                var change = Assert.Single(facade.GetFullChangeData(project, revision));
                Assert.Equal(device, change.ObjectId);
                Assert.Equal(ChangeType.Edit, change.ChangeType);
                Assert.Contains(revision, facade.GetRevisionInfos(project).Select(x => x.Number));
                Assert.False(facade.CanRetainOrReleaseRevision(project));
                Assert.False(facade.CanDeleteRevisions(project));
                Assert.False(facade.CanGetOrAcknowledgeAlerts(project));

                var downloaded = Path.Combine(m_Folder, "downloaded");
                Directory.CreateDirectory(downloaded);
                // Downloading the latest revision still works through V14 and returns the
                // revision's number.
                Assert.Equal(revision, facade.Download(workspace, new DirectoryInfo(downloaded), CancellationToken.None, null));
                Assert.Equal("v14", File.ReadAllText(Path.Combine(downloaded, "file.txt")));
            }
        }
    }
}
