/*
 * Per-item contract: compute an item's fingerprint, or the diff commands between another
 * fingerprint and the item.
 */
using System.Collections.Generic;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicImplements]
    public interface IItemDeltaHandler
    {
        Fingerprint GetFingerprint(ProjectItem item);

        IEnumerable<DiffCommand> GetDiff(Fingerprint other, ProjectItem item);
    }
}
