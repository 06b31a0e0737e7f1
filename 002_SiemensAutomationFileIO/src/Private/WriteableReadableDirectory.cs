/*
 * Extends the readable disk directory with create and delete operations on the real file system.
 * Each operation rejects null, empty or rooted names, combines the name with this folder's path
 * and forwards to the access services. The two factory overrides make every file and subfolder
 * handed out writeable as well, which is what lets CreateDirectory and CreateFile cast their
 * results.
 */
namespace Siemens.Automation.FileIO.Private
{
    using Siemens.Automation.FileIO.Private.Access;
    using Siemens.Automation.FileIO.Private.Utilities;
    using System;
    using System.IO;

    internal class WriteableReadableDirectory : ReadableDirectory, IWriteableDirectory
    {
        internal WriteableReadableDirectory(string absoluteDirectoryPath, IDirectoryAccess directoryAccess, IFileAccess fileAccess) : base(absoluteDirectoryPath, directoryAccess, fileAccess)
        {
        }

        public IWriteableDirectory CreateDirectory(string directoryName)
        {
            if (string.IsNullOrEmpty(directoryName))
            {
                throw new ArgumentNullException("directoryName", "Cannot create a directory with null or empty name");
            }

            // Only rooted names are rejected; a relative name with separators still passes.
            PathValidation.CheckNotRooted(directoryName);

            string directoryPath = Path.Combine(AbsoluteDirectoryPath, directoryName);

            DirectoryAccess.CreateDirectory(directoryPath);
            // The cast holds because the override below always returns a
            // WriteableReadableDirectory.
            return (IWriteableDirectory)CreateDirectoryObjectForDirectoryPath(directoryPath);
        }

        public void DeleteDirectory(string directoryName)
        {
            if (string.IsNullOrEmpty(directoryName))
            {
                throw new ArgumentNullException("directoryName", "Cannot delete a directory with null or empty name");
            }

            PathValidation.CheckNotRooted(directoryName);

            DirectoryAccess.DeleteDirectory(Path.Combine(AbsoluteDirectoryPath, directoryName));
        }

        public IWriteableFile CreateFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "Cannot create a file with null or empty name");
            }

            PathValidation.CheckNotRooted(fileName);

            string filePath = Path.Combine(AbsoluteDirectoryPath, fileName);

            // The file is created on disk first, then wrapped; the cast holds because
            // CreateFileObjectForFilePath returns a WriteableReadableFile.
            FileAccess.CreateFile(filePath);
            return (IWriteableFile)CreateFileObjectForFilePath(filePath);
        }

        public void DeleteFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "Cannot delete a file with null or empty name");
            }

            PathValidation.CheckNotRooted(fileName);

            FileAccess.DeleteFile(Path.Combine(AbsoluteDirectoryPath, fileName));
        }

        protected override IFile CreateFileObjectForFilePath(string absoluteFilePath)
        {
            return new WriteableReadableFile(absoluteFilePath, FileAccess);
        }

        protected override IDirectory CreateDirectoryObjectForDirectoryPath(string absoluteDirectoryPath)
        {
            // Subfolders are always plain writeable directories; no check for .mpk packages is
            // made here.
            return new WriteableReadableDirectory(absoluteDirectoryPath, DirectoryAccess, FileAccess);
        }
    }
}
