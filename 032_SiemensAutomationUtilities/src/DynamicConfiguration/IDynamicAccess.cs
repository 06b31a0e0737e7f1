using System;
using System.Collections.Generic;
using System.IO;
using Siemens.Automation.ComponentContracts;
using Siemens.Automation.Utilities.ApplicationConfiguration;
using Siemens.Automation.Utilities.IO;
using TypeForwarder.ApplicationConfiguration.Integrity;

namespace Siemens.Automation.Utilities.DynamicConfiguration
{
    /// <summary>
    /// Access to the installation's file system as the configuration gives it. Existence checks,
    /// opening and listing of files see the active change set (see IDynamicConfiguration); all
    /// other calls go to the file system directly. Paths are relative.
    /// </summary>
    [PublicUse]
    public interface IDynamicAccess
    {
        bool FileExists(string relativePath);
        bool ExistsFile(string filePath);
        bool ExistsDirectory(string path);
        long GetFileSize(string filePath);
        DateTime GetModifiedTime(string filePath);
        string GetAbsolutePath(string relativeFilePath);
        UtilityStream OpenFile(string relativeFilePath);
        Stream ReadFile(string relativeFilePath);
        IList<string> GetAllFiles(string relativeFolderPath, string pattern, GetFilesOptions options);
        IEnumerable<string> GetFiles(string path);
        IEnumerable<string> GetFiles(string path, string pattern);
        IEnumerable<string> GetDirectories(string path);
        IEnumerable<string> GetDirectories(string path, SearchOption opt);
        IIntegrityCheckResult CheckDirectoryIntegrity(string path);

        /// <summary>
        /// Creates the file in the first writable directory, creating its folder when missing.
        /// </summary>
        Stream CreateFile(string relativeFilePath, string packageName);
        Stream OpenFileForWriting(string relativeFilePath);
        Stream WriteFile(string relativeFilePath);
        Stream WriteAppendFile(string relativeFilePath);
        void DeleteFile(string filePath);
        void RenameFile(string oldFile, string newFile);
        void MoveFile(string sourceFilePath, string destinationFilePath);
        void CopyFile(string sourceFilePath, string destinationFilePath, bool overwrite);
        void CreateDirectory(string path);
        void DeleteDirectory(string path);
        void RenameDirectory(string path, string newName);
        void MoveDirectory(string path, string destinationPath);
        void CopyDirectory(string path, string destinationPath, bool overwrite);
        void InvalidateCache();
        void InvalidateCache(string relativePath);
    }

    /// <summary>
    /// Puts a change set into effect until the returned object is disposed; only one change set
    /// can be in effect at a time.
    /// </summary>
    [PublicUse]
    public interface IDynamicConfiguration
    {
        IDisposable Change(ChangeSet changes);
    }

    /// <summary>
    /// Content that a change puts in place of a file.
    /// </summary>
    [PublicUse]
    public interface IFileContent
    {
        /// <summary>
        /// A new stream over the content; the caller disposes it.
        /// </summary>
        Stream OpenReadStream();
    }
}
