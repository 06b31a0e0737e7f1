using System;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Generator representing the heuristic default aimed for projects and files.
    /// </summary>
    [TypeKey("default_gen")]
    class DefaultFileDiffGenerator : FileDiffGenerator, IDiffGenerator
    {
        /// <summary>
        /// Gets the fingerprint of the specified project file.
        /// </summary>
        /// <param name="file">Project file.</param>
        /// <returns>Fingerprint.</returns>
        /// <exception cref="System.ArgumentNullException">file</exception>
        public override Fingerprint GetFingerprint(ProjectFile file)
        {
            if (file == null) throw new ArgumentNullException("file");

            return new DefaultFingerprint
            {
                RelativePath = file.RelativePath,
                FileSize = file.FileSize,
                FileLastWrite = file.LastWrite,
                Position = 0,
            };
        }
        
        /// <summary>
        /// This generator never reports a prefix match, so every changed file is recreated from
        /// position 0.
        /// </summary>
        protected override bool TryGetFingerprintAt(ProjectFile file, Fingerprint other, out Fingerprint fingerprint)
        {
            fingerprint = null;
            return false;
        }
    }
}
