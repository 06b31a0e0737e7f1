/*
 * Exposes one file-system access object through IDynamicConfiguration and IDynamicAccess, and can
 * overlay an active change set on what that file system reports. Most write, copy, move, delete
 * and metadata calls pass straight through. FileExists, OpenFile and GetFiles first ask the file
 * system, then let the complex (folder-wide) and simple (single-file) entries of the current
 * ChangeSet override the answer. Change stores a change set and returns a DisposeObject; disposing
 * it calls RemoveLock, which clears the set, and only one set may be active at a time. Cache
 * invalidation is forwarded to the ConfigDirectory entries of both access views.
 */
using System.Collections.Generic;
using System.IO;
using Siemens.Automation.Utilities.ApplicationConfiguration;
using Siemens.Automation.ComponentContracts;
using Siemens.Automation.Utilities.IO;
using Siemens.Automation.Utilities.PackagingService;
using TypeForwarder.ApplicationConfiguration.Integrity;

namespace Siemens.Automation.Utilities.DynamicConfiguration
{
    internal sealed class Configuration : IDynamicConfiguration, IDynamicAccess
    {
        /// <summary>
        /// The change set now in effect, or null when there is none. It is set by ActivateChangeSet
        /// and cleared by RemoveLock, and while it is non-null the read paths below apply its
        /// entries.
        /// </summary>
        private ChangeSet m_ChangeSet;

        /// <summary>
        /// The constructor fills this field and the next with the same object, viewed through its
        /// read and write interfaces.
        /// </summary>
        private readonly IFileSystemInternalReadAccess m_FileSystemReadAccess;
        private readonly IFileSystemWriteAccess m_FileSystemWriteAccess;

        #region IDynamicConfiguration & IDynamicAccess stuff

        System.IDisposable IDynamicConfiguration.Change(ChangeSet changes)
        {
            return ActivateChangeSet(changes);
        }

        /// <summary>
        /// This passes GetFilesOptions.None, while ExistsFile passes NoRecurse. The options only
        /// reach the file system when no change set is active.
        /// </summary>
        bool IDynamicAccess.FileExists(string relativePath)
        {
            return FileExists(relativePath, GetFilesOptions.None);
        }

        UtilityStream IDynamicAccess.OpenFile(string relativeFilePath)
        {
            return OpenFile(relativeFilePath);
        }

        Stream IDynamicAccess.OpenFileForWriting(string relativeFilePath)
        {
            return m_FileSystemWriteAccess?.OpenFileForWriting(relativeFilePath);
        }

        IList<string> IDynamicAccess.GetAllFiles(string relativeFolderPath, string pattern, GetFilesOptions options)
        {
            return GetFiles(relativeFolderPath, pattern, options);
        }

        bool IDynamicAccess.ExistsFile(string filePath)
        {
            return FileExists(filePath, GetFilesOptions.NoRecurse);
        }

        bool IDynamicAccess.ExistsDirectory(string path)
        {
            return this.m_FileSystemReadAccess.FolderExists(path);
        }

        long IDynamicAccess.GetFileSize(string filePath)
        {
            return m_FileSystemReadAccess.GetFileSize(filePath);
        }

        System.DateTime IDynamicAccess.GetModifiedTime(string filePath)
        {
            return m_FileSystemReadAccess.GetModifiedTime(filePath);
        }

        /// <summary>
        /// The "*.*" pattern goes to the two-argument overload, which adds NoRecurse.
        /// </summary>
        IEnumerable<string> IDynamicAccess.GetFiles(string path)
        {
            return GetFiles(path, "*.*");
        }

        IEnumerable<string> IDynamicAccess.GetFiles(string path, string pattern)
        {
            return GetFiles(path, pattern);
        }

        IEnumerable<string> IDynamicAccess.GetDirectories(string path)
        {
            return this.m_FileSystemReadAccess.GetFolders(path, SearchOption.TopDirectoryOnly);
        }

        IEnumerable<string> IDynamicAccess.GetDirectories(string path, SearchOption opt)
        {
            return this.m_FileSystemReadAccess.GetFolders(path, opt);
        }

        IIntegrityCheckResult IDynamicAccess.CheckDirectoryIntegrity(string path)
        {
            return this.m_FileSystemReadAccess.CheckIntegrity(path);
        }

        void IDynamicAccess.DeleteFile(string filePath)
        {
            m_FileSystemWriteAccess.DeleteFile(filePath);
        }

        void IDynamicAccess.RenameFile(string oldFile, string newFile)
        {
            m_FileSystemWriteAccess.RenameFile(oldFile, newFile);
        }

