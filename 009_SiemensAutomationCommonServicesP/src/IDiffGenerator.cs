/*
 * Per-file contract: fingerprint a file, diff it against another fingerprint, or list its commands
 * with no fingerprint to compare.
 */
using System.Collections.Generic;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicImplements]
    public interface IDiffGenerator
    {
        Fingerprint GetFingerprint(ProjectFile file);

        IEnumerable<DiffCommand> GetDiff(Fingerprint other, ProjectFile file);

        IEnumerable<DiffCommand> GetAll(ProjectFile file);
    }
}
