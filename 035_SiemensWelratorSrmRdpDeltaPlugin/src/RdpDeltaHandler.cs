using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Welrator.Srm.Rdp.Delta.Plugin
{
    [TypeKey("RdpDeltaHandler")]
    [DeltaHandlerPattern(@"IM\HMI\R\")]
    class RdpDeltaHandler : ItemDeltaHandlerBase, IItemDeltaHandler
    {
        private readonly IDiffGenerator m_DefaultFileDiffGenerator;
        private readonly IDiffGenerator m_SkipDiffGenerator;

        readonly Dictionary<string, IDiffGenerator> m_fileDiffGenerators;
        readonly Dictionary<string, IDiffGenerator> m_directoryDiffGenerators;

        /// <summary>
        /// Both maps hold skip rules only; any file matching neither gets the default generator.
        /// </summary>
        public RdpDeltaHandler(DiffGeneratorFactory diffGeneratorFactory) : base()
        {
            m_DefaultFileDiffGenerator = diffGeneratorFactory.GetDiffGenerator("default_gen");
            m_SkipDiffGenerator = diffGeneratorFactory.GetDiffGenerator("skip_gen");

            m_fileDiffGenerators = new Dictionary<string, IDiffGenerator>(8);

            m_fileDiffGenerators.Add("Alg.mdf", m_SkipDiffGenerator);
            m_fileDiffGenerators.Add("Alg.ldf", m_SkipDiffGenerator);
            m_fileDiffGenerators.Add("Tlg.mdf", m_SkipDiffGenerator);
            m_fileDiffGenerators.Add("Tlg.ldf", m_SkipDiffGenerator);

            m_fileDiffGenerators.Add(".gd", m_SkipDiffGenerator);
            m_fileDiffGenerators.Add(".lck", m_SkipDiffGenerator);
            m_fileDiffGenerators.Add("Deltaloader.cfg", m_SkipDiffGenerator);
            m_fileDiffGenerators.Add("UALogFile.txt", m_SkipDiffGenerator);

            m_directoryDiffGenerators = new Dictionary<string, IDiffGenerator>(6);

            // Deleted separately in GetDiff whenever files below a sibling "D" folder change,
            // since it is skipped here.
            m_directoryDiffGenerators.Add("B", m_SkipDiffGenerator);
            m_directoryDiffGenerators.Add("AdditionalFiles", m_SkipDiffGenerator);
            m_directoryDiffGenerators.Add("TEXTBIB", m_SkipDiffGenerator);
            m_directoryDiffGenerators.Add("CommonArchiving", m_SkipDiffGenerator);
            m_directoryDiffGenerators.Add("UA", m_SkipDiffGenerator);
            m_directoryDiffGenerators.Add("TRG", m_SkipDiffGenerator);
        }

        public Fingerprint GetFingerprint(ProjectItem targetItem)
        {
            if (targetItem == null)
            {
                throw new ArgumentNullException("targetItem");
            }

            if(targetItem.IsFolder == false)
            {
                throw new InvalidOperationException("This handler applies only to folder.");
            }

            // The relative path is the folder's; the aggregate holds one fingerprint per file, each
            // from the generator chosen for that file.
            return new AggregateFingerprint(targetItem.GetFiles().Select(file => GetDiffGeneratorByFile(file).GetFingerprint(file)), targetItem.RelativePath);
        }

        public IEnumerable<DiffCommand> GetDiff(Fingerprint targetFingerPrint, ProjectItem sourceItem)
        {
            if (targetFingerPrint == null)
            {
                throw new ArgumentNullException("targetFingerPrint");
            }
            if (sourceItem == null)
            {
                throw new ArgumentNullException("sourceItem");
            }
            if (sourceItem.IsFolder == false)
            {
                throw new InvalidOperationException("This handler applies only to folder.");
            }

            // ToDictionary throws on duplicate relative paths; this dictionary is also emptied by
            // TryGetDiffCommands as target entries are matched.
            var sourceFilesByPath = sourceItem.GetFiles().ToDictionary(file => file.RelativePath);
            var targetModificationsByPath = new List<string>();

            // Must run before the creation loop, because it removes every path already present in
            // the target from sourceFilesByPath.
            foreach(var command in TryGetDiffCommands(targetFingerPrint, sourceFilesByPath, targetModificationsByPath))
            {
                yield return command;
            }

            // Only source files with no counterpart in the target fingerprint are left here.
            foreach(var fileToCreate in sourceFilesByPath.Values)
            {
                var isDiffCommandForTargetModificationCreated = false;

                foreach(var diffCommand in GetDiffGeneratorByFile(fileToCreate).GetAll(fileToCreate))
                {
                    isDiffCommandForTargetModificationCreated = true;

                    yield return diffCommand;
                }

                // A path counts as a target modification only if its generator produced at least
                // one command, so skipped files never trigger a "B" deletion.
                if(isDiffCommandForTargetModificationCreated)
                {
                    targetModificationsByPath.Add(fileToCreate.RelativePath);
                }
            }

            // Ensures one delete of "B" per distinct parent of a "D" folder, even when many files
            // below it changed.
            var handledRelativePathsToDirectoryOfDFolders = new List<string>();

            foreach(var relativPath in targetModificationsByPath)
            {
                // Paths with no "D" segment produce no delete command.
                if (TryGetRelativePathToDirectoryOfDFolder(relativPath, out string relativePathToDirectoryOfDFolder)
                    && handledRelativePathsToDirectoryOfDFolders.Contains(relativePathToDirectoryOfDFolder) == false)
                {
                    handledRelativePathsToDirectoryOfDFolders.Add(relativePathToDirectoryOfDFolder);

                    /* The handler is for a specific folder only. A Windows update can delete (or even modiefie)
                     * files and folder which cannot be updated. If the target update does change a folder below
                     * the folder the handler is assigned too, we delete it (if it is not to be updated or deleted
                     * by another handler first and the corresponding handler then fails. Here we delete the folder
                     * B next to your D folder (if we have altered the folder structure) because it will not be
                     * backupped by any other handler. If we do not delete it, it will fail (because it does not exist).
                    */

                    // Remove directory B one step above D
                    yield return CreateDeleteCommand(Path.Combine(relativePathToDirectoryOfDFolder, "B"));
                }
            }
        }

        private IDiffGenerator GetDiffGeneratorByFile(ProjectFile file)
        {
            // Directory rules win over file rules: a file anywhere below a skipped folder such as
            // "B" or "UA" is skipped, whatever its name. The match is on any directory segment,
            // case-insensitive.
            var diffGenerator = m_directoryDiffGenerators.FirstOrDefault(x => GetDirectories(file.RelativePath).Contains(x.Key, StringComparer.OrdinalIgnoreCase)).Value;

            if (diffGenerator != null)
            {
                return diffGenerator;
            }

            // Matches by suffix on the full path, so ".gd" catches every file ending in ".gd", and
            // "Alg.mdf" also matches names such as "XAlg.mdf".
            diffGenerator = m_fileDiffGenerators.FirstOrDefault(x => file.FullPath.EndsWith(x.Key, StringComparison.OrdinalIgnoreCase)).Value;

            return diffGenerator != null ? diffGenerator : m_DefaultFileDiffGenerator;
        }

        private IEnumerable<DiffCommand> TryGetDiffCommands(Fingerprint targetFingerPrint, IDictionary<string, ProjectFile> sourceFilesByPath, IList<string> targetModificationsByPath)
        {
            // A none-fingerprint target means nothing exists yet, so every source file is left for
            // the creation loop in GetDiff.
            if (IsNoneFingerprint(targetFingerPrint))
            {
                yield break;
            }

            foreach (var fingerprint in ((AggregateFingerprint)targetFingerPrint).GetFingerprints())
            {
                if (IsNoneFingerprint(fingerprint))
                {
                    continue;
                }

                var isDiffCommandForTargetModificationCreated = false;

                // Target file no longer in the source is deleted and still counts as a
                // modification.
                if (sourceFilesByPath.TryGetValue(fingerprint.RelativePath, out ProjectFile localFile) == false)
                {
                    isDiffCommandForTargetModificationCreated = true;

                    yield return CreateDeleteCommand(fingerprint.RelativePath);
                }
                else
                {
                    foreach (var diffCommand in GetDiffGeneratorByFile(localFile).GetDiff(fingerprint, localFile))
                    {
                        isDiffCommandForTargetModificationCreated = true;

                        yield return diffCommand;
                    }
                }

                // Removing the matched source file here is what keeps GetDiff from treating it as
                // a new file in its second loop; only files absent from the target remain
                // afterwards.
                sourceFilesByPath.Remove(fingerprint.RelativePath);

                if (isDiffCommandForTargetModificationCreated)
                {
                    targetModificationsByPath.Add(fingerprint.RelativePath);
                }
            }
        }

        private bool TryGetRelativePathToDirectoryOfDFolder(string relativePath, out string relativePathToDirectoryOfDFolder)
        {
            relativePathToDirectoryOfDFolder = null;

            IList<string> directoryNames = new List<string>();
            
            foreach(var directoryName in GetDirectories(relativePath))
            {
                /* If we find directory "D", the parent folder is the folder in which we create backup
                 * and delete files.
                 */
                if(string.Equals(directoryName, "D", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the segments before the first "D" are joined; for "X\D\f.txt" this
                    // gives "X", and for "D\f.txt" it gives an empty string, so the delete targets
                    // "B" at the handler root.
                    relativePathToDirectoryOfDFolder = Path.Combine(directoryNames.ToArray());

                    return true;
                }

                directoryNames.Add(directoryName);
            }
            
            return false;
        }

        private static string[] GetDirectories(string filePath)
        {
            // Remove the file and the last directory separator from the path
            string directories = filePath.Substring(0, filePath.LastIndexOf(Path.DirectorySeparatorChar));

            // Extract the directory names from the path
            string[] directoryNames = directories.Split(Path.DirectorySeparatorChar);

            return directoryNames;
        }
    }
}