        void IDynamicAccess.MoveFile(string sourceFilePath, string destinationFilePath)
        {
            m_FileSystemWriteAccess.MoveFile(sourceFilePath, destinationFilePath);
        }

        void IDynamicAccess.CopyFile(string sourceFilePath, string destinationFilePath, bool overwrite)
        {
            m_FileSystemWriteAccess.CopyFile(sourceFilePath, destinationFilePath, overwrite);
        }

        void IDynamicAccess.CreateDirectory(string path)
        {
            m_FileSystemWriteAccess.CreateFolder(path);
        }

        void IDynamicAccess.DeleteDirectory(string path)
        {
            m_FileSystemWriteAccess.DeleteFolder(path);
        }

        void IDynamicAccess.RenameDirectory(string path, string newName)
        {
            m_FileSystemWriteAccess.RenameFolder(path, newName);
        }

        void IDynamicAccess.MoveDirectory(string path, string destinationPath)
        {
            m_FileSystemWriteAccess.MoveFolder(path, destinationPath);
        }

        void IDynamicAccess.CopyDirectory(string path, string destinationPath, bool overwrite)
        {
            m_FileSystemWriteAccess.CopyFolder(path, destinationPath, overwrite);
        }

        /// <summary>
        /// Same path as OpenFile, so a read here also honours an active change set.
        /// </summary>
        Stream IDynamicAccess.ReadFile(string relativeFilePath)
        {
            return OpenFile(relativeFilePath);
        }

        Stream IDynamicAccess.CreateFile(string relativeFilePath, string packageName)
        {
            var parent = Path.GetDirectoryName(relativeFilePath);

            // create the directory automatically if the user did not check for its existance:
            if (!this.m_FileSystemWriteAccess.WritableFolderExists(parent))
            {
                this.m_FileSystemWriteAccess.CreateFolder(parent);
            }
            // Runs only after the parent folder is known to exist or has just been created.
            // WriteFile and WriteAppendFile below do not create a missing parent.
            return m_FileSystemWriteAccess.CreateFile(relativeFilePath, packageName);
        }

        Stream IDynamicAccess.WriteFile(string relativeFilePath)
        {
            return this.m_FileSystemWriteAccess.OpenFileForWriting(relativeFilePath);
        }

        Stream IDynamicAccess.WriteAppendFile(string relativeFilePath)
        {
            return this.m_FileSystemWriteAccess.OpenFileForWritingAppend(relativeFilePath);
        }

        string IDynamicAccess.GetAbsolutePath(string relativeFilePath)
        {
            return m_FileSystemReadAccess.GetAbsolutePath(relativeFilePath);
        }

        void IDynamicAccess.InvalidateCache()
        {
            InvalidateCache();
        }

        void IDynamicAccess.InvalidateCache(string relativePath)
        {
            InvalidateCache(relativePath);
        }

        #endregion
        /// <summary>
        /// One object backs both views. InvalidateCache casts the write field back to
        /// IFileSystemInternalReadAccess, and that cast works because of this sharing.
        /// </summary>
        internal Configuration(IFileSystemInternalAccess fileSystemAccess)
        {
            m_FileSystemReadAccess = fileSystemAccess;
            m_FileSystemWriteAccess = fileSystemAccess;
        }

        /// <summary>
        /// Called from DisposeObject.Dispose. After this, reads fall back to the plain file system
        /// and a new Change call is accepted.
        /// </summary>
        internal void RemoveLock()
        {
            m_ChangeSet = null;
        }

