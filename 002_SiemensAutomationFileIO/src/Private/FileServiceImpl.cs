/*
 * Resolves virtual file-system locations to directory objects. Installation requests are read-only
 * and go through the installation file-system access with the relative path as given. All-users,
 * current-user and temp requests are combined with the base path fixed at construction; for reads,
 * the folder is then probed for .mpk files to choose between a package-aware and a plain readable
 * directory. Write requests get a writeable directory, and package creation wraps a meta-package
 * implementation opened for writing.
 */
using Siemens.Automation.FileIO.Private.MetaPackage;
using Siemens.Automation.FileIO.Private.Utilities;
using Siemens.Automation.Utilities.ApplicationConfiguration;
using Siemens.Automation.FileIO.Private.Access;
using System;
using System.IO;

namespace Siemens.Automation.FileIO.Private
{
    internal class FileServiceImpl : IFileService
    {
        /// <summary>
        /// Used only for the Installation virtual file system; it works with relative paths rather
        /// than the absolute paths built for the other systems.
        /// </summary>
        private readonly FileSystemAccess m_InstallationFileSystemAccess;

        private readonly string m_AllUsersDirectory;
        private readonly string m_CurrentUserDirectory;
        private readonly string m_TempDirectory;
        private readonly IDirectoryAccess m_DirectoryAccess;
        private readonly IFileAccess m_FileAccess;

        internal FileServiceImpl(FileSystemAccess installationFileSystemAccess,
                                 string allUsersDirectory,
                                 string currentUserDirectory,
                                 string tempDirectory,
                                 IDirectoryAccess directoryAccess,
                                 IFileAccess fileAccess)
        {
            m_InstallationFileSystemAccess = installationFileSystemAccess;
            m_AllUsersDirectory = allUsersDirectory;
            m_CurrentUserDirectory = currentUserDirectory;
            m_TempDirectory = tempDirectory;
            m_DirectoryAccess = directoryAccess;
            m_FileAccess = fileAccess;
        }

        IDirectory IFileService.GetDirectoryForRead(VirtualFileSystem fileSystem, string relativePath)
        {
            PathValidation.CheckNotRooted(relativePath);

            // Installation returns before the path is combined and before any .mpk probe, so
            // installation directories are never package-aware here.
            if (fileSystem == VirtualFileSystem.Installation)
            {
                return new InstallationDirectory(m_InstallationFileSystemAccess, relativePath);
            }

            var absolutePath = GetAbsolutePathForStrategy(fileSystem, relativePath);

            // The folder's files are listed without a prior existence check, unlike
            // TryGetDirectoryForRead; a single .mpk file makes the whole folder a
            // ReadableMpkDirectory.
            if (IsSubfolderContainingMetaPackages(absolutePath))
            {
                return new ReadableMpkDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
            }

            return new ReadableDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
        }

        IWriteableDirectory IFileService.GetDirectoryForWrite(VirtualFileSystem fileSystem, string relativePath)
        {
            PathValidation.CheckNotRooted(relativePath);

            // Installation content can only be read; write requests fail before any path is built.
            if (fileSystem == VirtualFileSystem.Installation)
            {
                throw new NotSupportedException("Cannot write within the installation directory.");
            }

            var absolutePath = GetAbsolutePathForStrategy(fileSystem, relativePath);
            return new WriteableReadableDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
        }

        IWriteableDirectory IFileService.CreatePackageForWrite(VirtualFileSystem fileSystem, string relativePath, string packageName)
        {
            // Like the other entry points, relativePath is checked for being rooted here.
            PathValidation.CheckNotRooted(relativePath);

            if (fileSystem == VirtualFileSystem.Installation)
            {
                throw new NotSupportedException("Cannot write within the installation directory.");
            }

            var absolutePath = GetAbsolutePathForStrategy(fileSystem, relativePath);

            // The parameter marks the package as opened for writing; packageName is passed through
            // as given, and absolutePath is the folder that holds the package.
            var parameter = new MetaPackageParameter { ForWriting = true };
            return new WriteableMpkDirectory(new MetaPackageImplementation(absolutePath, packageName, parameter, m_DirectoryAccess, m_FileAccess));
        }

        /// <summary>
        /// Try to read the directory and return any mpk's as virtual subfolders to the caller.
        /// </summary>
        /// <param name="fileSystem">Virtual filestructure in which directory is located</param>
        /// <param name="relativePath">Path inside virtual filestructure</param>
        /// <param name="directory">Out parameter to read directory if found, otherwise null</param>
        /// <returns>True if directory can be found and read, otherwise false</returns>
        bool IFileService.TryGetDirectoryForRead(VirtualFileSystem fileSystem, string relativePath, out IDirectory directory)
        {
            PathValidation.CheckNotRooted(relativePath);

            if (fileSystem == VirtualFileSystem.Installation)
            {
                // Existence is checked on the relative path before construction, so a false result
                // never comes with a directory object.
                if (!m_InstallationFileSystemAccess.FolderExists(relativePath))
                {
                    directory = null;
                    return false;
                }
                directory = new InstallationDirectory(m_InstallationFileSystemAccess, relativePath);
                return true;
            }
            else
            {
                var absolutePath = GetAbsolutePathForStrategy(fileSystem, relativePath);
                // Existence is checked before the .mpk probe, so GetFiles is only called on a
                // folder reported to exist.
                var directoryExists = m_DirectoryAccess.DirectoryExists(absolutePath);
                if (!directoryExists)
                {
                    directory = null;
                    return false;
                }
                if (IsSubfolderContainingMetaPackages(absolutePath))
                {
                    directory = new ReadableMpkDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
                }
                else
                {
                    directory = new ReadableDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
                }
                return true;
            }
        }

        /// <summary>
        /// Maps a virtual file system to its base path and appends relativePath; for example, base
        /// "C:\Data" with "Proj\Lib" gives "C:\Data\Proj\Lib". Callers reject rooted paths first
        /// because Path.Combine drops the base when its second part is rooted. Installation would
        /// land in default, but every caller handles it before calling.
        /// </summary>
        private string GetAbsolutePathForStrategy(VirtualFileSystem fileSystem, string relativePath)
        {
            string basePath;

            switch (fileSystem)
            {
                case VirtualFileSystem.AllUsers:
                    basePath = m_AllUsersDirectory;
                    break;
                case VirtualFileSystem.Temp:
                    basePath = m_TempDirectory;
                    break;
                case VirtualFileSystem.CurrentUser:
                    basePath = m_CurrentUserDirectory;
                    break;
                default:
                    throw new InvalidOperationException("The used enum is not valid.");
            }

            return Path.Combine(basePath, relativePath);
        }

        /// <summary>
        /// Same probe as in DirectoryBase: it returns true as soon as one listed file has an .mpk
        /// extension in any letter case, and false when no listed file has one.
        /// </summary>
        private bool IsSubfolderContainingMetaPackages(string absoluteDirectoryPath)
        {
            var files = m_DirectoryAccess.GetFiles(absoluteDirectoryPath);
            foreach (string file in files)
            {
                string ext = Path.GetExtension(file);
                if (String.Compare(ext, ".mpk", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
