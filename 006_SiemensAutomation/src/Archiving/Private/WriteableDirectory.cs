/*
 * Builds a tree of writeable archive directories. Each directory keeps its own listing of
 * subdirectories and placeholder files, but hands real file creation to its parent. Each level
 * puts its own name in front of the path array. The root has an empty name, so it passes the path
 * unchanged to the archive. Disposing an empty named directory writes a zero-length entry ending
 * in '/', so the directory still appears in the archive, and deletion is not supported.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class WriteableDirectory : DirectoryBase, IWriteableDirectoryInternal
    {
        /// <summary>
        /// Names containing any of these characters are rejected, so a single name cannot carry its
        /// own separators or wildcards.
        /// </summary>
        private static readonly char[] s_ForbiddenChars = { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };
        /// <summary>
        /// Set only through the three-argument constructor used for subdirectories, so the root
        /// keeps default(DateTime). It is read only when disposal writes the empty-directory entry.
        /// </summary>
        private readonly DateTime m_LastModifiedTime;

        private WriteableDirectory(IPathProviderInternal parentDirectory, string name)
            : base(parentDirectory, name)
        {
        }

        private WriteableDirectory(IPathProviderInternal parentDirectory, string name, DateTime lastModifiedTime)
            : this(parentDirectory, name)
        {
            m_LastModifiedTime = lastModifiedTime;
        }

        /// <summary>
        /// The root's empty name makes PrependPathWithOwnName a no-op and stops DisposeDirectory
        /// from writing an entry for the root.
        /// </summary>
        public WriteableDirectory(IPathProviderInternal archive)
            : this(archive, string.Empty)
        {
        }

        IWriteableFile IWriteableDirectory.CreateFile(string name)
        {
            // Without an explicit timestamp, the current time converted to local time is used.
            return CreateFile(name, DateTime.UtcNow.ToLocalTime());
        }

        IWriteableFile IWriteableDirectory.CreateFile(string name, DateTime lastModifiedTime)
        {
            return CreateFile(name, lastModifiedTime);
        }

        IWriteableDirectory IWriteableDirectory.CreateDirectory(string name)
        {
            return CreateDirectory(name, DateTime.UtcNow.ToLocalTime());
        }

        IWriteableDirectory IWriteableDirectory.CreateDirectory(string name, DateTime lastModifiedTime)
        {
            return CreateDirectory(name, lastModifiedTime);
        }

        /// <summary>
        /// Both delete operations throw NotSupportedException, so the tree can only grow.
        /// </summary>
        void IWriteableDirectory.DeleteDirectory(string directoryName)
        {
            throw new NotSupportedException();
        }

        void IWriteableDirectory.DeleteFile(string fileName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Child directories call this with a path already prefixed by their own names; this level
        /// adds its name and forwards the path upward.
        /// </summary>
        IWriteableFile IWriteableDirectoryInternal.CreateFile(string[] path, DateTime lastModifiedTime)
        {
            return CreateArchiveFile(path, lastModifiedTime);
        }

        protected override void DisposeDirectory()
        {
            // An empty named directory would otherwise leave nothing in the archive. For example,
            // an empty "logs" under "data" reaches the archive as ["data", "logs/"].
            if (IsEmpty)
            {
                string name = ((IDirectoryElement)this).Name;
                if (!string.IsNullOrEmpty(name))
                {
                    // Create an empty directory entry if current directory is empty.
                    using (IWriteableFile emptyFile = ((IWriteableDirectoryInternal)Parent).CreateFile(new[] { name + '/' }, m_LastModifiedTime))
                    {
                        // Opening and closing the stream without writing gives the entry zero
                        // length.
                        using (var dummy = emptyFile.OpenWrite())
                        {
                            // Do nothing, we just want to create an empty directory instead of an empty file.
                        }
                    }
                }
            }

            base.DisposeDirectory();
        }

        private IWriteableFile CreateFile(string name, DateTime lastModifiedTime)
        {
            ThrowIfContainsForbiddenChars("file", name);
            // Adds a NotFunctionalFile placeholder to this directory's listing, while the real
            // file goes through the parent chain. Unlike directories, duplicate file names are not
            // checked here.
            AddFile(new NotFunctionalFile(name, GetInternalPath(), DiagnosticsPath));
            return CreateArchiveFile(new[] { name }, lastModifiedTime);
        }

        private IWriteableDirectory CreateDirectory(string name, DateTime lastModifiedTime)
        {
            ThrowIfContainsForbiddenChars("directory", name);

            // Reusing an existing subdirectory name throws ArgumentException.
            if (TryGetSubdirectory(name) != null)
            {
                throw new ArgumentException(string.Format(@"Directory ""{0}"" already exists.", name), "name");
            }

            var directory = new WriteableDirectory(this, name, lastModifiedTime);
            AddSubdirectory(directory);

            return directory;
        }

        private static void ThrowIfContainsForbiddenChars(string itemTypename, string name)
        {
            if (name.IndexOfAny(s_ForbiddenChars) > -1)
            {
                throw new ArgumentException(
                    "The name of an archive " + itemTypename +
                    " is not allowed to contain path separator characters '/', '\\', ':', '*', '?', '\"', '<', '>', '|'", "name");
            }
        }

        /// <summary>
        /// For "x.txt" in "b" under "a", this yields ["b","x.txt"] at "a", then ["a","b","x.txt"]
        /// at the root.
        /// </summary>
        private IWriteableFile CreateArchiveFile(string[] path, DateTime lastModifiedTime)
        {
            return ((IWriteableDirectoryInternal)Parent).CreateFile(PrependPathWithOwnName(path), lastModifiedTime);
        }

        private string[] PrependPathWithOwnName(string[] path)
        {
            string name = ((IDirectoryElement)this).Name;
            if (string.IsNullOrEmpty(name))
            {
                return path;
            }
            else
            {
                // Copying starts at index 1, leaving slot 0 for this name. The caller's array is
                // left unchanged.
                var concatenatedArray = new string[path.Length + 1];
                path.CopyTo(concatenatedArray, 1);
                concatenatedArray[0] = name;
                return concatenatedArray;
            }
        }
    }
}
