using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Utilities.DynamicConfiguration
{
    [PublicUse]
    public enum ChangeAction
    {
        /// <summary>A file is added (relative file path and content).</summary>
        AddOne,

        /// <summary>A file is hidden (relative file path).</summary>
        RemoveOne,

        /// <summary>A file's content is replaced (relative file path and content).</summary>
        ReplaceOne,

        /// <summary>Every file of a folder and its subfolders is hidden (relative folder path).</summary>
        RemoveAll,

        /// <summary>Every file of a folder and its subfolders shows the given content (relative folder path and content).</summary>
        ReplaceAll
    }

    /// <summary>
    /// One change of a change set.
    /// </summary>
    [PublicUse]
    public sealed class FileChange
    {
        public FileChange(ChangeAction action, string relativeFilePath, IFileContent fileContentResource)
        {
            if (relativeFilePath == null)
            {
                throw new ArgumentNullException(nameof(relativeFilePath));
            }

            if (fileContentResource == null && action != ChangeAction.RemoveOne && action != ChangeAction.RemoveAll)
            {
                throw new ArgumentNullException(nameof(fileContentResource));
            }

            Action = action;
            RelativeFilePath = relativeFilePath;
            FileContentResource = fileContentResource;
        }

        public ChangeAction Action { get; }

        /// <summary>
        /// The file path, or for RemoveAll and ReplaceAll the folder path.
        /// </summary>
        public string RelativeFilePath { get; }

        public IFileContent FileContentResource { get; }
    }

    /// <summary>
    /// Changes to files seen through IDynamicAccess while the set is in effect; the file system
    /// itself is not touched. Folder changes (RemoveAll, ReplaceAll) apply before changes of single
    /// files, and later changes win over earlier ones.
    /// </summary>
    [PublicUse]
    public sealed class ChangeSet
    {
        private readonly List<FileChange> m_SimpleChanges = new List<FileChange>();
        private readonly List<FileChange> m_ComplexChanges = new List<FileChange>();

        public void Add(ChangeAction action, string relativePath, IFileContent content = null)
        {
            var change = new FileChange(action, relativePath, content);
            if (action == ChangeAction.RemoveAll || action == ChangeAction.ReplaceAll)
            {
                m_ComplexChanges.Add(change);
            }
            else
            {
                m_SimpleChanges.Add(change);
            }
        }

        /// <summary>
        /// The changes of single files.
        /// </summary>
        public IEnumerable<FileChange> SimpleChanges => m_SimpleChanges;

        /// <summary>
        /// The changes of whole folders.
        /// </summary>
        public IEnumerable<FileChange> ComplexChanges => m_ComplexChanges;

        /// <summary>
        /// Whether any change concerns the files directly in the folder: a folder change on the
        /// folder or a folder above it, or a change of a file in it.
        /// </summary>
        public bool ContainsEntryForRelativePath(string relativeFolderPath)
        {
            return m_ComplexChanges.Any(x => relativeFolderPath.StartsWith(x.RelativeFilePath))
                || m_SimpleChanges.Any(x => Configuration.ArePathsEqual(Path.GetDirectoryName(x.RelativeFilePath) ?? string.Empty, relativeFolderPath));
        }
    }
}
