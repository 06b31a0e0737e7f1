/*
 * Tests that project uploads create revisions and that downloads give them back, all through the
 * client and server of one ProjectServerFixture. Most tests create their own workspace. Upload
 * tests take that workspace's project lock before the try block and release it in finally. Uploads
 * return the new revision number and downloads return the revision they wrote. Because xUnit
 * shares one fixture across the whole class, revision numbers are read from GetProjectState at the
 * start of a test rather than assumed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// Jobs 3 and 4: uploads of a project folder make revisions; downloads give a revision's files.
    /// </summary>
    public class TransferTests : IClassFixture<ProjectServerFixture>
    {
        /// <summary>
        /// One instance is shared by every test in this class, so server state such as revisions
        /// and open downloads carries over from test to test.
        /// </summary>
        private readonly ProjectServerFixture m_Fixture;

        public TransferTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void Uploads_make_consecutive_revisions_and_downloads_give_each_revision_back()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            // The lock is taken before the try block, so the finally block only releases a lock
            // this test actually holds.
            Assert.True(client.TryAcquireProjectLock(workspace));
            try
            {
                var project = m_Fixture.NewFolder();
                File.WriteAllText(Path.Combine(project, "a.txt"), "first");
                File.WriteAllText(Path.Combine(project, "c.txt"), "goes away");
                Directory.CreateDirectory(Path.Combine(project, "sub"));
                // More than two chunks, so the data passes the server's pipe in several turns.
                var large = new byte[3 * 1024 * 1024 + 17];
                // A fixed seed makes the large file's content the same on every run.
                new Random(7).NextBytes(large);
                File.WriteAllBytes(Path.Combine(project, "sub", "b.bin"), large);
                // The first state is copied aside before the folder changes, so the first revision
                // can still be checked after the project holds the second one.
                var firstState = m_Fixture.NewFolder();
                CopyFolder(project, firstState);

                // Other tests on the shared server may already have made revisions, so the
                // expected number is counted from the current last revision.
                int before = client.GetProjectState().LastRevision;
                int first = ProjectTransfer.Upload(client, workspace, project);
                Assert.Equal(before + 1, first);

                // The second revision covers all three kinds of change: a modified file, a deleted
                // file and a file added in a subfolder.
                File.WriteAllText(Path.Combine(project, "a.txt"), "second");
                File.Delete(Path.Combine(project, "c.txt"));
                File.WriteAllText(Path.Combine(project, "sub", "d.txt"), "new");
                int second = ProjectTransfer.Upload(client, workspace, project);
                Assert.Equal(first + 1, second);
                Assert.Equal(second, client.GetProjectState().LastRevision);

                var latest = m_Fixture.NewFolder();
                Assert.Equal(second, ProjectTransfer.Download(client, workspace, second, latest));
                // Comparing the download with the live project also checks that c.txt, deleted
                // before the second upload, is absent.
                ProjectTransfer.AssertSameFiles(project, latest);

                var older = m_Fixture.NewFolder();
                Assert.Equal(first, ProjectTransfer.Download(client, workspace, first, older));
                // The older download must bring back c.txt and the first a.txt, and must not
                // contain sub/d.txt.
                ProjectTransfer.AssertSameFiles(firstState, older);
            }
            finally
            {
                // Releasing in finally means a failed assertion does not leave the workspace
                // locked.
                client.ReleaseProjectLock(workspace);
            }
        }

        [Fact]
        public void A_cancelled_upload_leaves_no_revision_and_the_next_upload_follows_the_last()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            Assert.True(client.TryAcquireProjectLock(workspace));
            try
            {
                var project = m_Fixture.NewFolder();
                File.WriteAllBytes(Path.Combine(project, "data.bin"), new byte[100000]);
                int before = client.GetProjectState().LastRevision;
                // The numbers are sorted so the comparison does not depend on the order the server
                // returns them in.
                var revisionsBefore = client.GetRevisionInfos().Select(r => r.Number).OrderBy(x => x).ToArray();

                // Half of the diffs are sent, then the upload is cancelled.
                var diffs = ProjectTransfer.GetDiffs(client.StartUpload(workspace, ProjectTransfer.Options), project);
                // Integer division means that if there is only one diff, no diff is sent at all.
                ProjectTransfer.PutDiffs(client, workspace, diffs.Take(diffs.Length / 2).ToArray(), chunkSize: 1000);
                client.CancelUpload(workspace);

                Assert.Equal(before, client.GetProjectState().LastRevision);
                Assert.Equal(revisionsBefore, client.GetRevisionInfos().Select(r => r.Number).OrderBy(x => x).ToArray());
                // Once the upload is cancelled nothing is running, so ending it faults instead of
                // making a revision.
                Assert.Throws<FaultException<OperationNotRunningFault>>(() => client.EndUpload(workspace, "{}"));

                // An upload ended after half of its diffs fails at once instead of after the
                // server's upload timeout, and makes no revision either.
                client.StartUpload(workspace, ProjectTransfer.Options);
                // These are the same diffs computed after the first StartUpload.
                ProjectTransfer.PutDiffs(client, workspace, diffs.Take(diffs.Length / 2).ToArray(), chunkSize: 1000);
                var watch = Stopwatch.StartNew();
                Assert.Throws<FaultException<DeltaStreamInterruptedFault>>(() => client.EndUpload(workspace, "{}"));
                // The elapsed time is the assertion message, so a failure shows how long EndUpload
                // took.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), watch.Elapsed.ToString());
                Assert.Equal(before, client.GetProjectState().LastRevision);

                // Getting before + 1 here shows that neither the cancelled upload nor the
                // interrupted one used up a revision number.
                Assert.Equal(before + 1, ProjectTransfer.Upload(client, workspace, project));
            }
            finally
            {
                client.ReleaseProjectLock(workspace);
            }
        }

        [Fact]
        public void An_upload_needs_the_project_lock()
        {
            // No lock is taken on this new workspace, so StartUpload must fault, and the fault
            // names the workspace.
            int workspace = m_Fixture.CreateWorkspace();

            var fault = Assert.Throws<FaultException<ProjectLockRequiredFault>>(() => m_Fixture.Client.StartUpload(workspace, ProjectTransfer.Options));
            Assert.Equal(workspace, fault.Detail.WorkspaceId);
        }

        [Fact]
        public void More_parallel_downloads_than_the_limit_fail_with_their_fault()
        {
            var client = m_Fixture.Client;
            // Six workspaces give one more download than the limit allows.
            var workspaces = Enumerable.Range(0, 6).Select(i => m_Fixture.CreateWorkspace("Downloader" + i)).ToArray();
            int revision = client.GetProjectState().LastRevision;
            // The fingerprints of an empty folder stand for a client that holds no files.
            var empty = ProjectTransfer.GetFingerprints(m_Fixture.NewFolder());
            try
            {
                // The limit is five downloads at a time.
                foreach (var workspace in workspaces.Take(5))
                {
                    // These downloads are started but never finished, so each one stays open and
                    // counts toward the limit.
                    client.StartDownload(workspace, empty, revision, ProjectTransfer.Options);
                }

                var fault = Assert.Throws<FaultException<DownloadOperationLimitReachedFault>>(() => client.StartDownload(workspaces[5], empty, revision, ProjectTransfer.Options));
                Assert.Equal(5, fault.Detail.MaxDownloadNumber);
                Assert.Equal(workspaces[5], fault.Detail.WorkspaceId);

                // Once one download ends, another may start.
                client.CancelDownload(workspaces[0]);
                client.StartDownload(workspaces[5], empty, revision, ProjectTransfer.Options);
            }
            finally
            {
                // Every download is cancelled so the shared server's download slots are freed for
                // later tests.
                foreach (var workspace in workspaces)
                {
                    client.CancelDownload(workspace);
                }
            }
        }

        private static void CopyFolder(string source, string target)
        {
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // This strips the source path and its separator: for source "/tmp/p" and file
                // "/tmp/p/sub/b.bin" it gives "sub/b.bin". Only files are copied, so empty folders
                // are not.
                var copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }
    }
}
