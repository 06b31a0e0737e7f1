/*
 * Declares the file operations over the configured directories, each addressed by a path relative
 * to a directory root. A read side, a read side that also exposes the directory list, and a write
 * side are kept apart, and IFileSystemInternalAccess joins the last two into one contract, so a
 * consumer can be typed to just the operations it uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Siemens.Automation.Utilities.IO;
using TypeForwarder.ApplicationConfiguration.Integrity;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    /// <summary>
    /// Read operations of a file system access object.
    /// </summary>
    internal interface IFileSystemReadAccess
    {
        string GetAbsolutePath(string relativePath);
        /// <summary>
        /// The options let a caller pass NoCache and check the disk directly rather than a cached
        /// listing.
        /// </summary>
        bool FileExists(string relativeFilePath, GetFilesOptions options);
        bool FolderExists(string relativeFolderPath);
        long GetFileSize(string relativeFilePath);
        DateTime GetModifiedTime(string relativeFilePath);
        /// <summary>
        /// Returned paths are relative to the directory root and include subfolders unless
        /// NoRecurse is set; an empty folder path lists nothing unless IncludeRoot is set.
        /// </summary>
        IList<string> GetFiles(string relativeFolderPath, string pattern, GetFilesOptions options);
        /// <summary>
        /// Depth comes from SearchOption here rather than GetFilesOptions, so there is no NoCache
        /// or IncludeRoot choice for folder listings.
        /// </summary>
        IList<string> GetFolders(string relativeParentFolderPath, SearchOption searchOption);
        UtilityStream OpenFileForReading(string relativeFilePath);
        /// <summary>
        /// Results for several folders can be combined through IIntegrityCheckResult.Merge, which
        /// adds into and returns the receiving result.
        /// </summary>
        IIntegrityCheckResult CheckIntegrity(string relativeFolderPath);
    }

    /// <summary>
    /// Read access together with the configured directories, in search order.
    /// </summary>
    internal interface IFileSystemInternalReadAccess : IFileSystemReadAccess
    {
        IList<ConfigDirectory> Directories { get; }
    }

    /// <summary>
    /// Write operations; they act on the first directory that is marked as writable.
    /// </summary>
    internal interface IFileSystemWriteAccess
    {
        bool WritableFolderExists(string relativeFolderPath);
        Stream CreateFile(string relativeFilePath, string packageFileName);
        Stream OpenFileForWriting(string relativeFilePath);
        Stream OpenFileForWritingAppend(string relativeFilePath);
        void DeleteFile(string relativeFilePath);
        void RenameFile(string relativeFilePath, string newFileName);
        void MoveFile(string relativeSourceFilePath, string relativeTargetFilePath);
        void CopyFile(string relativeSourceFilePath, string relativeTargetFilePath, bool overwrite);
        void CreateFolder(string relativeFolderPath);
        void DeleteFolder(string relativeFolderPath);
        void RenameFolder(string relativeFolderPath, string newFolderName);
        void MoveFolder(string relativeSourceFolderPath, string relativeTargetFolderPath);
        void CopyFolder(string relativeSourceFolderPath, string relativeTargetFolderPath, bool overwrite);
    }

    /// <summary>
    /// Adds no members of its own; it only combines the read and write contracts.
    /// </summary>
    internal interface IFileSystemInternalAccess : IFileSystemInternalReadAccess, IFileSystemWriteAccess
    {
    }
}
