/*
 * Implements IDirectoryAccess by handing each absolute path unchanged to the matching
 * System.IO.Directory call, so framework exceptions pass straight through to the caller.
 */
using System.IO;

namespace Siemens.Automation.FileIO.Private.Access {
    internal class DirectoryAccess : IDirectoryAccess {
        bool IDirectoryAccess.DirectoryExists(string absolutePath) {
            return Directory.Exists(absolutePath);
        }

        /// <summary>
        /// Because the path passed in is absolute, the results are full file paths, not bare names.
        /// </summary>
        string[] IDirectoryAccess.GetFiles(string absolutePath) {
            return Directory.GetFiles(absolutePath);
        }

        string[] IDirectoryAccess.GetFiles(string absolutePath, string pattern) {
            return Directory.GetFiles(absolutePath, pattern);
        }

        string[] IDirectoryAccess.GetDirectories(string absolutePath) {
            return Directory.GetDirectories(absolutePath);
        }

        void IDirectoryAccess.CreateDirectory(string absolutePath) {
            Directory.CreateDirectory(absolutePath);
        }

        /// <summary>
        /// Without the recursive flag, Directory.Delete removes only an empty directory and throws
        /// IOException while it still has contents.
        /// </summary>
        void IDirectoryAccess.DeleteDirectory(string absolutePath) {
            Directory.Delete(absolutePath);
        }
    }
}
