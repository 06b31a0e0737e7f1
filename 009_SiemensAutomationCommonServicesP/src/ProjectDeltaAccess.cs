using System.Collections.Generic;
using System.Linq;
using Ninject;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Hands out the project delta of a protocol version. Its kernel must have loaded the
    /// <see cref="ProjectDeltaModule"/>.
    /// </summary>
    [InternalUse]
    public class ProjectDeltaAccess : IProjectDeltaAccess
    {
        /// <summary>
        /// This build writes and reads one wire format.
        /// </summary>
        private static readonly int[] s_SupportedVersions = { 1 };

        private readonly IKernel m_Kernel;

        public ProjectDeltaAccess(IKernel kernel)
        {
            m_Kernel = kernel;
        }

        public int LatestVersion => s_SupportedVersions.Max();

        public IReadOnlyList<int> SupportedVersions => s_SupportedVersions;

        public IProjectDelta GetLatest()
        {
            return Get(LatestVersion);
        }

        /// <exception cref="UnsupportedProjectDeltaVersionException">The version is not one of <see cref="SupportedVersions"/>.</exception>
        public IProjectDelta Get(int version)
        {
            if (!s_SupportedVersions.Contains(version))
            {
                throw new UnsupportedProjectDeltaVersionException(version, s_SupportedVersions);
            }

            var projectDelta = m_Kernel.Get<ProjectDelta>();
            projectDelta.Version = version;
            return projectDelta;
        }
    }
}
