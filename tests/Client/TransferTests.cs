/*
 * Checks that an uploaded folder comes back byte for byte, both as the latest revision and as an
 * earlier one. Each test gets a temp folder from the field initializer, which Dispose deletes
 * after the test. NewFolder makes subfolders in it, CopyFolder snapshots the source before it
 * changes, and AssertEqualFolders compares relative paths and file contents.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Client
{
    [Collection(ClientCollection.Name)]
    public class TransferTests : IDisposable
    {
        private readonly RepositoryServerHost m_Server;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own local folder.
        /// </summary>
        private readonly string m_Local = TestPlaces.NewFolder("client-local-");

        public TransferTests(RepositoryServerHost server)
        {
            m_Server = server;
        }

        public void Dispose()
        {
            TestPlaces.TryDelete(m_Local);
        }

        private string NewFolder(string name)
        {
            var folder = Path.Combine(m_Local, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static void AssertEqualFolders(string expected, string actual)
        {
            // Only the root's length is cut off, so relative paths keep their leading separator;
            // that is why expected + file works without Path.Combine. Ordinal ordering lets both
            // lists be compared item by item.
            string[] Files(string root) => Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(x => x.Substring(root.Length)).OrderBy(x => x, StringComparer.Ordinal).ToArray();
            Assert.Equal(Files(expected), Files(actual));
            foreach (var file in Files(expected))
            {
                Assert.Equal(File.ReadAllBytes(expected + file), File.ReadAllBytes(actual + file));
            }
        }

        [Fact]
        public void UploadedFolderDownloadsEqualAlsoAnOlderRevision()
        {
            var facade = m_Server.Facade;
            var project = m_Server.NewProject();
            var workspace = facade.CreateWorkspace(project, new WorkspaceInitData("PC1", "/work/PC1"));

            var source = NewFolder("source");
            File.WriteAllText(Path.Combine(source, "Plant.amc16"), "plant");
            Directory.CreateDirectory(Path.Combine(source, "Data"));
            // The file is 3 MiB of i*7 truncated to a byte, a non-uniform pattern, so a reordered
            // or truncated transfer would not compare equal.
            File.WriteAllBytes(Path.Combine(source, "Data", "blob.bin"), Enumerable.Range(0, 3 * 1024 * 1024).Select(i => (byte)(i * 7)).ToArray());
            var first = NewFolder("first");
            // This snapshot holds revision 1's content, including blob.bin, before the source is
            // changed for revision 2.
            CopyFolder(source, first);

            Assert.True(facade.TryAcquireProjectLock(workspace));
            // Both uploads run under one project lock; only the first sends a change record, a
            // Create for a new GUID.
            var revision1 = facade.Upload(workspace, new DirectoryInfo(source), new[] { new ChangeData(Guid.NewGuid(), ChangeType.Create, "Plant", "Device") }, "{\"text\":\"one\"}", CancellationToken.None, null);
            File.WriteAllText(Path.Combine(source, "Plant.amc16"), "plant changed");
            File.Delete(Path.Combine(source, "Data", "blob.bin"));
            var revision2 = facade.Upload(workspace, new DirectoryInfo(source), new ChangeData[0], "{\"text\":\"two\"}", CancellationToken.None, null);
            facade.ReleaseProjectLock(workspace);
            // Consecutive uploads get consecutive revision numbers.
            Assert.Equal(revision1 + 1, revision2);

            var latest = NewFolder("latest");
            Assert.Equal(revision2, facade.Download(workspace, new DirectoryInfo(latest), CancellationToken.None, null));
            AssertEqualFolders(source, latest);

            var older = NewFolder("older");
            // Reading through workspace 0 rather than the uploader, DownloadRevision must return
            // the requested number and revision 1's files, including blob.bin deleted later.
            Assert.Equal(revision1, facade.DownloadRevision(new WorkspaceAddress(0, project), new DirectoryInfo(older), revision1, CancellationToken.None, null));
            AssertEqualFolders(first, older);
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // The cut keeps the leading separator of the relative part, so the target mirrors
                // the source tree under to.
                var target = to + file.Substring(from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
