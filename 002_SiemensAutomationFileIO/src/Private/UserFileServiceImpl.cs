/*
 * Hands out directory objects for caller-supplied absolute paths, with no base path and no rooting
 * check. Read requests always produce a plain ReadableDirectory, even for a folder holding .mpk
 * files; only subfolders reached through it are probed. The Try variants check existence first and
 * return false with a null directory, while the plain variants construct without checking.
 */
using Siemens.Automation.FileIO.Private.Utilities;
using Siemens.Automation.FileIO.Private.Access;

namespace Siemens.Automation.FileIO.Private
{
    internal class UserFileServiceImpl : IUserFileService
    {
        private readonly IDirectoryAccess m_DirectoryAccess;
        private readonly IFileAccess m_FileAccess;

        internal UserFileServiceImpl(IDirectoryAccess directoryAccess, IFileAccess fileAccess)
        {
            m_FileAccess = fileAccess;
            m_DirectoryAccess = directoryAccess;
        }

        public IDirectory GetDirectoryForRead(string absolutePath)
        {
            // The ReadableDirectory base constructor throws ArgumentNullException for a null or
            // empty path.
            return new ReadableDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
        }

        public bool TryGetDirectoryForRead(string absolutePath, out IDirectory directory)
        {
            if (m_DirectoryAccess.DirectoryExists(absolutePath))
            {
                directory = new ReadableDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
                return true;
            }
            directory = null;
            return false;
        }

        public IWriteableDirectory GetDirectoryForWrite(string absolutePath)
        {
            return new WriteableReadableDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
        }

        public bool TryGetDirectoryForWrite(string absolutePath, out IWriteableDirectory directory)
        {
            if (m_DirectoryAccess.DirectoryExists(absolutePath))
            {
                directory = new WriteableReadableDirectory(absolutePath, m_DirectoryAccess, m_FileAccess);
                return true;
            }
            directory = null;
            return false;
        }
    }
}
