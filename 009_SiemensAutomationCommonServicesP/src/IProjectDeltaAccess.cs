/*
 * Looks up delta implementations by version number, exposing the newest one and the list of
 * versions on offer.
 */
using System.Collections.Generic;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [InternalUse]
    public interface IProjectDeltaAccess
    {
        int LatestVersion { get; }

        IReadOnlyList<int> SupportedVersions { get; }

        IProjectDelta GetLatest();

        IProjectDelta Get(int version);
    }
}
