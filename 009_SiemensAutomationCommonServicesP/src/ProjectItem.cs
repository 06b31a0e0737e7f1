/*
 * A project file or folder tagged with the key of the handler that processes it; GetFiles turns a
 * folder into every file beneath it, each relative to the project root.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicUse]
    public class ProjectItem : ProjectFile, IProjectItem
    {
        /// <summary>
        /// File paths are stored as given, folder paths are normalized first, so a folder's
        /// RelativePath may differ in form from the string passed in.
        /// </summary>
        internal ProjectItem(string projectRoot, string relativePath, bool isFile, string handlerTypeKey)
            : base(projectRoot, isFile ? relativePath : PathUtils.Normalize(relativePath))
        {
            this.IsFile = isFile;
            this.HandlerTypeKey = handlerTypeKey;
        }

        // identity / primary key

        public bool IsFile { get; }

        public bool IsFolder => !this.IsFile;

        public string HandlerTypeKey { get; }

        public virtual IEnumerable<ProjectFile> GetFiles()
        {
            if (this.IsFile)
            {
                // A file item is its own single file.
                return Enumerable.Repeat(this, 1);
            }

            var rootUri = new System.Uri(this.ProjectRoot);
            // Recursive and lazy: files are listed while the sequence is read, each path made
            // relative to the project root rather than to this folder.
            return Directory.EnumerateFiles(this.FullPath, "*.*", SearchOption.AllDirectories)
                .Select(filePath => new ProjectFile(this.ProjectRoot, PathUtils.GetRelativePath(filePath, rootUri)));
        }

        public override string ToString()
        {
            return $"TypeKey='{this.HandlerTypeKey}', IsFile='{this.IsFile}', ProjectRoot='{this.ProjectRoot}', RelativePath={this.RelativePath}";
        }
    }
}
