/*
 * Extends the read-only directory contract with creating and deleting child directories and files,
 * returning created entries as writable handles.
 */
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO {
    [PublicUse]
    public interface IWriteableDirectory : IDirectory {
        IWriteableDirectory CreateDirectory(string directoryName);
        void DeleteDirectory(string directoryName);
        IWriteableFile CreateFile(string fileName);
        void DeleteFile(string fileName);
    }
}
