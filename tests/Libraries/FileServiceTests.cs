/*
 * Exercises the file service of an Installation. The constructor maps the all-users and
 * current-user locations to data/all and data/user under the installation root through two
 * deployment identifier files, and puts two files under Docs. Each test calls a FileServiceWorker,
 * which runs in the installation's domain, reaches FileServiceFacade.FileService there and reports
 * results as strings. The tests check reading each kind of directory, writing, packages, wildcards
 * and integrity checks. Because xUnit builds a new instance per test, each test gets a fresh
 * installation, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using Siemens.Automation.FileIO;
using Xunit;

namespace Siemens.Automation.Tests.Libraries
{
    /// <summary>
    /// The file service of an installation: its own files through the installation's file system,
    /// all users' and the current user's data where its deployment files (meta/Global) put them,
    /// and temp.
    /// </summary>
    public sealed class FileServiceTests : IDisposable
    {
        private readonly Installation m_Installation = new Installation();
        private readonly string m_Data;
        /// <summary>
        /// The worker is created after the deployment files are written, so its service sees those
        /// mappings.
        /// </summary>
        private readonly FileServiceWorker m_Worker;

        public FileServiceTests()
        {
            m_Data = Path.Combine(m_Installation.Root, "data");
            m_Installation.WriteFile("meta/Global/Automation-LocalFileService-DeploymentIdentifier.xml", Deployment("LocalFileStrategy_AllUserInstallation", Path.Combine(m_Data, "all")));
            m_Installation.WriteFile("meta/Global/Automation-Global-DeploymentIdentifier.xml", Deployment("PersonalAppDataPath", Path.Combine(m_Data, "user")));
            m_Installation.WriteFile("Docs/readme.txt", "installed");
            m_Installation.WriteFile("Docs/Sub/more.txt", "more");
            m_Worker = m_Installation.Create<FileServiceWorker>();
        }

        /// <summary>
        /// A literal path prefix for the named identifier; the test passes a folder under the
        /// installation root.
        /// </summary>
        private static string Deployment(string identifier, string path)
        {
            return "<Deployment xmlns='urn:deployment'><DeploymentPathIdentifier name='" + identifier + "'>" +
                   "<PathPrefix><InsertLiteral string='" + path + "'/></PathPrefix></DeploymentPathIdentifier></Deployment>";
        }

        public void Dispose()
        {
            m_Installation.Dispose();
        }

        [Fact]
        public void EachKindOfDirectoryIsRead()
        {
            Directory.CreateDirectory(Path.Combine(m_Data, "all", "Shared"));
            File.WriteAllText(Path.Combine(m_Data, "all", "Shared", "a.txt"), "all users");
            Directory.CreateDirectory(Path.Combine(m_Data, "user", "Mine"));
            File.WriteAllText(Path.Combine(m_Data, "user", "Mine", "u.txt"), "current user");
            // A unique name, because the temp location is the machine's real temp folder, shared
            // with other processes.
            string temp = "filesvc-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), temp));
            File.WriteAllText(Path.Combine(Path.GetTempPath(), temp, "t.txt"), "temp");
            try
            {
                // An installation directory lists the files of its subfolders as well.
                Assert.Equal("more.txt=more|readme.txt=installed|Sub", m_Worker.Read(VirtualFileSystem.Installation, "Docs"));
                Assert.Equal("a.txt=all users|", m_Worker.Read(VirtualFileSystem.AllUsers, "Shared"));
                Assert.Equal("u.txt=current user|", m_Worker.Read(VirtualFileSystem.CurrentUser, "Mine"));
                Assert.Equal("t.txt=temp|", m_Worker.Read(VirtualFileSystem.Temp, temp));
                // Read reports "missing" instead of throwing when the directory is absent.
                Assert.Equal("missing", m_Worker.Read(VirtualFileSystem.AllUsers, "Nothing"));
            }
            finally
            {
                Directory.Delete(Path.Combine(Path.GetTempPath(), temp), true);
            }
        }

        [Fact]
        public void FilesAreWrittenIntoAWriteableDirectory()
        {
            // Settings did not exist beforehand; Write creates it, and the returned text is a Read
            // of the folder afterwards.
            Assert.Equal("new.txt=written|", m_Worker.Write(VirtualFileSystem.CurrentUser, "Settings", "new.txt", "written"));
            Assert.Equal("written", File.ReadAllText(Path.Combine(m_Data, "user", "Settings", "new.txt")));
            // Installation directories cannot be opened for writing, and Write reports the
            // exception's type name.
            Assert.Equal(typeof(NotSupportedException).Name, m_Worker.Write(VirtualFileSystem.Installation, "Docs", "x.txt", "x"));
        }

        [Fact]
        public void APackageWrittenIsReadBackAsTheContentsOfItsFolder()
        {
            // The arguments after the package name are pairs of file name and content.
            m_Worker.WritePackage(VirtualFileSystem.AllUsers, "Packages", "one.mpk", "config.xml", "<config/>", "data.bin", "binary");
            File.WriteAllText(Path.Combine(m_Data, "all", "Packages", "plain.txt"), "plain");

            // The package is stored on disk as the single file one.mpk.
            Assert.True(File.Exists(Path.Combine(m_Data, "all", "Packages", "one.mpk")));
            // Reading the folder lists the package's files merged with the plain file, not the
            // package file itself.
            Assert.Equal("config.xml=<config/>|data.bin=binary|plain.txt=plain|", m_Worker.Read(VirtualFileSystem.AllUsers, "Packages"));
            // A '?' beside a leading or trailing star is a wildcard too.
            Assert.Equal("config.xml", m_Worker.Matching(VirtualFileSystem.AllUsers, "Packages", "*.xm?"));
            Assert.Equal("config.xml", m_Worker.Matching(VirtualFileSystem.AllUsers, "Packages", "con?ig*"));
        }

        [Fact]
        public void OnlyInstallationDirectoriesCanBeCheckedForIntegrity()
        {
            // No catalogue can be read here (the Windows catalogue API is absent), so the installed files are not verified.
            m_Installation.WriteFile("Catalog/product.cat", "not a catalogue");
            // The catalogue file is not valid, so every installed file gets the status Unknown and
            // the directory is not valid.
            string result = m_Worker.CheckIntegrity(VirtualFileSystem.Installation, "Docs");
            Assert.StartsWith("False:", result);
            Assert.Contains("readme.txt (Unknown)", result);
            Assert.Contains("more.txt (Unknown)", result);

            Directory.CreateDirectory(Path.Combine(m_Data, "all", "Plain"));
            // Other locations are refused with a message instead of being checked.
            Assert.Equal("False:Integrity checking is only supported for installation directories.", m_Worker.CheckIntegrity(VirtualFileSystem.AllUsers, "Plain"));
        }
    }

    /// <summary>
    /// Runs in the installation's application domain.
    /// </summary>
    public sealed class FileServiceWorker : MarshalByRefObject
    {
        /// <summary>
        /// "name=content|" for each file (sorted), then the subfolder names; "missing" if the directory does not exist.
        /// </summary>
        public string Read(VirtualFileSystem fileSystem, string relativePath)
        {
            IDirectory directory;
            // TryGetDirectoryForRead returns false for a directory that does not exist, which
            // becomes "missing".
            if (!FileServiceFacade.FileService.TryGetDirectoryForRead(fileSystem, relativePath, out directory))
            {
                return "missing";
            }

            using (directory)
            {
                // Files are sorted by ordinal name and each contributes its full text content.
                var files = directory.GetFiles().OrderBy(x => x.Name, StringComparer.Ordinal).Select(x => x.Name + "=" + ReadAll(x));
                var folders = directory.GetDirectories().Select(x => x.Name).OrderBy(x => x, StringComparer.Ordinal);
                // Example: files a (x) and b (y) with subfolder Sub give "a=x|b=y|Sub"; several
                // folders are separated by commas, and an empty directory gives "".
                return string.Concat(files.Select(x => x + "|")) + string.Join(",", folders);
            }
        }

        public string Matching(VirtualFileSystem fileSystem, string relativePath, string pattern)
        {
            using (IDirectory directory = FileServiceFacade.FileService.GetDirectoryForRead(fileSystem, relativePath))
            {
                // Matching names are sorted ordinally and joined with commas; no match gives "".
                return string.Join(",", directory.GetFiles(pattern).Select(x => x.Name).OrderBy(x => x, StringComparer.Ordinal));
            }
        }

        public string Write(VirtualFileSystem fileSystem, string relativePath, string fileName, string content)
        {
            try
            {
                using (IWriteableDirectory directory = FileServiceFacade.FileService.GetDirectoryForWrite(fileSystem, relativePath))
                {
                    // "." makes the target directory exist before the file is created in it.
                    directory.CreateDirectory(".");
                    using (IWriteableFile file = directory.CreateFile(fileName))
                    using (var writer = new StreamWriter(file.OpenWrite()))
                    {
                        writer.Write(content);
                    }
                }

                // The result is read back through the service rather than from disk.
                return Read(fileSystem, relativePath);
            }
            catch (Exception ex)
            {
                // Any failure becomes its type name, which is what the tests compare.
                return ex.GetType().Name;
            }
        }

        public void WritePackage(VirtualFileSystem fileSystem, string relativePath, string packageName, params string[] namesAndContents)
        {
            using (IWriteableDirectory package = FileServiceFacade.FileService.CreatePackageForWrite(fileSystem, relativePath, packageName))
            {
                // The index steps over name and content pairs: element i is the file name and
                // element i+1 its content.
                for (int i = 0; i < namesAndContents.Length; i += 2)
                {
                    using (IWriteableFile file = package.CreateFile(namesAndContents[i]))
                    using (var writer = new StreamWriter(file.OpenWrite()))
                    {
                        writer.Write(namesAndContents[i + 1]);
                    }
                }
            }
        }

        public string CheckIntegrity(VirtualFileSystem fileSystem, string relativePath)
        {
            using (IDirectory directory = FileServiceFacade.FileService.GetDirectoryForRead(fileSystem, relativePath))
            {
                DirectoryIntegrity integrity = directory.CheckIntegrity();
                // IsValid prints as True or False, followed by a colon and the details text.
                return integrity.IsValid + ":" + integrity.Details;
            }
        }

        /// <summary>
        /// Reads a file's whole content as text through the service's stream.
        /// </summary>
        private static string ReadAll(IFile file)
        {
            using (var reader = new StreamReader(file.OpenRead()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
