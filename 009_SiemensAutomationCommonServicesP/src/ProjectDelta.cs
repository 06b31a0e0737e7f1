/*
 * Builds fingerprints and diffs for a project folder by enumerating its items and asking each
 * item's handler, chosen by the item's HandlerTypeKey, for the work; received commands go straight
 * to the executor. Diffing matches the other side's fingerprints to local items by relative path:
 * a fingerprint with no local item becomes a delete command, a matched one is diffed by the
 * handler, and local items left over are diffed against Fingerprint.None. Results are lazy
 * sequences, so with the shown items factory the folder is only walked when they are enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    internal class ProjectDelta : IProjectDelta
    {
        private readonly HandlerFactory m_HandlerFactory;
        private readonly ProjectItemsFactory m_ProjectItemsFactory;
        private readonly DiffCommandExecutor m_CommandExecutor;

        internal ProjectDelta(
            HandlerFactory handlerFactory,
            ProjectItemsFactory projectItemsFactory,
            StreamSerializer streamSerializer,
            DiffCommandExecutor commandExecutor)
        {
            this.m_HandlerFactory = handlerFactory;
            this.m_ProjectItemsFactory = projectItemsFactory;
            this.m_CommandExecutor = commandExecutor;
            this.Serializer = new ProjectDeltaSerializer(streamSerializer);
        }

        /// <summary>
        /// Stays 0 unless assigned through the internal setter after construction.
        /// </summary>
        public int Version { get; internal set; }

        public IProjectDeltaSerializer Serializer { get; }

        public virtual IEnumerable<Fingerprint> GetFingerprints(string projectRoot)
        {
            var projectItems = this.m_ProjectItemsFactory.GetProjectItems(projectRoot);
            // Items whose handler returns Fingerprint.None are dropped and appear in no
            // fingerprint list.
            return projectItems.Select(this.GetFingerprint).Where(fingerprint => !fingerprint.Equals(Fingerprint.None));
        }

        public virtual IEnumerable<DiffCommand> GetDiffs(IEnumerable<Fingerprint> other, string projectRoot)
        {
            var projectItems = this.m_ProjectItemsFactory.GetProjectItems(projectRoot);
            return this.GenerateDiff(other, projectItems);
        }

        public virtual IEnumerable<DeltaResult> ApplyDiffs(IEnumerable<DiffCommand> otherDiffs, string projectRoot)
        {
            return this.m_CommandExecutor.Execute(otherDiffs, projectRoot);
        }

        private IEnumerable<DiffCommand> GenerateDiff(IEnumerable<Fingerprint> other, IEnumerable<ProjectItem> projectItems)
        {
            // Runs on the first MoveNext of the diff sequence; ToDictionary throws if two items
            // share a relative path, compared case-sensitively by the default string comparer.
            var itemsByPath = projectItems.ToDictionary(item => item.RelativePath);

            foreach (var fingerprint in other)
            {
                var path = fingerprint.RelativePath;
                if (!itemsByPath.TryGetValue(path, out var item))
                {
                    // Example: the other side lists 'a.txt' but the local tree has no such item,
                    // so one delete command for 'a.txt' is yielded.
                    yield return new DeleteDiffCommand(null, path);
                }
                else
                {
                    foreach (var diff in this.GetDiffs(fingerprint, item))
                    {
                        yield return diff;
                    }
                }

                // Removing matched paths leaves only local items the other side lacks; a path
                // listed twice in the fingerprints matches the first time and yields a delete the
                // second time.
                itemsByPath.Remove(path);
            }

            foreach (var item in itemsByPath.Values)
            {
                // The other side sent no fingerprint for this path, so the handler diffs against
                // Fingerprint.None.
                foreach (var diff in this.GetDiffs(Fingerprint.None, item))
                {
                    yield return diff;
                }
            }
        }

        private IEnumerable<DiffCommand> GetDiffs(Fingerprint other, ProjectItem localItem)
        {
            // The handler comes from the item's own key, which ProjectItems took from the path
            // map.
            return this.m_HandlerFactory.GetDeltaHandler(localItem.HandlerTypeKey).GetDiff(other, localItem);
        }

        private Fingerprint GetFingerprint(ProjectItem item)
        {
            return this.m_HandlerFactory.GetDeltaHandler(item.HandlerTypeKey).GetFingerprint(item);
        }
    }
}
