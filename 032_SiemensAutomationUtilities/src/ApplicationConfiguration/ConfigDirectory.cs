using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Siemens.Automation.Cryptography;
using Siemens.Automation.Utilities.IO;
using Siemens.Automation.Utilities.PackagingService;
using TypeForwarder.ApplicationConfiguration.Integrity;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    /// <summary>
    /// One configured root directory. Relative paths may use '\' or '/'; the paths it returns use
    /// the separator of this system and are relative to the root. A folder holding package files
    /// (*.mpk) shows the entries of those packages as its own files (a file on disk wins over a
    /// package entry of the same name). Folder listings are cached until invalidated; every write
    /// made here invalidates them.
    /// </summary>
    internal sealed class ConfigDirectory : IFileSystemCache
    {
        private const string s_PackageExtension = ".mpk";

        private readonly string m_AbsolutePath;
        private readonly bool m_HasWriteAccess;
        private readonly RuleBase m_Rule;
        private readonly Dictionary<string, CachedFileSet> m_FolderCache = new Dictionary<string, CachedFileSet>(StringComparer.Ordinal);

        internal ConfigDirectory(string absolutePath, bool hasWriteAccess, RuleBase rule)
        {
            if (string.IsNullOrEmpty(absolutePath))
            {
                throw new ArgumentNullException(nameof(absolutePath));
            }

            m_AbsolutePath = Path.GetFullPath(absolutePath);
            m_HasWriteAccess = hasWriteAccess;
            m_Rule = rule ?? new AllFilesRule();
            m_Rule.Directory = this;
        }

        internal RuleBase Rule => m_Rule;

        internal string AbsolutePath => m_AbsolutePath;

        internal bool HasWriteAccess => m_HasWriteAccess;

        #region Lookup

        internal string TryGetAbsoluteFolderPath(string relativeFolderPath)
        {
            string absolutePath = ToAbsolutePath(relativeFolderPath);
            return Directory.Exists(absolutePath) ? absolutePath : null;
        }

        /// <summary>
        /// For an entry of a package the path is the package path followed by the entry name, and
        /// only if that is allowed.
        /// </summary>
        internal string TryGetAbsoluteFilePath(string relativeFilePath, bool allowPathWithinPackage)
        {
            CachedFileInfo file = FindFile(relativeFilePath, GetFilesOptions.None);
            if (file == null)
            {
                return null;
            }

            if (file.PackageFile == null)
            {
                return ToAbsolutePath(file.RelativePath);
            }

            return allowPathWithinPackage ? Path.Combine(file.PackageFile, file.Position.Name) : null;
        }

        internal bool FileExists(string relativeFilePath)
        {
            return FileExists(relativeFilePath, GetFilesOptions.None);
        }

        internal bool FileExists(string relativeFilePath, GetFilesOptions options)
        {
            return FindFile(relativeFilePath, options) != null;
        }

        internal bool FolderExists(string relativeFolderPath)
        {
            return Directory.Exists(ToAbsolutePath(relativeFolderPath));
        }

        internal bool PackageExists(string relativePackagePath)
        {
            return File.Exists(ToAbsolutePath(relativePackagePath));
        }

        /// <summary>
        /// The size of the content; a package stores its entries deflated, so an entry is read to
        /// count it.
        /// </summary>
        internal long GetFileSize(string relativeFilePath)
        {
            CachedFileInfo file = GetFile(relativeFilePath);
            if (file.PackageFile == null)
            {
                return new FileInfo(ToAbsolutePath(file.RelativePath)).Length;
            }

            using (UtilityStream stream = OpenFileForReading(relativeFilePath))
            {
                long size = 0;
                var buffer = new byte[32768];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    size += count;
                }

                return size;
            }
        }

        internal DateTime GetModifiedTime(string relativeFilePath)
        {
            CachedFileInfo file = GetFile(relativeFilePath);
            return file.PackageFile == null ? File.GetLastWriteTime(ToAbsolutePath(file.RelativePath)) : file.Position.Timestamp;
        }

        /// <summary>
        /// All files in the folder (and its subfolders unless NoRecurse) whose names match the
        /// pattern, relative to the root. The root itself is only listed with IncludeRoot.
        /// </summary>
        internal IList<string> GetAllFiles(string relativeFolderPath, string pattern, GetFilesOptions options)
        {
            var result = new List<string>();
            string folder = Normalize(relativeFolderPath);
            if (folder.Length == 0 && (options & GetFilesOptions.IncludeRoot) == 0)
            {
                return result;
            }

            CollectFiles(folder, AppConfigUtilities.WildcardsToRegexes(pattern), options, result);
            return result;
        }

        /// <summary>
        /// The folders below a folder, relative to the root.
        /// </summary>
        internal IList<string> GetFolders(string relativeParentFolderPath, SearchOption searchOption)
        {
            string absolutePath = ToAbsolutePath(relativeParentFolderPath);
            if (!Directory.Exists(absolutePath))
            {
                return new List<string>();
            }

            return Directory.GetDirectories(absolutePath, "*", searchOption).Select(GetRelativePath).ToList();
        }

        internal UtilityStream OpenFileForReading(string relativeFilePath)
        {
            CachedFileInfo file = GetFile(relativeFilePath);
            if (file.PackageFile == null)
            {
                return new UtilityStream(null, File.OpenRead(ToAbsolutePath(file.RelativePath)), true);
            }

            // The stream owns the package and closes it when it is disposed.
            var package = new PackagingImplementation(file.PackageFile, new PackagingParameterBase(), new PackagingImplementationBase.OpenArchiveForReadingStrategyProvider(), null);
            try
            {
                return package.OpenStreamReferencePackageWithPosition(file.Position.Name, file.Position);
            }
            catch
            {
                package.Dispose();
                throw;
            }
        }

        internal PackagingImplementationBase OpenPackageForReading(string relativePackagePath)
        {
            return new PackagingImplementation(ToAbsolutePath(relativePackagePath), new PackagingParameterBase(), new PackagingImplementationBase.OpenArchiveForReadingStrategyProvider(), this);
        }

        /// <summary>
        /// Creates the package (or opens it again from the start); the listings are refreshed when
        /// it is disposed.
        /// </summary>
        internal PackagingImplementationBase OpenPackageForWriting(string relativePackagePath)
        {
            return new PackagingImplementation(ToAbsolutePath(relativePackagePath), new PackagingParameterBase { ForWriting = true }, new PackagingImplementationBase.OpenArchiveForWritingStrategyProvider(), this);
        }

        /// <summary>
        /// Checks each used file on disk below the folder against the catalogues; the result names
        /// the files that are not valid.
        /// </summary>
        internal IIntegrityCheckResult ValidateIntegrity(string relativeFolderPath, CatalogValidator validator)
        {
            var result = new IntegrityCheckResult();
            string absolutePath = ToAbsolutePath(relativeFolderPath);
            if (!Directory.Exists(absolutePath))
            {
                return result;
            }

            foreach (string file in Directory.GetFiles(absolutePath, "*", SearchOption.AllDirectories))
            {
                string relativePath = GetRelativePath(file);
                if (!m_Rule.Use(relativePath))
                {
                    continue;
                }

                CatalogDataVerificationState state = validator.Validate(file);
                if (state != CatalogDataVerificationState.Valid)
                {
                    result.AddFile(relativePath, state == CatalogDataVerificationState.Invalid ? FileIntegrityResult.Invalid : FileIntegrityResult.Unknown);
                }
            }

            return result;
        }

        #endregion

        #region Writing

        /// <summary>
        /// The file is always created on disk; the package name only tells where the content comes
        /// from.
        /// </summary>
        internal void CreateFile(string relativeFilePath, string packageFileName, Stream stream)
        {
            using (var file = new FileStream(ToAbsolutePath(relativeFilePath), FileMode.CreateNew, FileAccess.Write))
            {
                stream?.CopyTo(file);
            }

            Invalidate();
        }

        internal Stream CreateFile(string relativeFilePath, string packageFileName)
        {
            var file = new FileStream(ToAbsolutePath(relativeFilePath), FileMode.CreateNew, FileAccess.ReadWrite);
            Invalidate();
            return file;
        }

        internal Stream OpenFileForWriting(string relativeFilePath)
        {
            return new FileStream(ToAbsolutePath(relativeFilePath), FileMode.Create, FileAccess.Write);
        }

        internal Stream OpenFileForWritingAppend(string relativeFilePath)
        {
            return new FileStream(ToAbsolutePath(relativeFilePath), FileMode.Append, FileAccess.Write);
        }

        internal void DeleteFile(string relativeFilePath)
        {
            File.Delete(ToAbsolutePath(relativeFilePath));
            Invalidate();
        }

        internal void RenameFile(string relativeFilePath, string newFileName)
        {
            string absolutePath = ToAbsolutePath(relativeFilePath);
            File.Move(absolutePath, Path.Combine(Path.GetDirectoryName(absolutePath), newFileName));
            Invalidate();
        }

        internal void MoveFile(string relativeSourceFilePath, string relativeTargetFilePath)
        {
            File.Move(ToAbsolutePath(relativeSourceFilePath), ToAbsolutePath(relativeTargetFilePath));
            Invalidate();
        }

        internal void CopyFile(string relativeSourceFilePath, string relativeTargetFilePath, bool overwrite)
        {
            File.Copy(ToAbsolutePath(relativeSourceFilePath), ToAbsolutePath(relativeTargetFilePath), overwrite);
            Invalidate();
        }

        internal void CreateFolder(string relativeFolderPath)
        {
            Directory.CreateDirectory(ToAbsolutePath(relativeFolderPath));
            Invalidate();
        }

        internal void DeleteFolder(string relativeFolderPath)
        {
            Directory.Delete(ToAbsolutePath(relativeFolderPath), true);
            Invalidate();
        }

        internal void RenameFolder(string relativeFolderPath, string newFolderName)
        {
            string absolutePath = ToAbsolutePath(relativeFolderPath);
            Directory.Move(absolutePath, Path.Combine(Path.GetDirectoryName(absolutePath), newFolderName));
            Invalidate();
        }

        internal void MoveFolder(string relativeSourceFolderPath, string relativeTargetFolderPath)
        {
            Directory.Move(ToAbsolutePath(relativeSourceFolderPath), ToAbsolutePath(relativeTargetFolderPath));
            Invalidate();
        }

        internal void CopyFolder(string relativeSourceFolderPath, string relativeTargetFolderPath, bool overwrite)
        {
            CopyFolderContents(ToAbsolutePath(relativeSourceFolderPath), ToAbsolutePath(relativeTargetFolderPath), overwrite);
            Invalidate();
        }

        #endregion

        #region IFileSystemCache

        public void Invalidate()
        {
            lock (m_FolderCache)
            {
                m_FolderCache.Clear();
            }
        }

        /// <summary>
        /// Drops the listing of the path (when it is a folder) and of the folder holding it.
        /// </summary>
        public void Invalidate(string relativePath)
        {
            string path = Normalize(relativePath);
            lock (m_FolderCache)
            {
                m_FolderCache.Remove(path);
                m_FolderCache.Remove(GetParent(path));
            }
        }

        #endregion

        public override string ToString()
        {
            return string.Format("ConfigDirectory(Path={0},Writable={1})", m_AbsolutePath, m_HasWriteAccess);
        }

        #region Private

        private CachedFileInfo GetFile(string relativeFilePath)
        {
            CachedFileInfo file = FindFile(relativeFilePath, GetFilesOptions.None);
            if (file == null)
            {
                throw new FileNotFoundException("File '" + relativeFilePath + "' not found in '" + m_AbsolutePath + "'.", relativeFilePath);
            }

            return file;
        }

        private CachedFileInfo FindFile(string relativeFilePath, GetFilesOptions options)
        {
            string path = Normalize(relativeFilePath);
            if (path.Length == 0)
            {
                return null;
            }

            CachedFileInfo file;
            return GetFolderFiles(GetParent(path), options).TryGetValue(path, out file) ? file : null;
        }

        private void CollectFiles(string folder, IList<System.Text.RegularExpressions.Regex> patterns, GetFilesOptions options, List<string> result)
        {
            CachedFileSet files = GetFolderFiles(folder, options);
            if (!files.Exists)
            {
                return;
            }

            foreach (CachedFileInfo file in files.Values)
            {
                string name = Path.GetFileName(file.RelativePath);
                if (patterns.Any(x => x.IsMatch(name)))
                {
                    result.Add(file.RelativePath);
                }
            }

            if ((options & GetFilesOptions.NoRecurse) != 0)
            {
                return;
            }

            string absolutePath = ToAbsolutePath(folder);
            if (!Directory.Exists(absolutePath))
            {
                return;
            }

            foreach (string subFolder in Directory.GetDirectories(absolutePath))
            {
                CollectFiles(Combine(folder, Path.GetFileName(subFolder)), patterns, options, result);
            }
        }

        /// <summary>
        /// The files directly in a folder: those on disk first, then the entries of its packages.
        /// </summary>
        private CachedFileSet GetFolderFiles(string folder, GetFilesOptions options)
        {
            lock (m_FolderCache)
            {
                CachedFileSet files;
                if ((options & GetFilesOptions.NoCache) == 0 && m_FolderCache.TryGetValue(folder, out files))
                {
                    return files;
                }

                files = ReadFolderFiles(folder);
                m_FolderCache[folder] = files;
                return files;
            }
        }

        private CachedFileSet ReadFolderFiles(string folder)
        {
            string absolutePath = ToAbsolutePath(folder);
            if (!Directory.Exists(absolutePath))
            {
                return new CachedFileSet(0, false);
            }

            var filesOnDisk = new CachedFileSet(64, true);
            var filesInPackages = new CachedFileSet(64, false);
            foreach (string file in Directory.GetFiles(absolutePath))
            {
                string name = Path.GetFileName(file);
                if (!string.Equals(Path.GetExtension(name), s_PackageExtension, StringComparison.OrdinalIgnoreCase))
                {
                    filesOnDisk.TryAdd(new CachedFileInfo(null, Combine(folder, name), null));
                    continue;
                }

                using (var package = new PackagingImplementation(file, new PackagingParameterBase(), new PackagingImplementationBase.OpenArchiveForReadingStrategyProvider(), null))
                {
                    foreach (var entry in package.GetFilesWithPositions(null))
                    {
                        filesInPackages.Add(new CachedFileInfo(file, Combine(folder, AppConfigUtilities.ToSystemPath(entry.Key)), entry.Value));
                    }
                }
            }

            return new CachedFileSet(filesOnDisk, filesInPackages);
        }

        private static void CopyFolderContents(string sourcePath, string targetPath, bool overwrite)
        {
            Directory.CreateDirectory(targetPath);
            foreach (string file in Directory.GetFiles(sourcePath))
            {
                File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)), overwrite);
            }

            foreach (string folder in Directory.GetDirectories(sourcePath))
            {
                CopyFolderContents(folder, Path.Combine(targetPath, Path.GetFileName(folder)), overwrite);
            }
        }

        private string ToAbsolutePath(string relativePath)
        {
            string path = Normalize(relativePath);
            return path.Length == 0 ? m_AbsolutePath : Path.Combine(m_AbsolutePath, path);
        }

        private string GetRelativePath(string absolutePath)
        {
            return IOUtilities.GetRelativePath(m_AbsolutePath, absolutePath);
        }

        /// <summary>
        /// System separators, no leading or trailing separator and no "." steps; "" is the root.
        /// </summary>
        private static string Normalize(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                return string.Empty;
            }

            var parts = AppConfigUtilities.ToSystemPath(relativePath)
                                          .Split(Path.DirectorySeparatorChar)
                                          .Where(x => x.Length > 0 && x != ".");
            return string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        private static string GetParent(string path)
        {
            int index = path.LastIndexOf(Path.DirectorySeparatorChar);
            return index < 0 ? string.Empty : path.Substring(0, index);
        }

        private static string Combine(string folder, string name)
        {
            return folder.Length == 0 ? name : folder + Path.DirectorySeparatorChar + name;
        }

        #endregion
    }
}
