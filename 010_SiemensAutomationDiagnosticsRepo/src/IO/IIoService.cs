/*
 * Abstraction over file, directory and path operations, so view models and services can query and
 * change the file system without calling System.IO statics. Apart from GetTempFilePath and
 * EnsureDirectoryExists, each member is named after the framework method it stands for, e.g.
 * PathCombine for Path.Combine.
 */
using System;
using System.IO;

namespace Siemens.Automation.Diagnostics.Report.Viewer.IO
{
    public interface IIoService
    {
        string PathGetTempPath();

        string PathGetRandomFileName();

        string PathGetFullPath(string path);

        string PathCombine(params string[] paths);

        string PathChangeExtension(string path, string extension);

        string PathGetDirectoryName(string path);

        string PathGetFileName(string path);

        string PathGetExtension(string path);

        string[] DirectoryGetFiles(string path);

        string[] DirectoryGetFiles(string path, string searchPattern);

        string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption);

        string[] DirectoryGetDirectories(string path);

        bool DirectoryExists(string path);

        /// <summary>
        /// Returns a path for a new temporary file with the given extension; where it lies is up to
        /// the implementation.
        /// </summary>
        string GetTempFilePath(string extension);

        string EnsureDirectoryExists(string directoryPath);

        void FileDelete(string path);

        bool FileExists(string path);

        void FileCopy(string sourceFileName, string destFileName);

        void FileWriteAllText(string path, string contents);

        DateTime FileGetLastWriteTime(string path);

        Stream FileOpen(string path, FileMode mode);
    }
}
