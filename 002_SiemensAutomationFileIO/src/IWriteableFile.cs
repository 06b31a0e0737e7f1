/*
 * Adds a write stream to the read-only file handle contract.
 */
using System.IO;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO {
    [PublicUse]
    public interface IWriteableFile : IFile {
        Stream OpenWrite();
    }
}
