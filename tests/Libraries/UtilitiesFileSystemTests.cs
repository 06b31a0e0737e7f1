/*
 * Builds a temporary tree with an Install folder and an Overlay folder, where shadow.xml exists in
 * both with different contents. It writes a configuration file listing those folders and checks
 * the FileSystemAccess opened from it. The tests cover lookup, listing and reading across
 * directories, entries of a package file seen as files of its folder, changes landing in the
 * writable directory, and directory rules that limit which files are visible. Each instance uses
 * its own random base folder and deletes it on Dispose. Sys and Read are internal static so the
 * other test class can reuse them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Siemens.Automation.Archiving;
using Siemens.Automation.Compression;
using Siemens.Automation.Utilities.ApplicationConfiguration;
using Xunit;

namespace Siemens.Automation.Tests.Libraries
{
    /// <summary>
    /// The installation's file system as its configuration file gives it: a read-only installation
    /// directory and a writable overlay, searched in that order.
    /// </summary>
    public sealed class UtilitiesFileSystemTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh folder and no
        /// test sees another's files.
        /// </summary>
        private readonly string m_Base = Path.Combine(Path.GetTempPath(), "fsa-" + Guid.NewGuid().ToString("N"));

        public UtilitiesFileSystemTests()
        {
            Write("Install/Meta/a.xml", "A");
            Write("Install/Meta/shadow.xml", "install");
            Write("Install/bin/Lib.dll", "lib");
            Write("Overlay/Meta/b.xml", "B");
            Write("Overlay/Meta/shadow.xml", "overlay");
        }

        public void Dispose()
        {
            Directory.Delete(m_Base, true);
        }

        /// <summary>
        /// Test paths are written with '/' and converted to the platform separator; for example,
        /// "Meta/a.xml" becomes "Meta\a.xml" on Windows. Expected paths returned by the access are
        /// built in the same form.
        /// </summary>
        internal static string Sys(string path)
        {
            return path.Replace('/', Path.DirectorySeparatorChar);
        }

        private string Write(string relativePath, string content)
        {
            string path = Path.Combine(m_Base, Sys(relativePath));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// A package: a zip archive whose entries are deflated with zlib (no preset dictionary for
        /// entries that are not text).
        /// </summary>
        private void WritePackage(string relativePath, string entryName, string content)
        {
            string path = Path.Combine(m_Base, Sys(relativePath));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            using (var package = ArchivingServiceFacade.ArchivingService.CreateNew(new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip)))
            using (var entry = package.CreateFile(entryName).OpenWrite())
            using (var deflate = new ZlibDeflateStream(entry, CompressionMode.Compress))
            {
                // "packed" encodes to 6 UTF-8 bytes, which is the size the package test expects
                // from GetFileSize for the unpacked entry.
                byte[] bytes = Encoding.UTF8.GetBytes(content);
                deflate.Write(bytes, 0, bytes.Length);
            }
        }

        private FileSystemAccess Open(string directories)
        {
            // Every call overwrites the same configuration file in the base folder, then opens it
            // with m_Base as the base. Relative directory paths such as 'Install' therefore
            // resolve inside the temporary tree, as the absolute path expected for Lib.dll shows.
            string config = Write("TIA-Configuration.xml", "<Configuration name='Test'>" + directories + "</Configuration>");
            return AppConfigFacade.GetFileSystemAccessForConfigFile(new FileSystemParams(), m_Base, config);
        }

        internal static string Read(Stream stream)
        {
            // Disposing the reader also disposes the stream, so the stream passed in is closed
            // once it has been read.
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void FilesAreFoundReadAndListedAcrossTheConfiguredDirectories()
        {
            FileSystemAccess access = Open("<Directory path='Install'/><Directory path='Overlay' writable='true'/>");

            // Relative paths may be written with '\' as well.
            Assert.True(access.FileExists(@"Meta\a.xml"));
            Assert.True(access.FileExists("Meta/b.xml"));
            Assert.False(access.FileExists("Meta/none.xml"));
            Assert.True(access.FolderExists("Meta"));
            // The listing merges both directories and lists shadow.xml once, with paths relative
            // to the configured root. It is sorted ordinally because the order in which the access
            // returns entries is not asserted.
            Assert.Equal(new[] { Sys("Meta/a.xml"), Sys("Meta/b.xml"), Sys("Meta/shadow.xml") }, access.GetFiles("Meta", "*.xml", GetFilesOptions.None).OrderBy(x => x, StringComparer.Ordinal));
            // The first directory holding a file wins.
            Assert.Equal("install", Read(access.OpenFileForReading("Meta/shadow.xml")));
            Assert.Equal(Path.Combine(m_Base, Sys("Install/bin/Lib.dll")), access.TryGetAbsolutePathForAssembly("Lib.dll"));
            // An empty folder name lists the top level. Meta exists in both directories but
            // appears only once.
            Assert.Equal(new[] { "Meta", "bin" }, access.GetFolders("", SearchOption.TopDirectoryOnly).OrderBy(x => x, StringComparer.Ordinal));
        }

        [Fact]
        public void AFolderHoldingAPackageShowsItsEntries()
        {
            WritePackage("Install/Pkg/p.mpk", "inside.dat", "packed");
            FileSystemAccess access = Open("<Directory path='Install'/><Directory path='Overlay' writable='true'/>");

            // The package file itself is reported as a package, while its entry is addressed as
            // Pkg/inside.dat, as though the entry lay directly in the package's folder.
            Assert.True(access.PackageExists("Pkg/p.mpk"));
            Assert.True(access.FileExists("Pkg/inside.dat"));
            Assert.Equal(new[] { Sys("Pkg/inside.dat") }, access.GetFiles("Pkg", "*", GetFilesOptions.None));
            Assert.Equal("packed", Read(access.OpenFileForReading(@"Pkg\inside.dat")));
            Assert.Equal(6, access.GetFileSize("Pkg/inside.dat"));
            // With the flag set, the absolute path of a packed entry runs through the package
            // file. Without it, the same call throws FileNotFoundException, because no such file
            // exists on disk.
            Assert.Equal(Path.Combine(m_Base, Sys("Install/Pkg/p.mpk/inside.dat")), access.GetAbsolutePath("Pkg/inside.dat", true));
            Assert.Throws<FileNotFoundException>(() => access.GetAbsolutePath("Pkg/inside.dat"));
        }

        [Fact]
        public void ChangesGoToTheFirstWritableDirectory()
        {
            FileSystemAccess access = Open("<Directory path='Install'/><Directory path='Overlay' writable='true'/>");

            // The new file goes to Overlay, the only writable directory. Creating the same path
            // again throws IOException instead of overwriting.
            access.CreateFile("Meta/c.xml", null, new MemoryStream(Encoding.UTF8.GetBytes("C")));
            Assert.Throws<IOException>(() => access.CreateFile("Meta/c.xml", null, null));
            access.CopyFile("Meta/c.xml", "Meta/d.xml", false);
            access.MoveFile("Meta/d.xml", "Meta/e.xml");
            access.DeleteFile("Meta/c.xml");
            // The copy, move and delete all happened in Overlay, so after c.xml is deleted only
            // e.xml is left, and it still holds the original content.
            Assert.Equal("C", File.ReadAllText(Path.Combine(m_Base, Sys("Overlay/Meta/e.xml"))));
            Assert.False(access.FileExists("Meta/c.xml"));
            Assert.False(access.FileExists("Meta/d.xml"));
            Assert.Equal("C", Read(access.OpenFileForReading("Meta/e.xml")));

            // The folder copy takes the merged view of Meta and writes it under Overlay/Copy;
            // b.xml coming from Overlay is checked there.
            access.CopyFolder("Meta", "Copy", false);
            Assert.True(File.Exists(Path.Combine(m_Base, Sys("Overlay/Copy/b.xml"))));
            access.MoveFolder("Copy", "Moved");
            Assert.True(access.FileExists("Moved/e.xml"));
            access.DeleteFolder("Moved");
            Assert.False(access.FolderExists("Moved"));

            // The installation directory is read-only: its files cannot be written or deleted.
            Assert.Throws<FileNotFoundException>(() => access.OpenFileForWriting("Meta/a.xml"));
            Assert.Throws<FileNotFoundException>(() => access.DeleteFile("bin/Lib.dll"));
        }

        [Fact]
        public void TheRulesOfADirectoryDecideWhichOfItsFilesAreUsed()
        {
            // The packaging description is written under the base folder beside the configuration,
            // not inside Install. It puts only Meta\a.xml into package Core of product Tool.
            Write("Meta/Packaging/Packages.xml", @"<Packaging><Product name='Tool'><Package name='Core'><File path='Meta\a.xml'/></Package></Product></Packaging>");

            // The Core rule limits Install to a.xml. So shadow.xml is now read from Overlay, and
            // bin/Lib.dll is not found at all.
            FileSystemAccess package = Open("<Directory path='Install'><PackagingPackage name='Core'/></Directory><Directory path='Overlay'/>");
            Assert.True(package.FileExists("Meta/a.xml"));
            Assert.Equal("overlay", Read(package.OpenFileForReading("Meta/shadow.xml")));
            Assert.False(package.FileExists("bin/Lib.dll"));

            // With product rules naming Other and Tool, Install shows only Tool's files, so Meta
            // lists just a.xml.
            FileSystemAccess product = Open("<Directory path='Install'><PackagingProduct name='Other'/><PackagingProduct name='Tool'/></Directory>");
            Assert.Equal(new[] { Sys("Meta/a.xml") }, product.GetFiles("Meta", "*", GetFilesOptions.None));

            // The default edition (an embedded configuration) consists of the default product, which is every file.
            FileSystemAccess edition = Open("<Directory path='Install'><Edition name='Default'/></Directory>");
            Assert.True(edition.FileExists("bin/Lib.dll"));

            // A Product rule whose name is not known makes opening the configuration fail with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Open("<Directory path='Install'><Product name='Unknown'/></Directory>"));
        }
    }
}
