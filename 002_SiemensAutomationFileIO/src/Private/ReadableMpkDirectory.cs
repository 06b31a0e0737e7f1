/*
 * Presents one disk folder as a flat set of readable files, merging its loose files with the
 * entries inside every .mpk package in it. The first file query builds a cache once: loose
 * non-.mpk files are stored as relative paths, and each .mpk is opened as a meta package kept in
 * m_MetaPackages, with its entry positions recorded. Lookups then return a ReadableFile for a
 * loose entry or a ReadableMpkFile that reads through its package by position. Subfolders are
 * probed on each request. Disposing closes every opened package.
 */
namespace Siemens.Automation.FileIO.Private
{
    using Siemens.Automation.Archiving.Internal;
    using Siemens.Automation.FileIO.Private.Access;
    using Siemens.Automation.FileIO.Private.Cache;
    using Siemens.Automation.FileIO.Private.MetaPackage;
    using Siemens.Automation.FileIO.Private.Utilities;
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal sealed class ReadableMpkDirectory : DirectoryBase, IDirectory, IDisposable
    {
        /// <summary>
        /// Glob for listing the package files; ExtensionMpk is the matching case-insensitive test
        /// that keeps the same files out of the loose-file list.
        /// </summary>
        private const string PatternMpk = "*.mpk";
        private const string ExtensionMpk = ".mpk";
        /// <summary>
        /// Set once by DisposeMe so that repeated Dispose calls or a later finalizer run do
        /// nothing.
        /// </summary>
        private bool m_Disposed;
        /// <summary>
        /// Null until the first file query; after that it holds the merged listing and is never
        /// rebuilt, so files added on disk later are not seen by this instance.
        /// </summary>
        private CachedFileSet m_FileSet;
        private readonly IDictionary<string, IMetaPackageAccess> m_MetaPackages;

        internal ReadableMpkDirectory(string absoluteDirectoryPath, IDirectoryAccess directoryAccess, IFileAccess fileAccess)
            : base(absoluteDirectoryPath, directoryAccess, fileAccess)
        {
            // Keys are package file paths compared ignoring case; the packages stay open while
            // this object lives because every ReadableMpkFile handed out reads through them.
            m_MetaPackages = new Dictionary<string, IMetaPackageAccess>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Finalizer path for callers that never dispose; it still closes the opened packages.
        /// </summary>
        ~ReadableMpkDirectory()
        {
            DisposeMe();
        }

        void IDisposable.Dispose()
        {
            DisposeMe();
            // The packages are already released here, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        public string Name
        {
            get
            {
                return Path.GetFileName(AbsoluteDirectoryPath);
            }
        }

        public string DiagnosticsPath
        {
            get
            {
                return AbsoluteDirectoryPath;
            }
        }

        public bool DirectoryExists(string directoryName)
        {
            if (string.IsNullOrEmpty(directoryName))
            {
                throw new ArgumentNullException("directoryName", "Directory name cannot be null or empty.");
            }

            PathValidation.CheckNotRooted(directoryName);

            // Checked directly on disk on each call, not through the file cache.
            return DirectoryAccess.DirectoryExists(Path.Combine(AbsoluteDirectoryPath, directoryName));
        }

        public bool FileExists(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "File name cannot be null or empty.");
            }

            // Only rooted names are rejected; a relative name with separators such as "sub\a.txt"
            // still passes.
            PathValidation.CheckNotRooted(fileName);

            ReadAllFilesFromDiskAndCreateCache();

            // The answer covers loose files and package entries alike, since both are in the
            // merged set.
            return m_FileSet.ContainsKey(fileName);
        }

        public IFile GetFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "File name cannot be null or empty.");
            }

            PathValidation.CheckNotRooted(fileName);

            ReadAllFilesFromDiskAndCreateCache();
            CachedFileInfo fileInfo;
            if (!m_FileSet.TryGetValue(fileName, out fileInfo))
            {
                throw new FileNotFoundException(string.Format("The file:{0} is not existing in the folder:{1} or any mpk in the folder", fileName, AbsoluteDirectoryPath));
            }

            // The returned object's path is built from the name as passed in; the cached entry
            // only decides which kind of file is created.
            string absolutePath = Path.Combine(AbsoluteDirectoryPath, fileName);

            // A non-null PackageFile marks a package entry; its package is taken from
            // m_MetaPackages and the entry is read by its stored zip position.
            if (fileInfo.PackageFile != null)
            {
                return new ReadableMpkFile(absolutePath, GetMetaPackageFromCache(fileInfo), fileInfo.Position);
            }

            return new ReadableFile(absolutePath, FileAccess);
        }

        /// <summary>
        /// Iterator method: the cache is built when enumeration starts, not when GetFiles is
        /// called.
        /// </summary>
        public IEnumerable<IFile> GetFiles()
        {
            ReadAllFilesFromDiskAndCreateCache();
            foreach (CachedFileInfo fileInfo in m_FileSet.Values)
            {
                yield return GetMpkOrRealFile(fileInfo);
            }
        }

        public IEnumerable<IFile> GetFiles(string pattern)
        {
            // Because this is an iterator, the check runs on the first MoveNext, not at the call.
            if (string.IsNullOrEmpty(pattern))
            {
                throw new ArgumentNullException("pattern", "Pattern for getting files in a directory cannot be null");
            }

            ReadAllFilesFromDiskAndCreateCache();
            foreach (CachedFileInfo fileInfo in m_FileSet.Values)
            {
                if (PatternMatcher.Matches(pattern, fileInfo.FileName))
                {
                    yield return GetMpkOrRealFile(fileInfo);
                }
            }
        }

        public IDirectory GetDirectory(string directoryName)
        {
            if (string.IsNullOrEmpty(directoryName))
            {
                throw new ArgumentNullException("directoryName", "Cannot open a directory with a null or empty name");
            }

            return CreateDirectoryObjectForDirectoryPath(Path.Combine(AbsoluteDirectoryPath, directoryName));
        }

        public DirectoryIntegrity CheckIntegrity()
        {
            // Always reports Invalid; this directory type does no integrity check.
            return DirectoryIntegrity.Invalid("Integrity checking is only supported for installation directories.");
        }

        public IEnumerable<IDirectory> GetDirectories()
        {
            foreach (string directoryPath in DirectoryAccess.GetDirectories(AbsoluteDirectoryPath))
            {
                yield return CreateDirectoryObjectForDirectoryPath(directoryPath);
            }
        }

        private IDirectory CreateDirectoryObjectForDirectoryPath(string absoluteDirectoryPath)
        {
            // at write/save time all maybe mpk containers will be recognized as IReadableDirectory
            // so has to check the folder content. delivers an MpkFolder if it contains any maybe package file
            if (IsSubfolderContainingMetaPackages(absoluteDirectoryPath))
            {
                // The child gets the same access services but starts with its own empty cache and
                // package list.
                return new ReadableMpkDirectory(absoluteDirectoryPath, DirectoryAccess, FileAccess);
            }

            return new ReadableDirectory(absoluteDirectoryPath, DirectoryAccess, FileAccess);
        }

        private void DisposeMe()
        {
            if (m_Disposed)
            {
                return;
            }

            if (m_FileSet != null)
            {
                m_FileSet.Clear();
            }

            // Closes every package opened while building the cache; files from GetFile or GetFiles
            // that point into them can no longer be read.
            foreach (IMetaPackageAccess metaPackage in m_MetaPackages.Values)
            {
                metaPackage.Dispose();
            }

            m_MetaPackages.Clear();

            m_Disposed = true;
        }

        private IFile GetMpkOrRealFile(CachedFileInfo cachedFileInfo)
        {
            // Unlike GetFile, the path comes from the cached relative path, so a listing reports
            // each entry under its own stored name.
            string absolutePath = Path.Combine(AbsoluteDirectoryPath, cachedFileInfo.RelativePath);

            if (cachedFileInfo.PackageFile != null)
            {
                return new ReadableMpkFile(absolutePath, GetMetaPackageFromCache(cachedFileInfo), cachedFileInfo.Position);
            }

            return new ReadableFile(absolutePath, FileAccess);
        }

        private IMetaPackageAccess GetMetaPackageFromCache(CachedFileInfo fileInfo)
        {
            // The indexer throws KeyNotFoundException if the entry's PackageFile is not a key
            // added while the cache was built.
            return m_MetaPackages[fileInfo.PackageFile];
        }

        private void ReadAllFilesFromDiskAndCreateCache()
        {
            if (m_FileSet != null)
            {
                return;
            }

            // Only a starting size for the two partial sets; they grow as needed.
            const int initialCapacity = 64;

            CachedFileSet filesInDirectoryFilesOnly = new CachedFileSet(initialCapacity);
            if (DirectoryAccess.DirectoryExists(AbsoluteDirectoryPath))
            {
                foreach (string filePath in DirectoryAccess.GetFiles(AbsoluteDirectoryPath))
                {
                    // Package files are skipped here so a .mpk is not listed as a file itself; the
                    // second pass opens them instead.
                    if (!string.Equals(Path.GetExtension(filePath), ExtensionMpk, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Rooted results are cut to a path relative to this folder, e.g. base
                        // "c:\plc" and "c:\plc\a.txt" give "a.txt"; loose entries carry no package
                        // and no position.
                        filesInDirectoryFilesOnly.TryAdd(new CachedFileInfo(null, Path.IsPathRooted(filePath) ? PathValidation.GetRelativePath(AbsoluteDirectoryPath, filePath) : filePath));
                    }
                }
            }

            CachedFileSet filesInMetaPackages = new CachedFileSet(initialCapacity);
            if (DirectoryAccess.DirectoryExists(AbsoluteDirectoryPath))
            {
                foreach (string filePath in DirectoryAccess.GetFiles(AbsoluteDirectoryPath, PatternMpk))
                {
                    // Each package gets default parameters and shares this directory's file
                    // access; it is registered before its entries are read.
                    IMetaPackageAccess metaPackageImpl = new MetaPackageImplementation(filePath, new MetaPackageParameter(), FileAccess);
                    m_MetaPackages.Add(filePath, metaPackageImpl);

                    foreach (KeyValuePair<string, ZipArchivedFileInfo> keyValuePair in metaPackageImpl.GetFilePositions())
                    {
                        // Each entry records its package path, its name inside the package and its
                        // zip position, the values needed later to build a ReadableMpkFile.
                        filesInMetaPackages.Add(new CachedFileInfo(metaPackageImpl.PackageFilePath, keyValuePair.Key, keyValuePair.Value));
                    }
                }
            }

            // Sized for both parts; loose files are merged first, then package entries.
            CachedFileSet allFilesSet = new CachedFileSet(filesInDirectoryFilesOnly.Count + filesInMetaPackages.Count);
            allFilesSet.TryAddRange(filesInDirectoryFilesOnly);
            allFilesSet.TryAddRange(filesInMetaPackages);

            // Published only after both passes have finished.
            m_FileSet = allFilesSet;
        }
    }
}
