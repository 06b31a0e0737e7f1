/*
 * Wraps the static System.IO File, Directory and Path calls behind IIoService, so callers depend
 * on an interface. Every member except EnsureDirectoryExists forwards its arguments unchanged and
 * lets any exception from System.IO propagate. Subclasses decide where temporary files go by
 * implementing GetTempFilePath.
 */
using System;
using System.IO;

namespace Siemens.Automation.Diagnostics.Report.Viewer.IO
{
    public abstract class AbstractIoService : IIoService
    {
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Directory.GetFiles returns full paths in no guaranteed order, so callers that need an
        /// order must sort.
        /// </summary>
        public string[] DirectoryGetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        public string[] DirectoryGetFiles(string path, string searchPattern)
        {
            return Directory.GetFiles(path, searchPattern);
        }

        public string PathCombine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public string PathGetTempPath()
        {
            return Path.GetTempPath();
        }

        public string PathGetRandomFileName()
        {
            return Path.GetRandomFileName();
        }

        public string PathChangeExtension(string path, string extension)
        {
            return Path.ChangeExtension(path, extension);
        }

        /// <summary>
        /// Checks first so an existing directory is left alone; CreateDirectory also creates any
        /// missing parent folders. Returns the input path unchanged so a call can be nested, e.g.
        /// PathCombine(EnsureDirectoryExists(dir), name).
        /// </summary>
        public string EnsureDirectoryExists(string directoryPath)
        {
            if (!DirectoryExists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            return directoryPath;
        }

        public string PathGetFullPath(string path)
        {
            return Path.GetFullPath(path);
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent, only when the directory is missing
        /// or the file is in use.
        /// </summary>
        public void FileDelete(string path)
        {
            File.Delete(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The two-argument File.Copy never overwrites; an existing destination raises IOException.
        /// </summary>
        public void FileCopy(string sourceFileName, string destFileName)
        {
            File.Copy(sourceFileName, destFileName);
        }

        public string PathGetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string PathGetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public void FileWriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public string[] DirectoryGetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        public string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public string PathGetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public DateTime FileGetLastWriteTime(string path)
        {
            return File.GetLastWriteTime(path);
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it to release the file handle.
        /// </summary>
        public Stream FileOpen(string path, FileMode mode)
        {
            return File.Open(path, mode);
        }

        public abstract string GetTempFilePath(string extension);
    }
}
