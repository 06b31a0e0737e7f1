/*
 * One delta format version over a project folder: fingerprint the local tree, diff it against
 * another side's fingerprint list, apply received commands, and serialize both through Serializer.
 */
using System.Collections.Generic;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [InternalUse]
    public interface IProjectDelta
    {
        /// <summary>
        /// 16 bit (ushort) version number of this delta version
        /// </summary>
        int Version { get; }
        IProjectDeltaSerializer Serializer { get; }
        IEnumerable<Fingerprint> GetFingerprints(string projectRoot);
        IEnumerable<DiffCommand> GetDiffs(IEnumerable<Fingerprint> other, string projectRoot);
        IEnumerable<DeltaResult> ApplyDiffs(IEnumerable<DiffCommand> otherDiffs, string projectRoot);
    }
}
