/*
 * Round-trips zip archives through the archiving service. It builds a small tree of files and
 * folders with fixed contents and time stamps, writes it to a file or a memory stream at each
 * compression option, and reads it back through the same service. Further tests cover appending,
 * long entry names, refusing an existing or missing target, password-protected entries, input that
 * is no archive, and the internal extractor reopening entries. Each test instance works in its own
 * temporary folder, created in the constructor and deleted with its contents in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Siemens.Automation.Archiving;
using Xunit;

namespace Siemens.Automation.Tests.Archiving
{
    /// <summary>
    /// Zip archives through ArchivingServiceFacade, on the native path (zlib128-tia.dll mapped to
    /// Debian's minizip and the shim in stubs/zlib-tia).
    /// </summary>
    public sealed class ArchivingServiceTests : IDisposable
    {
        /// <summary>
        /// Every written entry gets this time stamp, and AssertTree compares it exactly on reading
        /// back.
        /// </summary>
        private static readonly DateTime s_Time = new DateTime(2020, 3, 15, 10, 30, 44);
        /// <summary>
        /// 1500 copies of a 26-byte line, 39,000 bytes of repetitive text; it compresses well, so a
        /// compressed archive ends up smaller than the text alone.
        /// </summary>
        private static readonly byte[] s_Text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("an archived line of text\r\n", 1500)));
        /// <summary>
        /// 1024 bytes counting 0 to 255 four times over, since (byte)i wraps at 256.
        /// </summary>
        private static readonly byte[] s_Binary = Enumerable.Range(0, 1024).Select(i => (byte)i).ToArray();
        /// <summary>
        /// A unique folder per test instance, so tests never share files.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "archiving-" + Guid.NewGuid().ToString("N"));

        public ArchivingServiceTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private static IArchivingService Service
        {
            get { return ArchivingServiceFacade.ArchivingService; }
        }

        [Fact]
        public void CreatedArchivesReadBackWithFoldersContentsAndTimes()
        {
            string path = Path.Combine(m_Dir, "tree.zip");
            // Maximum compression on a file-based archive; the whole tree must still end up
            // smaller than s_Text.
            using (IWriteableDirectory zip = Service.CreateNew(new FileBasedArchiveInfo(path, ArchiveFormat.Zip) { CompressionOption = CompressionOption.Maximum }))
            {
                WriteTree(zip);
            }
            using (IDirectory zip = Service.OpenRead(new FileBasedArchiveInfo(path, ArchiveFormat.Zip)))
            {
                AssertTree(zip);
            }
            Assert.True(new FileInfo(path).Length < s_Text.Length);

            // The remaining options go through memory streams, each written and read back
            // separately.
            foreach (CompressionOption option in new[] { CompressionOption.NotCompressed, CompressionOption.Normal, CompressionOption.Fast, CompressionOption.SuperFast })
            {
                var stream = new MemoryStream();
                using (IWriteableDirectory zip = Service.CreateNew(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip) { CompressionOption = option }))
                {
                    WriteTree(zip);
                }
                // The caller's stream stays open; only NotCompressed stores the entries as they are.
                Assert.True(stream.CanRead);
                // With NotCompressed the archive holds the raw text plus headers, so it is larger
                // than s_Text; every compressing option must come in below it.
                Assert.Equal(option == CompressionOption.NotCompressed, stream.Length > s_Text.Length);
                stream.Position = 0;
                using (IDirectory zip = Service.OpenRead(new StreamBasedArchiveInfo(stream)))
                {
                    AssertTree(zip);
                }
            }
        }

        [Fact]
        public void AppendKeepsOldEntriesAndAddsNewOnes()
        {
            string path = Path.Combine(m_Dir, "append.zip");
            using (IWriteableDirectory zip = Service.CreateNew(new FileBasedArchiveInfo(path, ArchiveFormat.Zip)))
            {
                // The first archive holds only old/one.txt.
                WriteFile(zip.CreateDirectory("old"), "one.txt", Encoding.UTF8.GetBytes("first"));
            }
            // OpenAppend on the existing file adds entries after the old ones.
            using (IWriteableDirectory zip = Service.OpenAppend(new FileBasedArchiveInfo(path, ArchiveFormat.Zip)))
            {
                WriteFile(zip.CreateDirectory("new"), "two.txt", Encoding.UTF8.GetBytes("second"));
                WriteFile(zip, "three.txt", s_Text);
            }

            using (IDirectory zip = Service.OpenRead(new FileBasedArchiveInfo(path, ArchiveFormat.Zip)))
            {
                // ReadAll flattens the tree into slash-separated paths such as "old/one.txt".
                Dictionary<string, byte[]> entries = ReadAll(zip, "");
                // Sorted ordinally, so the order of entries inside the archive does not matter to
                // the check.
                Assert.Equal(new[] { "new/two.txt", "old/one.txt", "three.txt" }, entries.Keys.OrderBy(k => k, StringComparer.Ordinal));
                Assert.Equal("first", Encoding.UTF8.GetString(entries["old/one.txt"]));
                Assert.Equal("second", Encoding.UTF8.GetString(entries["new/two.txt"]));
                Assert.Equal(s_Text, entries["three.txt"]);
            }
        }

        [Fact]
        public void EntryNamesLongerThanTheNameBufferAreRead()
        {
            var stream = new MemoryStream();
            // A 604-character name (600 plus ".txt") that must be read back whole.
            string name = new string('n', 600) + ".txt";
            using (IWriteableDirectory zip = Service.CreateNew(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip)))
            {
                WriteFile(zip, name, s_Binary);
            }
            stream.Position = 0;
            using (IDirectory zip = Service.OpenRead(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip)))
            {
                Assert.Equal(name, zip.GetFiles().Single().Name);
            }
        }

        [Fact]
        public void CreateRefusesAnExistingFileAndAppendAMissingOne()
        {
            string path = Path.Combine(m_Dir, "exists.zip");
            File.WriteAllText(path, "not to be overwritten");

            // CreateNew on an existing path throws and leaves the file's content untouched.
            Assert.Throws<IOException>(() => Service.CreateNew(new FileBasedArchiveInfo(path, ArchiveFormat.Zip)));
            Assert.Equal("not to be overwritten", File.ReadAllText(path));
            // Append needs an existing archive; a missing file throws.
            Assert.Throws<IOException>(() => Service.OpenAppend(new FileBasedArchiveInfo(Path.Combine(m_Dir, "missing.zip"), ArchiveFormat.Zip)));
            // A stream opened read-only cannot take a new archive either.
            Assert.Throws<IOException>(() => Service.CreateNew(new StreamBasedArchiveInfo(new MemoryStream(new byte[0], false), ArchiveFormat.Zip)));
        }

        [Fact]
        public void PasswordProtectedEntriesNeedTheirPassword()
        {
            var stream = new MemoryStream();
            using (IWriteableDirectory zip = Service.CreateNew(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip) { Password = Secure("right") }))
            {
                // Three entries, all written with the same password.
                for (int i = 0; i < 3; i++)
                {
                    WriteFile(zip, "secret" + i + ".txt", s_Text);
                }
            }
            // Bit 0 of the first local header's flags marks an encrypted entry.
            Assert.Equal(1, stream.ToArray()[6] & 1);

            stream.Position = 0;
            using (IDirectory zip = Service.OpenRead(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip) { Password = Secure("right") }))
            {
                // With the right password every entry reads back unchanged.
                Assert.All(zip.GetFiles(), file => Assert.Equal(s_Text, ReadFile(file)));
            }

            // Minizip does not check a password when it opens an entry: the wrong key shows as a data
            // error while inflating (in rare cases garbage that inflates, never the content).
            stream.Position = 0;
            // Counts entries whose read failed with InvalidDataException.
            int dataErrors = 0;
            using (IDirectory zip = Service.OpenRead(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip) { Password = Secure("wrong") }))
            {
                foreach (IFile file in zip.GetFiles())
                {
                    try
                    {
                        Assert.NotEqual(s_Text, ReadFile(file));
                    }
                    catch (InvalidDataException)
                    {
                        dataErrors++;
                    }
                }
            }
            // At least one of the three entries must fail to inflate; three wrong-but-readable
            // results would fail the test.
            Assert.NotEqual(0, dataErrors);
        }

        [Fact]
        public void OpeningWhatIsNoArchiveFails()
        {
            string path = Path.Combine(m_Dir, "text.zip");
            File.WriteAllBytes(path, s_Text);

            IOException error = Assert.Throws<IOException>(() => Service.OpenRead(new FileBasedArchiveInfo(path, ArchiveFormat.Zip)));
            // The file variant's message names the path. The exclusive open below succeeds only if
            // the service no longer holds the file.
            Assert.Equal("Unable to open the zip archive (data source: " + path + ").", error.Message);
            // The file opened for the attempt is closed again.
            using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }

            // Random bytes in a stream are refused as well, with "unknown stream" in the message.
            error = Assert.Throws<IOException>(() => Service.OpenRead(new StreamBasedArchiveInfo(new MemoryStream(s_Binary), ArchiveFormat.Zip)));
            Assert.Contains("unknown stream", error.Message);
            // A missing file gives exactly FileNotFoundException, since Assert.Throws does not
            // accept other IOException subtypes.
            Assert.Throws<FileNotFoundException>(() => Service.OpenRead(new FileBasedArchiveInfo(Path.Combine(m_Dir, "missing.zip"), ArchiveFormat.Zip)));
        }

        [Fact]
        public void ReadArchiveReopensEntriesFromSavedPositions()
        {
            // 002 and 032 cast the opened archive to IZipExtractor (internal to them).
            var stream = new MemoryStream();
            using (IWriteableDirectory zip = Service.CreateNew(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip)))
            {
                WriteFile(zip, "a.txt", Encoding.UTF8.GetBytes("alpha"));
                WriteFile(zip, "b.bin", s_Binary);
            }
            stream.Position = 0;
            using (IDirectory zip = Service.OpenRead(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip)))
            {
                // The interface is looked up by full name with throwOnError true, so a rename
                // fails here.
                Type extractor = typeof(IDirectory).Assembly.GetType("Siemens.Automation.Archiving.Internal.IZipExtractor", true);
                Assert.IsAssignableFrom(extractor, zip);
                // GetFileInfos returns a dictionary keyed by entry name, and its values are what
                // GetFile takes to reopen an entry.
                var infos = (IDictionary)extractor.GetMethod("GetFileInfos").Invoke(zip, null);
                Assert.Equal(2, infos.Count);
                // Reopening in reverse order moves the native cursor back.
                var file = (IFile)extractor.GetMethod("GetFile").Invoke(zip, new[] { infos["b.bin"] });
                Assert.Equal(s_Binary, ReadFile(file));
                file = (IFile)extractor.GetMethod("GetFile").Invoke(zip, new[] { infos["a.txt"] });
                Assert.Equal("alpha", Encoding.UTF8.GetString(ReadFile(file)));
            }
        }

        /// <summary>
        /// Builds readme.txt at the root, docs/a.txt, docs/deep/b.bin and an empty folder named
        /// "empty", which is the layout AssertTree expects.
        /// </summary>
        private static void WriteTree(IWriteableDirectory zip)
        {
            WriteFile(zip, "readme.txt", s_Text);
            IWriteableDirectory docs = zip.CreateDirectory("docs");
            WriteFile(docs, "a.txt", Encoding.UTF8.GetBytes("in docs"));
            WriteFile(docs.CreateDirectory("deep"), "b.bin", s_Binary);
            zip.CreateDirectory("empty");
        }

        private static void AssertTree(IDirectory zip)
        {
            // The root lists exactly one file and two folders in this order; the empty folder must
            // survive as an entry of its own.
            Assert.Equal(new[] { "readme.txt" }, zip.GetFiles().Select(f => f.Name));
            Assert.Equal(new[] { "docs", "empty" }, zip.GetDirectories().Select(d => d.Name));
            IFile readme = zip.GetFile("readme.txt");
            // Size is the uncompressed length, not the stored one.
            Assert.Equal(s_Text.Length, readme.Size);
            Assert.Equal(s_Time, readme.Timestamp);
            Assert.Equal(s_Text, ReadFile(readme));
            Assert.Equal("in docs", Encoding.UTF8.GetString(ReadFile(zip.GetDirectory("docs").GetFile("a.txt"))));
            Assert.Equal(s_Binary, ReadFile(zip.GetDirectory("docs").GetDirectory("deep").GetFile("b.bin")));
            Assert.Empty(zip.GetDirectory("empty").GetFiles());
        }

        private static void WriteFile(IWriteableDirectory directory, string name, byte[] content)
        {
            using (IWriteableFile file = directory.CreateFile(name, s_Time))
            using (Stream stream = file.OpenWrite())
            {
                // The nested usings dispose the stream before the file, which ends the entry's
                // content before the entry itself is closed.
                stream.Write(content, 0, content.Length);
            }
        }

        internal static byte[] ReadFile(IFile file)
        {
            // Copies the whole entry into memory, so callers compare complete byte arrays.
            using (Stream stream = file.OpenRead())
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        /// <summary>
        /// Recurses with a growing prefix such as "docs/deep/"; Add throws if two entries map to
        /// the same path.
        /// </summary>
        private static Dictionary<string, byte[]> ReadAll(IDirectory directory, string prefix)
        {
            var result = new Dictionary<string, byte[]>();
            foreach (IFile file in directory.GetFiles())
            {
                result[prefix + file.Name] = ReadFile(file);
            }
            foreach (IDirectory subdirectory in directory.GetDirectories())
            {
                foreach (KeyValuePair<string, byte[]> entry in ReadAll(subdirectory, prefix + subdirectory.Name + "/"))
                {
                    result.Add(entry.Key, entry.Value);
                }
            }
            return result;
        }

        private static SecureString Secure(string text)
        {
            // Copies the text into a SecureString one character at a time, as the archive info's
            // Password takes it.
            var secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }
    }
}
