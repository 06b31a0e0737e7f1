using System;
using System.IO;

namespace Siemens.Automation.Multiuser.Server.Common.Lifetime
{
    /// <summary>
    /// Keeps a folder (a repository) for one server instance: a lock file in the folder is held
    /// open exclusively and locked for the lifetime of the FolderLock. The byte-range lock reaches
    /// other processes on every platform; the sharing mode other holders in this process.
    /// </summary>
    public sealed class FolderLock : IDisposable
    {
        private const string s_LockFileName = ".lock";

        private readonly string m_LockFilePath;
        private FileStream m_Stream;

        private FolderLock(string lockFilePath, FileStream stream)
        {
            m_LockFilePath = lockFilePath;
            m_Stream = stream;
        }

        /// <summary>
        /// Throws MultipleInstancesException when the folder is already locked.
        /// </summary>
        public static FolderLock Acquire(string folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException(nameof(folder));
            }

            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, s_LockFileName);
            FileStream stream;
            try
            {
                stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException e)
            {
                throw new MultipleInstancesException($"Folder [{folder}] is already in use by another instance.", e);
            }

            try
            {
                stream.Lock(0, 1);
            }
            catch (IOException e)
            {
                stream.Dispose();
                throw new MultipleInstancesException($"Folder [{folder}] is already in use by another instance.", e);
            }

            return new FolderLock(path, stream);
        }

        public void Dispose()
        {
            if (m_Stream == null)
            {
                return;
            }
            NamedLockFile.Unlock(m_Stream);
            m_Stream = null;
            NamedLockFile.TryDelete(m_LockFilePath);
        }
    }
}
