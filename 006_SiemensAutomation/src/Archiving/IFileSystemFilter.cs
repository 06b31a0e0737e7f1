namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// This interface allows to perform an an external filter operation when using methods to archive a directory in <see cref="IDirectoryArchivingHelper"/>, e.g. when calling <see cref="IDirectoryArchivingHelper.ArchiveDirectory(string, string, IFileSystemFilter)"/> .
    /// </summary>
    public interface IFileSystemFilter
    {
        /// <summary>
        /// Returns a value indicating wether a specific file should be included in the archive
        /// </summary>
        /// <param name="filename">Full path to the file on the file system.</param>
        /// <returns>True if the file should be archived.</returns>
        bool FileExists(string filename);
        /// <summary>
        /// Returns a new IFileSystemFilter that is applied for a subdirectory.
        /// </summary>
        /// <param name="directoryName">Full path to the subdirectory on the file system.</param>
        /// <returns>A new IFileSystemFilter that is applied for the subdirectory, the filter itself if the subdirectory should not be filtered, or a filter object that blocks all elements of the subdirectory from being archived.</returns>
        IFileSystemFilter GetSubdirectoryFilter(string directoryName);
    }
}
