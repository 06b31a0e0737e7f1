/*
 * Handler that leaves matching paths out of the delta: it returns Fingerprint.None as the
 * fingerprint and an empty diff. Both calls delegate to its own SkipFileDiffGenerator. The
 * DeltaHandlerPattern attributes attach path patterns to this handler's type key.
 */
using System.Collections.Generic;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [TypeKey("SkipHandler")]
    [DeltaHandlerPattern("tmp\\")]
    [DeltaHandlerPattern(".mu\\")]
    [DeltaHandlerPattern(".mudb\\")]
    class SkipDeltaHandler : IItemDeltaHandler
    {
        private readonly SkipFileDiffGenerator m_SkipFileDiffGenerator;

        public SkipDeltaHandler()
        {
            // Created directly rather than resolved from the kernel; the generator has no state or
            // injected dependencies.
            m_SkipFileDiffGenerator = new SkipFileDiffGenerator();
        }

        /// <inheritdoc cref="IItemDeltaHandler.GetFingerprint"/>
        /// <returns>Fingerprint.None</returns>
        public Fingerprint GetFingerprint(ProjectItem item)
        {
            return m_SkipFileDiffGenerator.GetFingerprint(item);
        }

        /// <inheritdoc cref="IItemDeltaHandler.GetDiff"/>
        /// <returns>Empty sequence.</returns>
        public IEnumerable<DiffCommand> GetDiff(Fingerprint other, ProjectItem item)
        {
            return m_SkipFileDiffGenerator.GetDiff(other, item);
        }
    }
}
