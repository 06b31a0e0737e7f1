/*
 * Shared base for file-system directory objects: it validates and normalizes the absolute path
 * once, holds the directory and file accessors that derived classes reach through protected
 * properties, and offers an .mpk probe used to decide which directory type to build.
 */
using Siemens.Automation.FileIO.Private.Access;
using Siemens.Automation.FileIO.Private.Utilities;
using System;
using System.IO;

namespace Siemens.Automation.FileIO.Private
{
    internal class DirectoryBase
    {
        private readonly string m_AbsoluteDirectoryPath;
        private readonly IDirectoryAccess m_DirectoryAccess;
        private readonly IFileAccess m_FileAccess;

        internal DirectoryBase(string absoluteDirectoryPath, IDirectoryAccess directoryAccess, IFileAccess fileAccess)
        {
            // Null and empty are both rejected before normalization runs, so every derived object
            // holds a non-empty path.
            if (string.IsNullOrEmpty(absoluteDirectoryPath))
            {
                throw new ArgumentNullException("absoluteDirectoryPath", "Cannot create an IDirectory implementation with a null or empty path.");
            }
            m_AbsoluteDirectoryPath = PathValidation.NormalizePath(absoluteDirectoryPath);
            m_DirectoryAccess = directoryAccess;
            m_FileAccess = fileAccess;
        }

        protected string AbsoluteDirectoryPath
        {
            get { return m_AbsoluteDirectoryPath; }
        }

        protected IDirectoryAccess DirectoryAccess
        {
            get { return m_DirectoryAccess; }
        }

        protected IFileAccess FileAccess
        {
            get { return m_FileAccess; }
        }

        /// <summary>
        /// Stops at the first match: "Lib.MPK" has extension ".MPK", which compares equal to ".mpk"
        /// ignoring case, so the result is true; a folder whose listing has no such file gives
        /// false.
        /// </summary>
        protected bool IsSubfolderContainingMetaPackages(string absoluteDirectoryPath)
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
