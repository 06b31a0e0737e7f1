using System;
using System.Collections.Generic;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Handles the default file generation and command creation from/to fingerprints.
    /// </summary>
    [TypeKey("default_hnd")]
    class DefaultDeltaHandler : ItemDeltaHandlerBase, IItemDeltaHandler
    {
        private readonly IDiffGenerator m_FileDiffGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultDeltaHandler"/> class.
        /// </summary>
        /// <param name="diffGeneratorFactory">The diff generator factory.</param>
        public DefaultDeltaHandler(DiffGeneratorFactory diffGeneratorFactory)
        {
            // A key the kernel cannot resolve falls back to the default generator inside the
            // factory, so this field is never null.
            m_FileDiffGenerator = diffGeneratorFactory.GetDiffGenerator("default_gen");
        }

        /// <summary>
        /// Gets fingerprint.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <returns>Fingerprint.</returns>
        /// <exception cref="System.ArgumentNullException">item</exception>
        /// <exception cref="System.InvalidOperationException">Default delta handler applies only to files.</exception>
        public Fingerprint GetFingerprint(ProjectItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // Only files are handled; folder items are rejected before they reach the file
            // generator.
            if (!item.IsFile)
                throw new InvalidOperationException("Default delta handler applies only to files.");

            return m_FileDiffGenerator.GetFingerprint(item);
        }

        /// <summary>
        /// Gets diff fingerprint and file.
        /// </summary>
        /// <param name="other">Fingerprint representing the "other" version of the file.</param>
        /// <param name="item">File.</param>
        /// <returns>Sequence of diff commands.</returns>
        /// <exception cref="System.ArgumentNullException">other or item</exception>
        /// <exception cref="System.InvalidOperationException">Default delta handler applies only to files.</exception>
        public IEnumerable<DiffCommand> GetDiff(Fingerprint other, ProjectItem item)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            if (item == null)
                throw new ArgumentNullException("item");

            if (!item.IsFile)
                throw new InvalidOperationException("Default delta handler applies only to files.");

            // A None fingerprint means there is no earlier version, so the whole file is emitted:
            // create, set length, writes, date, close.
            if(IsNoneFingerprint(other))
                return m_FileDiffGenerator.GetAll(item);

            // Any other fingerprint must be a FileFingerprint, otherwise this cast throws
            // InvalidCastException.
            var fileFingerprint = (FileFingerprint)other;
            return m_FileDiffGenerator.GetDiff(fileFingerprint, item);
        }
    }
}
