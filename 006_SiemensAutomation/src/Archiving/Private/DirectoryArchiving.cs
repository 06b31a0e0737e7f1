using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Archives a whole directory tree into a new zip file and extracts an archive into a
    /// directory, through the archiving service. Empty subdirectories are kept in both directions.
    /// </summary>
    internal sealed class DirectoryArchiving : IDirectoryArchivingHelper
    {
        void IDirectoryArchivingHelper.ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath)
        {
            ArchiveDirectory(sourceDirectoryPath, archiveFilePath, null, CompressionOption.Normal);
        }

        void IDirectoryArchivingHelper.ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath, CompressionOption compressionOption)
        {
            ArchiveDirectory(sourceDirectoryPath, archiveFilePath, null, compressionOption);
        }

        void IDirectoryArchivingHelper.ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath, IFileSystemFilter filter)
        {
            ArchiveDirectory(sourceDirectoryPath, archiveFilePath, filter, CompressionOption.Normal);
        }

        void IDirectoryArchivingHelper.ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath, IFileSystemFilter filter, CompressionOption compressionOption)
        {
            ArchiveDirectory(sourceDirectoryPath, archiveFilePath, filter, compressionOption);
        }

        void IDirectoryArchivingHelper.ExtractDirectory(string archiveFilePath, string destinationDirectoryPath)
        {
            ExtractDirectory(new FileBasedArchiveInfo(archiveFilePath, ArchiveFormat.Zip), destinationDirectoryPath);
        }

        void IDirectoryArchivingHelper.ExtractDirectory(Stream archiveStream, string destinationDirectoryPath)
        {
            ExtractDirectory(new StreamBasedArchiveInfo(archiveStream, ArchiveFormat.Zip), destinationDirectoryPath);
        }

        private static void ArchiveDirectory(string sourceDirectoryPath, string archiveFilePath, IFileSystemFilter filter, CompressionOption compressionOption)
        {
            if (sourceDirectoryPath == null)
            {
                throw new ArgumentNullException("sourceDirectoryPath");
            }
            if (!Directory.Exists(sourceDirectoryPath))
            {
                throw new DirectoryNotFoundException(string.Format("The directory '{0}' does not exist.", sourceDirectoryPath));
            }

            var archiveInfo = new FileBasedArchiveInfo(archiveFilePath, ArchiveFormat.Zip) { CompressionOption = compressionOption };
            using (IWriteableDirectory archive = ArchivingServiceFacade.ArchivingService.CreateNew(archiveInfo))
            {
                AddDirectoryContents(archive, new DirectoryInfo(sourceDirectoryPath), filter);
            }
        }

        /// <summary>
        /// The filter, when given, decides for each file by its full path and supplies the filter of
        /// each subdirectory.
        /// </summary>
        private static void AddDirectoryContents(IWriteableDirectory target, DirectoryInfo source, IFileSystemFilter filter)
        {
            foreach (FileInfo file in source.GetFiles())
            {
                if (filter != null && !filter.FileExists(file.FullName))
                {
                    continue;
                }
                using (IWriteableFile entry = target.CreateFile(file.Name, file.LastWriteTime))
                using (Stream entryStream = entry.OpenWrite())
                using (FileStream fileStream = file.OpenRead())
                {
                    fileStream.CopyTo(entryStream);
                }
            }

            foreach (DirectoryInfo subdirectory in source.GetDirectories())
            {
                IFileSystemFilter subdirectoryFilter = filter == null ? null : filter.GetSubdirectoryFilter(subdirectory.FullName);
                // Disposing the directory writes its entry when it stayed empty.
                using (IWriteableDirectory targetSubdirectory = target.CreateDirectory(subdirectory.Name, subdirectory.LastWriteTime))
                {
                    AddDirectoryContents(targetSubdirectory, subdirectory, subdirectoryFilter);
                }
            }
        }

        private static void ExtractDirectory(ArchiveInfo archiveInfo, string destinationDirectoryPath)
        {
            if (destinationDirectoryPath == null)
            {
                throw new ArgumentNullException("destinationDirectoryPath");
            }

            using (IDirectory archive = ArchivingServiceFacade.ArchivingService.OpenRead(archiveInfo))
            {
                ExtractDirectoryContents(archive, destinationDirectoryPath);
            }
        }

        private static void ExtractDirectoryContents(IDirectory source, string destinationDirectoryPath)
        {
            Directory.CreateDirectory(destinationDirectoryPath);

            foreach (IFile file in source.GetFiles())
            {
                string filePath = Path.Combine(destinationDirectoryPath, file.Name);
                using (Stream entryStream = file.OpenRead())
                using (FileStream fileStream = File.Create(filePath))
                {
                    entryStream.CopyTo(fileStream);
                }
                // Entries with an unreadable date carry DateTime.MinValue; they keep the time of
                // extraction.
                if (file.Timestamp != DateTime.MinValue)
                {
                    File.SetLastWriteTime(filePath, file.Timestamp);
                }
            }

            foreach (IDirectory subdirectory in source.GetDirectories())
            {
                ExtractDirectoryContents(subdirectory, Path.Combine(destinationDirectoryPath, subdirectory.Name));
            }
        }
    }
}
