using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Opens the files the generators read and the commands write.
    /// </summary>
    [PublicUse]
    public class StreamFactory
    {
        /// <summary>
        /// Size of the data block of one write command, and of the file buffers.
        /// </summary>
        public virtual int ReadWriteBufferSize => 64 * 1024;

        /// <summary>
        /// Creates the file, or truncates an existing one, for writing.
        /// </summary>
        public virtual Stream CreateFile(string path)
        {
            return new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, ReadWriteBufferSize);
        }

        /// <summary>
        /// Opens an existing file for writing.
        /// </summary>
        public virtual Stream OpenFileToWrite(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None, ReadWriteBufferSize);
        }

        /// <summary>
        /// Opens an existing file for reading.
        /// </summary>
        public virtual Stream OpenFileToRead(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, ReadWriteBufferSize);
        }
    }
}
