/*
 * Builds a small source tree in a unique temporary folder, archives it through the directory
 * archiving helper and checks what extraction gives back. The constructor lays out files at three
 * depths, an empty directory, a *.tmp file and a directory named skip. Each test archives that
 * tree, extracts it into a sibling folder and inspects the result. AssertTreesEqual and
 * RelativeEntries compare trees by relative names and file bytes, and SkipFilter decides for each
 * file and subdirectory what goes into the filtered archive. Dispose removes the whole folder,
 * archives and extractions included.
 */
using System;
using System.IO;
using System.Linq;
using Siemens.Automation.Archiving;
using Xunit;

namespace Siemens.Automation.Tests.Archiving
{
    /// <summary>
    /// Whole directories through ArchivingServiceFacade.DirectoryArchivingHelper (as 011 and 020 use it).
    /// </summary>
    public sealed class DirectoryArchivingTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance its own folder, so the archives and extracted trees of
        /// one test never meet those of another.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "dirarchiving-" + Guid.NewGuid().ToString("N"));

        public DirectoryArchivingTests()
        {
            string source = Path.Combine(m_Dir, "source");
            // Creating db/journal also creates db, so the tree has a directory that holds both a
            // file and a subdirectory.
            Directory.CreateDirectory(Path.Combine(source, "db", "journal"));
            // This directory holds nothing, so only the directory entries from RelativeEntries
            // show whether extraction restores empty directories.
            Directory.CreateDirectory(Path.Combine(source, "empty"));
            Directory.CreateDirectory(Path.Combine(source, "skip"));
            File.WriteAllText(Path.Combine(source, "root.txt"), "root file");
            File.WriteAllText(Path.Combine(source, "scratch.tmp"), "left out by the filter");
            // Writes 100000 bytes of i*7 cut to a byte, a pattern that repeats every 256 bytes;
            // for example i = 37 gives 259, which is stored as 3.
            File.WriteAllBytes(Path.Combine(source, "db", "data.bin"), Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray());
            // Writes 5000 repetitions of a six-character line, 30000 characters in all.
            File.WriteAllText(Path.Combine(source, "db", "journal", "log.txt"), string.Concat(Enumerable.Repeat("entry\n", 5000)));
            File.WriteAllText(Path.Combine(source, "skip", "hidden.txt"), "left out by the filter");
        }

        public void Dispose()
        {
            // The recursive delete removes the source tree, every archive and every extracted copy
            // at once.
            Directory.Delete(m_Dir, true);
        }

        [Fact]
        public void ArchivedDirectoryExtractsToAnEqualTree()
        {
            string source = Path.Combine(m_Dir, "source");
            string zip = Path.Combine(m_Dir, "tree.zip");
            ArchivingServiceFacade.DirectoryArchivingHelper.ArchiveDirectory(source, zip, CompressionOption.Maximum);

            string fromFile = Path.Combine(m_Dir, "fromFile");
            ArchivingServiceFacade.DirectoryArchivingHelper.ExtractDirectory(zip, fromFile);
            AssertTreesEqual(source, fromFile);

            // 020 extracts an uploaded stream into an existing directory.
            string fromStream = Path.Combine(m_Dir, "fromStream");
            Directory.CreateDirectory(fromStream);
            using (FileStream stream = File.OpenRead(zip))
            {
                ArchivingServiceFacade.DirectoryArchivingHelper.ExtractDirectory(stream, fromStream);
            }
            AssertTreesEqual(source, fromStream);
        }

        [Fact]
        public void ArchiveDirectoryLeavesOutWhatTheFilterRejects()
        {
            string source = Path.Combine(m_Dir, "source");
            string zip = Path.Combine(m_Dir, "filtered.zip");
            ArchivingServiceFacade.DirectoryArchivingHelper.ArchiveDirectory(source, zip, new SkipFilter());

            string target = Path.Combine(m_Dir, "filtered");
            ArchivingServiceFacade.DirectoryArchivingHelper.ExtractDirectory(zip, target);
            Assert.False(File.Exists(Path.Combine(target, "scratch.tmp")));
            // The skip directory itself is still archived although every file under it is
            // rejected, so it comes back empty.
            Assert.True(Directory.Exists(Path.Combine(target, "skip")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(target, "skip")));
            Assert.Equal("root file", File.ReadAllText(Path.Combine(target, "root.txt")));
            // Directories not named skip get the same filter back, so a file two levels down
            // passes unless its name ends in .tmp.
            Assert.True(File.Exists(Path.Combine(target, "db", "journal", "log.txt")));
        }

        /// <summary>
        /// Rejects *.tmp files and everything inside directories named "skip".
        /// </summary>
        private sealed class SkipFilter : IFileSystemFilter
        {
            /// <summary>
            /// When true, every file is rejected. It is set only for a directory named skip, and it
            /// carries down to any directory below, because GetSubdirectoryFilter returns this for
            /// every other name.
            /// </summary>
            private readonly bool m_RejectAll;

            public SkipFilter(bool rejectAll = false)
            {
                m_RejectAll = rejectAll;
            }

            public bool FileExists(string filename)
            {
                // Fails the test unless the helper asks about a file by its full path.
                Assert.True(Path.IsPathRooted(filename));
                return !m_RejectAll && !filename.EndsWith(".tmp", StringComparison.Ordinal);
            }

            public IFileSystemFilter GetSubdirectoryFilter(string directoryName)
            {
                // Only the last path segment is compared, and ordinally, so "Skip" would not
                // match.
                return Path.GetFileName(directoryName) == "skip" ? new SkipFilter(true) : this;
            }
        }

        /// <summary>
        /// Works in two steps: the sorted relative entry lists must match exactly, which covers
        /// empty directories, and then each file's bytes are compared. Directories are left out of
        /// the second step because File.Exists is false for them.
        /// </summary>
        private static void AssertTreesEqual(string expected, string actual)
        {
            string[] expectedEntries = RelativeEntries(expected);
            Assert.Equal(expectedEntries, RelativeEntries(actual));
            foreach (string entry in expectedEntries.Where(e => File.Exists(Path.Combine(expected, e))))
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(expected, entry)), File.ReadAllBytes(Path.Combine(actual, entry)));
            }
        }

        private static string[] RelativeEntries(string root)
        {
            // Cutting root.Length + 1 characters drops the root and its separator, so the entry
            // root + separator + "db" becomes "db". Directories get a trailing "/" so they never
            // equal a file of the same name, and ordinal sorting makes the list independent of
            // enumeration order.
            return Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories)
                .Select(e => e.Substring(root.Length + 1) + (Directory.Exists(e) ? "/" : ""))
                .OrderBy(e => e, StringComparer.Ordinal)
                .ToArray();
        }
    }
}
