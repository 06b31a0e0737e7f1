/*
 * Packs a directory on disk into an archive file, or unpacks an archive file or stream into a
 * directory. The archive overloads can take an IFileSystemFilter, which decides file by file
 * whether each one is included and supplies a filter for each subdirectory. They can also take a
 * CompressionOption.
 */
using System.Security;
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Archiving
{
    [ImplementedBy("Siemens.Automation.Archiving.Base.Impl", "Siemens.Automation.Archiving.Private.DirectoryArchiving")]
    public interface IDirectoryArchivingHelper
    {
        void ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath);
        void ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath, CompressionOption compressionOption);

        void ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath, IFileSystemFilter filter);
        void ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath, IFileSystemFilter filter, CompressionOption compressionOption);

        void ExtractDirectory(string archiveFilePath, string destinationDirectoryPath);
        void ExtractDirectory(System.IO.Stream archiveStream, string destinationDirectoryPath);
    }
}
