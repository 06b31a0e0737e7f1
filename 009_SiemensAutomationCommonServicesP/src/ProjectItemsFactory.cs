/*
 * Walks a project folder and yields one item per handled unit: each file becomes a file item, and
 * a subfolder whose relative path has a handler key in the map becomes a single folder item
 * instead of being descended into. Order is depth-first, each folder's files ahead of its
 * subfolders. Every enumeration reads the disk again. The factory only pairs a root with the
 * shared path map.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    internal class ProjectItems : IEnumerable<ProjectItem>
    {
        private readonly Path2HandlerMap m_TypeKeys;
        private readonly string m_ProjectRoot;
        private readonly System.Uri m_ProjectRootUri;

        public ProjectItems(string projectRoot, Path2HandlerMap typeKeys)
        {
            this.m_TypeKeys = typeKeys;
            // Items get this normalized root, and relative paths are computed against a Uri built
            // from it.
            this.m_ProjectRoot = PathUtils.Normalize(projectRoot);
            this.m_ProjectRootUri = new System.Uri(this.m_ProjectRoot);
        }

        private IEnumerable<ProjectItem> GetItems()
        {
            return this.GetSubItems(this.m_ProjectRoot);
        }

        private IEnumerable<ProjectItem> GetSubItems(string folder)
        {
            return this.GetFileItems(folder).Concat(this.GetFolderSubItems(folder));
        }

        private IEnumerable<ProjectItem> GetFileItems(string folder)
        {
            return Directory.GetFiles(folder)
                .Select(this.GetRelativePath)
                .Select(this.CreateFileItem);
        }

        private IEnumerable<ProjectItem> GetFolderSubItems(string folder)
        {
            return Directory.GetDirectories(folder).SelectMany(this.GetFolderItems);
        }

        private IEnumerable<ProjectItem> GetFolderItems(string currentFolder)
        {
            // The lookup uses the normalized relative path, the same form ProjectItem gives folder
            // paths.
            var path = PathUtils.Normalize(this.GetRelativePath(currentFolder));
            if (!this.m_TypeKeys.TryGetHandlerTypeKey(path, out var typeKey))
            {
                // No handler for this folder: recurse, so its files and subfolders are listed one
                // by one.
                return this.GetSubItems(currentFolder);
            }

            // A handled folder ends the descent; its contents are reached later through
            // ProjectItem.GetFiles.
            return this.GetOneFolderItem(path, typeKey);
        }

        private IEnumerable<ProjectItem> GetOneFolderItem(string relativePath, string typeKey)
        {
            return new[] { this.CreateFolderItem(relativePath, typeKey) };
        }

        private ProjectItem CreateFolderItem(string relativePath, string typeKey)
        {
            return new ProjectItem(this.m_ProjectRoot, relativePath, false, typeKey);
        }

        private ProjectItem CreateFileItem(string relativePath)
        {
            // Files always take whatever key the map returns, with no try-and-recurse step as for
            // folders.
            var typeKey = this.m_TypeKeys.GetHandlerTypeKey(relativePath);
            return new ProjectItem(this.m_ProjectRoot, relativePath, true, typeKey);
        }

        private string GetRelativePath(string file)
        {
            return PathUtils.GetRelativePath(file, this.m_ProjectRootUri);
        }

        public virtual IEnumerator<ProjectItem> GetEnumerator()
        {
            return this.GetItems().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    internal class ProjectItemsFactory
    {
        private readonly Path2HandlerMap m_Map;

        public ProjectItemsFactory(Path2HandlerMap map)
        {
            this.m_Map = map;
        }

        public virtual IEnumerable<ProjectItem> GetProjectItems(string projectRoot)
        {
            // A new enumerable per call; nothing is read from disk until it is enumerated.
            return new ProjectItems(projectRoot, this.m_Map);
        }
    }
}
