/*
 * Generator that emits nothing. Every file gets Fingerprint.None, and both diff methods return an
 * empty sequence whatever their input.
 */
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [TypeKey("skip_gen")]
    class SkipFileDiffGenerator : IDiffGenerator
    {
        public Fingerprint GetFingerprint(ProjectFile file)
        {
            return Fingerprint.None;
        }

        public IEnumerable<DiffCommand> GetDiff(Fingerprint other, ProjectFile item)
        {
            // The other fingerprint is ignored, so even a changed file yields no commands.
            return Enumerable.Empty<DiffCommand>();
        }

        public IEnumerable<DiffCommand> GetAll(ProjectFile file)
        {
            return Enumerable.Empty<DiffCommand>();
        }
    }
}
