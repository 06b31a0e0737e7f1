/*
 * Implements IFileAccess with one call to the static System.IO.File or FileInfo API per operation.
 */
using System;
using System.IO;

namespace Siemens.Automation.FileIO.Private.Access {
    internal class FileDeviceAccess : IFileAccess {
        public Stream OpenRead(string absoluteFilePath) {
            return File.OpenRead(absoluteFilePath);
        }

        /// <summary>
        /// FileMode.Open requires the file to exist already, so a new file must first go through
        /// CreateFile. The stream is opened for both reading and writing.
        /// </summary>
        public Stream OpenWrite(String absoluteFilePath) {
            return File.Open(absoluteFilePath, FileMode.Open, FileAccess.ReadWrite);
        }

        public bool FileExists(string absoluteFilePath) {
            return File.Exists(absoluteFilePath);
        }

        /// <summary>
        /// File.Create truncates an existing file to zero length. Disposing the returned stream
        /// releases the handle at once, so later opens do not collide with it.
        /// </summary>
        public void CreateFile(string absoluteFilePath) {
            File.Create(absoluteFilePath).Dispose();
        }

        public void DeleteFile(string absoluteFilePath) {
            File.Delete(absoluteFilePath);
        }

        public long GetSizeFromFile(string absoluteFilePath) {
            return new FileInfo(absoluteFilePath).Length;
        }

        /// <summary>
        /// Returns local time.
        /// </summary>
        public DateTime GetModifiedTimeFromFile(string absoluteFilePath) {
            return File.GetLastWriteTime(absoluteFilePath);
        }
    }
}
