using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Thrown when a project delta version is asked for that this side does not support.
    /// </summary>
    [PublicUse]
    public class UnsupportedProjectDeltaVersionException : ProjectDeltaException
    {
        public UnsupportedProjectDeltaVersionException(int version, IEnumerable<int> supportedVersions)
            : base($"Project delta version [{version}] is not supported. Supported versions: [{string.Join(", ", supportedVersions)}].")
        {
            Version = version;
            SupportedVersions = supportedVersions.ToList();
        }

        /// <summary>
        /// The version asked for.
        /// </summary>
        public int Version { get; }

        /// <summary>
        /// The versions this side supports.
        /// </summary>
        public IReadOnlyList<int> SupportedVersions { get; }
    }
}
