using Siemens.Automation.FileIO.Private.Access;
using Siemens.Automation.FileIO.Private.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Siemens.Automation.FileIO.Private
{
    /// <summary>
    ///     Represents a directory for read access. The directory is read-only, therefore it is not possible to change the
    ///     directory (e. g. to add files to it).
    /// </summary>
    internal class ReadableDirectory : DirectoryBase, IDirectory
    {
        /// <summary>
        ///     Constructor of the ReadableDirectory class.
        /// </summary>
        /// <param name="absoluteDirectoryPath">Absolute path of the directory this object shall represent.</param>
        internal ReadableDirectory(string absoluteDirectoryPath, IDirectoryAccess directoryAccess, IFileAccess fileAccess) : base(absoluteDirectoryPath, directoryAccess, fileAccess)
        {
        }

        /// <summary>
        /// Holds no unmanaged resources; the files it returns are separate objects.
        /// </summary>
        void IDisposable.Dispose()
        {
            // No explicit action necessary in this implementation.
        }

        public string Name
        {
            get
            {
                return Path.GetFileName(AbsoluteDirectoryPath);
            }
        }

        public string DiagnosticsPath
        {
            get
            {
                return AbsoluteDirectoryPath;
            }
        }

        public bool DirectoryExists(string directoryName)
        {
            // Null or empty names are rejected before the rooted check, so a name can never reduce
            // the path to this folder.
            if (string.IsNullOrEmpty(directoryName) && string.IsNullOrEmpty(directoryName))
            {
                throw new ArgumentNullException("directoryName", "Directory name cannot be null or empty.");
            }
            // A rooted name would make Path.Combine drop AbsoluteDirectoryPath and reach outside
            // this folder.
            PathValidation.CheckNotRooted(directoryName);

            var absolutePath = Path.Combine(AbsoluteDirectoryPath, directoryName);
            return DirectoryAccess.DirectoryExists(absolutePath);
        }

        public bool FileExists(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "File name cannot be null or empty.");
            }
            PathValidation.CheckNotRooted(fileName);

            var absolutePath = Path.Combine(AbsoluteDirectoryPath, fileName);
            return FileAccess.FileExists(absolutePath);
        }

        public IFile GetFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "File name cannot be null or empty.");
            }
            PathValidation.CheckNotRooted(fileName);

            var absolutePath = Path.Combine(AbsoluteDirectoryPath, fileName);
            // Through the virtual factory, so derived directories can return their own file type.
            return CreateFileObjectForFilePath(absolutePath);
        }

        public IEnumerable<IFile> GetFiles()
        {
            // Deferred: the folder is listed and file objects are made each time the result is
            // enumerated.
            return DirectoryAccess.GetFiles(AbsoluteDirectoryPath).Select(CreateFileObjectForFilePath);
        }

        public IEnumerable<IFile> GetFiles(string pattern)
        {
            // Unlike the installation version, an empty or null pattern throws here instead of
            // listing everything.
            if (string.IsNullOrEmpty(pattern))
            {
                throw new ArgumentNullException("pattern", "Pattern for getting files in a directory cannot be null");
            }

            return DirectoryAccess.GetFiles(AbsoluteDirectoryPath, pattern).Select(CreateFileObjectForFilePath);
        }

        public IEnumerable<IDirectory> GetDirectories()
        {
            // Each subfolder is tested for .mpk files as it is enumerated, so listing costs one
            // folder scan per subfolder.
            return DirectoryAccess.GetDirectories(AbsoluteDirectoryPath).Select(CreateDirectoryObjectForDirectoryPath);
        }

        public IDirectory GetDirectory(string directoryName)
        {
            if (string.IsNullOrEmpty(directoryName))
            {
                throw new ArgumentNullException("directoryName", "Cannot open a directory with a null or empty name");
            }

            // No rooted-path check here, so a rooted name makes Path.Combine drop this folder's
            // path.
            return CreateDirectoryObjectForDirectoryPath(Path.Combine(AbsoluteDirectoryPath, directoryName));
        }

        public DirectoryIntegrity CheckIntegrity()
        {
            // Always invalid; only installation directories can be checked.
            return DirectoryIntegrity.Invalid("Integrity checking is only supported for installation directories.");
        }

        /// <summary>
        ///     Creates an IFile object that represents the file located at the given absolute path.
        /// </summary>
        /// <param name="absoluteFilePath">Absolute path of the file the IFile object shall represent.</param>
        /// <returns>IFile object that contains a stream for reading from the specified file.</returns>
        protected virtual IFile CreateFileObjectForFilePath(string absoluteFilePath)
        {
            return new ReadableFile(absoluteFilePath, FileAccess);
        }

        /// <summary>
        ///     Creates an IDirectory object that represents the directory located at the given absolute path.
        /// </summary>
        /// <param name="absoluteDirectoryPath">Absolute path of the directory the IDirectory object shall represent.</param>
        /// <returns>IDirectory object that contains the directory on the file system located at the given path.</returns>
        protected virtual IDirectory CreateDirectoryObjectForDirectoryPath(string absoluteDirectoryPath)
        {
            // Package folders are detected per subfolder, so a plain folder can return
            // package-backed children.
            if (IsSubfolderContainingMetaPackages(absoluteDirectoryPath))
            {
                return new ReadableMpkDirectory(absoluteDirectoryPath, DirectoryAccess, FileAccess);
            }

            return new ReadableDirectory(absoluteDirectoryPath, DirectoryAccess, FileAccess);
        }
    }
}
