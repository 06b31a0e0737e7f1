/*
 * Represents a read-only installation file identified by a path relative to the installation root.
 * Every property and OpenRead forward that path to the installation file-system access on each
 * call, so nothing is cached.
 */
using System;
using System.IO;
using Siemens.Automation.Utilities.ApplicationConfiguration;

namespace Siemens.Automation.FileIO.Private
{
    internal sealed class InstallationFile : IFile
    {
        private readonly FileSystemAccess m_FileSystemAccess;

        private readonly string m_RelativePath;

        public InstallationFile(FileSystemAccess fileSystemAccess, string relativePath)
        {
            m_FileSystemAccess = fileSystemAccess;
            m_RelativePath = relativePath;
        }

        public string Name
        {
            get
            {
                // Taken from the relative path without asking the access; for example,
                // "Libs\a.xml" gives "a.xml".
                return Path.GetFileName(m_RelativePath);
            }
        }

        public string DiagnosticsPath
        {
            get
            {
                // Passes isFile as true to GetAbsolutePath, which InstallationDirectory calls
                // without it.
                const bool isFile = true;
                return m_FileSystemAccess.GetAbsolutePath(m_RelativePath, isFile);
            }
        }

        public long Size
        {
            get
            {
                return m_FileSystemAccess.GetFileSize(m_RelativePath);
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return m_FileSystemAccess.GetModifiedTime(m_RelativePath);
            }
        }

        public Stream OpenRead()
        {
            // The object keeps no reference to the returned stream, so the caller must close it;
            // Dispose below does nothing.
            return m_FileSystemAccess.OpenFileForReading(m_RelativePath);
        }

        public void Dispose()
        {
        }
    }
}
