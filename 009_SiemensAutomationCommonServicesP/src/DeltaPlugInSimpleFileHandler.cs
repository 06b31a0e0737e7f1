/*
 * The derived handler picks a generator per file; the folder's fingerprint collects each file's
 * fingerprint from that generator under the item's path. GetDiff walks the other side's collected
 * fingerprints. Files found on both sides are diffed by their generator, and files only the other
 * side has get a delete command. Files only this side has are sent whole through GetAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Handler of a folder whose files are fingerprinted and diffed one by one, each by the
    /// generator the derived handler picks for it. The folder's fingerprint is an
    /// <see cref="AggregateFingerprint"/> of its files' fingerprints.
    /// </summary>
    [PublicImplements]
    public abstract class DeltaPlugInSimpleFileHandler : ItemDeltaHandlerBase, IItemDeltaHandler
    {
        protected DeltaPlugInSimpleFileHandler(DiffGeneratorFactory diffGeneratorFactory)
        {
            if (diffGeneratorFactory == null)
            {
                throw new ArgumentNullException("diffGeneratorFactory");
            }

            // Both generators are looked up once per handler instance, by their keys.
            DefaultDiffGen = diffGeneratorFactory.GetDiffGenerator("default_gen");
            SkipDiffGen = diffGeneratorFactory.GetDiffGenerator("skip_gen");
        }

        /// <summary>
        /// The default generator: a changed file is sent whole.
        /// </summary>
        protected IDiffGenerator DefaultDiffGen { get; }

        /// <summary>
        /// The generator of files that are neither fingerprinted nor sent.
        /// </summary>
        protected IDiffGenerator SkipDiffGen { get; }

        /// <summary>
        /// Called for each file in both GetFingerprint and GetDiff. The same file should map to the
        /// same generator, or a fingerprint reaches a generator that did not make it.
        /// </summary>
        protected abstract IDiffGenerator GetDiffGeneratorByFile(ProjectFile file);

        public Fingerprint GetFingerprint(ProjectItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            return new AggregateFingerprint(item.GetFiles().Select(file => GetDiffGeneratorByFile(file).GetFingerprint(file)), item.RelativePath);
        }

        /// <summary>
        /// This is an iterator, so the null checks throw only when enumeration starts, not at the
        /// call.
        /// </summary>
        public IEnumerable<DiffCommand> GetDiff(Fingerprint other, ProjectItem item)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Holds this side's files not yet matched. ToDictionary throws if two files share a
            // RelativePath.
            var filesByPath = item.GetFiles().ToDictionary(file => file.RelativePath);

            // If the other side has no fingerprint for the item, the loop is skipped and every
            // file falls through to GetAll.
            if (!IsNoneFingerprint(other))
            {
                // Throws InvalidCastException if the other fingerprint is any type but
                // AggregateFingerprint.
                foreach (var fingerprint in (AggregateFingerprint)other)
                {
                    if (IsNoneFingerprint(fingerprint))
                    {
                        continue;
                    }

                    if (filesByPath.TryGetValue(fingerprint.RelativePath, out var file))
                    {
                        foreach (var command in GetDiffGeneratorByFile(file).GetDiff(fingerprint, file))
                        {
                            yield return command;
                        }

                        // Matched files are removed, so only files the other side lacks remain for
                        // the last loop. Example: other has a, b; here a, c → a diffed, b deleted,
                        // c sent whole.
                        filesByPath.Remove(fingerprint.RelativePath);
                    }
                    else
                    {
                        yield return CreateDeleteCommand(fingerprint.RelativePath);
                    }
                }
            }

            foreach (var file in filesByPath.Values)
            {
                foreach (var command in GetDiffGeneratorByFile(file).GetAll(file))
                {
                    yield return command;
                }
            }
        }
    }
}
