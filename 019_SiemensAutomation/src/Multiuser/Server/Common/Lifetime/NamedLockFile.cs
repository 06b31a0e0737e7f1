using System;
using System.IO;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.Common.Lifetime
{
    /// <summary>
    /// Stands in for the machine-wide named kernel objects (Mutex, EventWaitHandle) of Windows,
    /// which Mono does not share between processes. A name maps to files in one folder of the
    /// machine's temp directory: "name.lock" carries an exclusive byte-range lock (fcntl under
    /// Mono, LockFile under Windows; the system drops it when its process ends), "name.released"
    /// marks a lock that its owner gave up on purpose, "name.event" an event that exists and
    /// "name.set" an event that was set.
    /// </summary>
    internal static class NamedLockFile
    {
        internal const string LockExtension = ".lock";
        internal const string ReleasedExtension = ".released";
        internal const string EventExtension = ".event";
        internal const string SetExtension = ".set";

        /// <summary>
        /// How often a waiting side looks at the files again.
        /// </summary>
        internal static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(50);

        internal static string GetPath(string name, string extension)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The name must not be empty.", nameof(name));
            }

            var folder = Path.Combine(Path.GetTempPath(), "Siemens.Automation.Multiuser.Lifetime");
            Directory.CreateDirectory(folder);
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':' }).ToArray();
            var fileName = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return Path.Combine(folder, fileName + extension);
        }

        /// <summary>
        /// Opens the lock file of a name and takes its lock. Returns null while another process
        /// (or another stream of this process) holds it.
        /// </summary>
        internal static FileStream TryLock(string name)
        {
            FileStream stream;
            try
            {
                stream = new FileStream(GetPath(name, LockExtension), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (IOException)
            {
                return null;
            }

            try
            {
                stream.Lock(0, 1);
                return stream;
            }
            catch (IOException)
            {
                stream.Dispose();
                return null;
            }
        }

        internal static void Unlock(FileStream stream)
        {
            try
            {
                stream.Unlock(0, 1);
            }
            catch (IOException)
            {
                // The lock is dropped with the handle anyway.
            }
            stream.Dispose();
        }

        internal static void TryDelete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
