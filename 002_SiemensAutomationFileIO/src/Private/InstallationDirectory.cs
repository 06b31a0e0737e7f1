/*
 * Presents a folder of the installation as a read-only directory. It keeps a path relative to the
 * installation root and passes that path, or a child path combined onto it, to the installation
 * file-system access for every query. Child files and folders become new InstallationFile and
 * InstallationDirectory objects over combined relative paths. The integrity check turns the
 * access's failed-file list into a text report.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Siemens.Automation.Utilities.ApplicationConfiguration;

namespace Siemens.Automation.FileIO.Private
{
    internal sealed class InstallationDirectory : IDirectory
    {
        private readonly FileSystemAccess m_FileSystemAccess;

        private readonly string m_RelativePath;

        public InstallationDirectory(FileSystemAccess fileSystemAccess, string relativePath)
        {
            m_FileSystemAccess = fileSystemAccess;
            m_RelativePath = relativePath;
        }

        public string Name
        {
            get
            {
                // The last segment of the resolved absolute path is used; for example, a path
                // ending in "\Config\Libs" gives "Libs".
                return Path.GetFileName(m_FileSystemAccess.GetAbsolutePath(m_RelativePath));
            }
        }

        public string DiagnosticsPath
        {
            get
            {
                return m_FileSystemAccess.GetAbsolutePath(m_RelativePath);
            }
        }

        public bool DirectoryExists(string directoryName)
        {
            return m_FileSystemAccess.FolderExists(Path.Combine(m_RelativePath, directoryName));
        }

        public bool FileExists(string fileName)
        {
            return m_FileSystemAccess.FileExists(Path.Combine(m_RelativePath, fileName));
        }

        public IFile GetFile(string fileName)
        {
            return new InstallationFile(m_FileSystemAccess, Path.Combine(m_RelativePath, fileName));
        }

        public IEnumerable<IFile> GetFiles()
        {
            return GetFiles(null);
        }

        public IEnumerable<IFile> GetFiles(string pattern)
        {
            // Each returned entry is used directly as the relative path of a new InstallationFile.
            var files = m_FileSystemAccess.GetFiles(m_RelativePath, pattern, GetFilesOptions.IncludeRoot);
            return files.Select(x => new InstallationFile(m_FileSystemAccess, x));
        }

        public IEnumerable<IDirectory> GetDirectories()
        {
            // Only immediate subfolders are requested, and each is wrapped without any .mpk probe.
            var directories = m_FileSystemAccess.GetFolders(m_RelativePath, SearchOption.TopDirectoryOnly);
            return directories.Select(x => new InstallationDirectory(m_FileSystemAccess, x));
        }

        public IDirectory GetDirectory(string directoryName)
        {
            return new InstallationDirectory(m_FileSystemAccess, Path.Combine(m_RelativePath, directoryName));
        }

        public DirectoryIntegrity CheckIntegrity()
        {
            var integrityCheckResult = m_FileSystemAccess.CheckIntegrity(m_RelativePath);
            if (integrityCheckResult.IsValid)
            {
                return DirectoryIntegrity.Valid();
            }

            // Each failed entry becomes one line "key (value)"; for example, entries ("a.xml",
            // "x") and ("b.xml", "y") give the lines "a.xml (x)" and "b.xml (y)".
            var stringBuilder = new StringBuilder();
            foreach (var entry in integrityCheckResult.FailedFiles)
            {
                stringBuilder.AppendLine(string.Format("{0} ({1})", entry.Key, entry.Value));
            }

            return DirectoryIntegrity.Invalid(stringBuilder.ToString());
        }

        /// <summary>
        /// Holds no disposable resources of its own, so disposal does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
