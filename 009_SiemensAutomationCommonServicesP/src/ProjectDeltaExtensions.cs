using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// The stream forms of the project delta jobs, in the project delta's own wire format.
    /// </summary>
    [PublicUse]
    public static class ProjectDeltaExtensions
    {
        /// <summary>
        /// Writes the fingerprints of the project into the stream.
        /// </summary>
        public static void WriteFingerprints(this IProjectDelta projectDelta, string projectRoot, Stream targetStream)
        {
            projectDelta.Serializer.WriteFingerprints(projectDelta.GetFingerprints(projectRoot), targetStream);
        }

        /// <summary>
        /// Reads the other side's fingerprints from a stream and writes the diffs that turn the
        /// other side into this project into the target stream.
        /// </summary>
        public static void WriteDiffs(this IProjectDelta projectDelta, Stream fingerprintStream, string projectRoot, Stream targetStream, CancellationToken token = default(CancellationToken), IProgress<string> progress = null)
        {
            var fingerprints = projectDelta.Serializer.ReadFingerprints(fingerprintStream);
            projectDelta.Serializer.WriteDiffs(projectDelta.GetDiffs(fingerprints, projectRoot), targetStream, token, progress);
        }

        /// <summary>
        /// Applies the diffs read from the stream to the project; lazy like
        /// <see cref="IProjectDelta.ApplyDiffs"/>.
        /// </summary>
        public static IEnumerable<DeltaResult> ApplyDiffs(this IProjectDelta projectDelta, Stream sourceStream, string projectRoot)
        {
            return projectDelta.ApplyDiffs(projectDelta.Serializer.ReadDiffs(sourceStream), projectRoot);
        }

        /// <summary>
        /// Makes the target project equal to the source project.
        /// </summary>
        public static void Sync(this IProjectDelta projectDelta, string sourceRoot, string targetRoot)
        {
            // The target is read completely before it is changed.
            var targetFingerprints = projectDelta.GetFingerprints(targetRoot).ToList();
            foreach (var result in projectDelta.ApplyDiffs(projectDelta.GetDiffs(targetFingerprints, sourceRoot), targetRoot))
            {
            }
        }
    }
}