        /// <summary>
        /// Turns forward slashes into backslashes and then compares ordinally, ignoring case. For
        /// example, "Cfg/A.xml" equals "cfg\A.xml". A null path1 raises a NullReferenceException.
        /// </summary>
        internal static bool ArePathsEqual(string path1, string path2)
        {
            return path1.Replace("/", "\\").Equals(path2.Replace("/", "\\"),
                                                             System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Throws if a change set is already active, so calling Change again inside the using block
        /// of an earlier Change fails. The returned DisposeObject is what releases the set.
        /// </summary>
        private System.IDisposable ActivateChangeSet(ChangeSet changes)
        {
            if (m_ChangeSet != null)
            {
                throw new DynamicConfigurationException("Nested change sets are not allowed.");
            }
            m_ChangeSet = changes;
            return new DisposeObject(this);
        }

        /// <summary>
        /// Invalidates every ConfigDirectory known to the read view, then every one known to the
        /// write view.
        /// </summary>
        private void InvalidateCache()
        {
            foreach (ConfigDirectory dir in this.m_FileSystemReadAccess.Directories)
            {
                dir.Invalidate();
            }

            foreach (ConfigDirectory dir in ((IFileSystemInternalReadAccess)this.m_FileSystemWriteAccess).Directories)
            {
                dir.Invalidate();
            }
        }

        /// <summary>
        /// Same as the parameterless overload, but each directory only invalidates the given
        /// relative path.
        /// </summary>
        private void InvalidateCache(string relativePath)
        {
            foreach (ConfigDirectory dir in this.m_FileSystemReadAccess.Directories)
            {
                dir.Invalidate(relativePath);
            }

            foreach (ConfigDirectory dir in ((IFileSystemInternalReadAccess)this.m_FileSystemWriteAccess).Directories)
            {
                dir.Invalidate(relativePath);
            }
        }

        /// <summary>
        /// With no change set this is a plain lookup using the caller's options. Otherwise it
        /// starts from a non-recursive existence check. If the set has an entry for the file's
        /// folder, it applies matching complex changes and then simple changes, so the last match
        /// wins. For example, with RemoveAll on "cfg" and AddOne on "cfg\a.xml", the result goes
        /// false and then true.
        /// </summary>
        private bool FileExists(string filePath, GetFilesOptions options)
        {
            if (m_ChangeSet == null)
            {
                return m_FileSystemReadAccess.FileExists(filePath, options);
            }
            // The folder part is the lookup key into the change set. Path.GetDirectoryName returns
            // null for a root or null path, and that case is rejected below.
            var relativePath = Path.GetDirectoryName(filePath);
            if (relativePath == null)
            {
                throw new System.InvalidOperationException("The path " + filePath + " is not a relative path");
            }

            var result = this.m_FileSystemReadAccess.FileExists(filePath, GetFilesOptions.None);
            if (this.m_ChangeSet.ContainsEntryForRelativePath(relativePath))
            {
                foreach (var change in this.m_ChangeSet.ComplexChanges)
                {
                    // This is a raw, case-sensitive prefix match, so a complex change on "cfg"
                    // also covers "cfg\sub". Unlike ArePathsEqual, it does not normalise slashes.
                    if (relativePath.StartsWith(change.RelativeFilePath))
                    {
                        // Any other action leaves the current result unchanged.
                        switch (change.Action)
                        {
                            case ChangeAction.RemoveAll:
                                result = false;
                                break;
                            case ChangeAction.ReplaceAll:
                                result = true;
                                break;
                        }
                    }
                }
                foreach (var change in this.m_ChangeSet.SimpleChanges)
                {
                    // A simple change applies only to the exact file, compared with ArePathsEqual.
                    if (ArePathsEqual(change.RelativeFilePath, filePath))
                    {
                        switch (change.Action)
                        {
                            case ChangeAction.AddOne:
                                result = true;
                                break;
                            case ChangeAction.RemoveOne:
                                result = false;
                                break;
                            case ChangeAction.ReplaceOne:
                                result = true;
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// If a matching change-set entry is found, it decides the outcome, even when that outcome
        /// is "no file". Otherwise the file is opened from the file system. Matching follows
        /// FileExists: complex changes by folder prefix, then simple changes by exact path, with
        /// the last match winning. For example, ReplaceAll on "cfg" followed by RemoveOne on
        /// "cfg\a.xml" yields null for that file.
        /// </summary>
        private UtilityStream OpenFile(string relativeFilePath)
        {
            if (m_ChangeSet != null)
            {
                var changeSetSearchKey = Path.GetDirectoryName(relativeFilePath);
                if (changeSetSearchKey == null)
                {
                    throw new System.InvalidOperationException("The path " + relativeFilePath + " is not a relative path");
                }
                if (this.m_ChangeSet.ContainsEntryForRelativePath(changeSetSearchKey))
                {
                    // result records that a change matched. resultStream holds the new content, or
                    // null when the file is removed.
                    bool result = false;
                    UtilityStream resultStream = null;
                    foreach (var change in this.m_ChangeSet.ComplexChanges)
                    {
                        if (changeSetSearchKey.StartsWith(change.RelativeFilePath))
                        {
                            switch (change.Action)
                            {
                                case ChangeAction.RemoveAll:
                                    result = true;
                                    resultStream = null;
                                    break;
                                case ChangeAction.ReplaceAll:
                                    result = true;
                                    // The change's content is wrapped as a clear-text
                                    // UtilityStream with no packaging implementation, so
                                    // GetInnerStream hands back this resource stream.
                                    resultStream = new UtilityStream(null, OpenResourceStream(change.FileContentResource), true);
                                    break;
                            }
                        }
                    }

                    foreach (var change in this.m_ChangeSet.SimpleChanges)
                    {
                        if (ArePathsEqual(change.RelativeFilePath, relativeFilePath))
                        {
                            switch (change.Action)
                            {
                                case ChangeAction.AddOne:
                                    result = true;
                                    resultStream = new UtilityStream(null, OpenResourceStream(change.FileContentResource), true);
                                    break;
                                case ChangeAction.ReplaceOne:
                                    result = true;
                                    resultStream = new UtilityStream(null, OpenResourceStream(change.FileContentResource), true);
                                    break;
                                case ChangeAction.RemoveOne:
                                    result = true;
                                    resultStream = null;
                                    break;
                            }
                        }
                    }
                    // A null resultStream is returned deliberately here, telling the caller the
                    // file is absent under the change set instead of falling through to disk.
                    if (result)
                    {
                        return resultStream;
                    }
                }
            }
            return this.m_FileSystemReadAccess.OpenFileForReading(relativeFilePath);
        }

        /// <summary>
        /// Convenience overload that always lists non-recursively.
        /// </summary>
        private IEnumerable<string> GetFiles(string path, string pattern)
        {
            return GetFiles(path, pattern, GetFilesOptions.NoRecurse);
        }

        /// <summary>
        /// Starts from the file system's listing and edits that list in place. Complex changes
        /// whose path prefixes the folder either empty it or replace it with one synthetic entry.
        /// Simple changes whose folder equals this folder then add or remove single paths;
        /// ReplaceOne is not handled in this switch. The recursion option only affects the initial
        /// file-system listing.
        /// </summary>
        private IList<string> GetFiles(string relativeFolderPath, string pattern, GetFilesOptions options)
        {
            var result = m_FileSystemReadAccess.GetFiles(relativeFolderPath, pattern, options);
            if (m_ChangeSet != null && m_ChangeSet.ContainsEntryForRelativePath(relativeFolderPath))
            {
                foreach (var change in m_ChangeSet.ComplexChanges)
                {
                    if (relativeFolderPath.StartsWith(change.RelativeFilePath))
                    {
                        switch (change.Action)
                        {
                            case ChangeAction.RemoveAll:
                                result.Clear();
                                break;

                            case ChangeAction.ReplaceAll:
                                result.Clear();
                                // Path.Combine gives one entry, such as "cfg\ReplaceAll.xml" for a
                                // change on "cfg". Opening that path later matches the same
                                // ReplaceAll entry in OpenFile.
                                result.Add(Path.Combine(change.RelativeFilePath, "ReplaceAll.xml"));
                                break;
                        }
                    }
                }

                foreach (var change in m_ChangeSet.SimpleChanges)
                {
                    var dirname = Path.GetDirectoryName(change.RelativeFilePath);
                    if (dirname != null && ArePathsEqual(dirname, relativeFolderPath))
                    {
                        switch (change.Action)
                        {
                            case ChangeAction.AddOne:
                                result.Add(change.RelativeFilePath);
                                break;

                            case ChangeAction.RemoveOne:
                                // List.Remove uses exact string equality, not ArePathsEqual, so
                                // the change path must be spelled as the file system listed it.
                                result.Remove(change.RelativeFilePath);
                                break;
                        }
                    }
                }
                // The entries added from the change set did not pass through the file system's
                // pattern filter, so the whole list is filtered again here.
                result = FilterFiles(result, pattern);
            }
            return result;
        }

        /// <summary>
        /// A null or empty pattern keeps every file. Otherwise a file is kept if its name matches
        /// any regex from WildcardsToRegexes, and the break adds it only once. Input order is
        /// preserved.
        /// </summary>
        private static IList<string> FilterFiles(ICollection<string> allFiles, string pattern)
        {
            var result = new List<string>(allFiles.Count);
            if (string.IsNullOrEmpty(pattern))
            {
                result.AddRange(allFiles);
            }
            else
            {
                var regex = AppConfigUtilities.WildcardsToRegexes(pattern);
                foreach (var file in allFiles)
                {
                    foreach (var r in regex)
                    {
                        // Only the file-name part is matched, so folder names in the path never
                        // affect the filter.
                        var fileName = Path.GetFileName(file);
                        if (fileName != null && r.IsMatch(fileName))
                        {
                            result.Add(file);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens a new read stream from the change's content each time, so every opened file gets
        /// its own stream.
        /// </summary>
        private static Stream OpenResourceStream(IFileContent resourceReference)
        {
            return resourceReference.OpenReadStream();
        }
    }
}
