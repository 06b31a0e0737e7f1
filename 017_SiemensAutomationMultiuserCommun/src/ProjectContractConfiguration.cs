/*
 * Holds the set of project contract versions one side supports and negotiates against another
 * side's versions by picking the highest one both contain. The versions are kept in a hash set, so
 * duplicates collapse and order does not matter. Equality compares set contents, and the hash code
 * XORs the versions, so equal sets always hash equally.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Communication.Common
{
    public sealed class ProjectContractConfiguration : IEquatable<ProjectContractConfiguration>
    {
        private readonly HashSet<int> m_SupportedVersions;
        public IReadOnlyCollection<int> SupportedVersions => this.m_SupportedVersions;

        /// <summary>
        /// Shared instance that supports exactly the V14, V15 and V30 contract versions.
        /// </summary>
        public static readonly ProjectContractConfiguration Default = new ProjectContractConfiguration(ProjectContractVersion.V14, ProjectContractVersion.V15, ProjectContractVersion.V30);
        public ProjectContractConfiguration(params int[] supportedContractVersions)
        {
            if (supportedContractVersions == null)
            {
                throw new ArgumentNullException(nameof(supportedContractVersions));
            }

            // Rejecting an empty list keeps the set non-empty, which GetHashCode depends on when
            // it reads ordered[0].
            if (supportedContractVersions.Length == 0)
            {
                throw new ArgumentException($"Argument is empty collection", nameof(supportedContractVersions));
            }

            this.m_SupportedVersions = new HashSet<int>(supportedContractVersions);
        }

        public bool IsSupported(int projectContractVersion)
        {
            return this.m_SupportedVersions.Contains(projectContractVersion);
        }

        public int? GetHighestCommonVersion(IEnumerable<int> versions)
        {
            // With supported {1, 2, 5} and versions [2, 5, 7], the intersection is {2, 5} and the
            // result is 5. With no overlap the result is null. A null versions argument makes
            // Intersect throw ArgumentNullException.
            var intersect = this.m_SupportedVersions.Intersect(versions).ToArray();
            return intersect.Any() ? (int?)intersect.Max() : null;
        }

        public override bool Equals(object obj) => this.Equals(obj as ProjectContractConfiguration);

        public bool Equals(ProjectContractConfiguration other)
        {
            return other != null && this.m_SupportedVersions.SetEquals(other.m_SupportedVersions);
        }

        public override int GetHashCode()
        {
            var ordered = this.m_SupportedVersions.OrderBy(x => x).ToArray();
            // Safe to index because the constructor never leaves the set empty. XOR does not
            // depend on order, so {1, 2} and {2, 1} both hash to 3.
            var hashCode = ordered[0];

            for (int i = 1; i < ordered.Length; i++)
            {
                hashCode ^= ordered[i];
            }

            return hashCode;
        }
    }
}
