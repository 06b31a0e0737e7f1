/*
 * Chooses a diff generator for each project file matched by the XRef\ handler pattern: files with
 * a .db extension get the base's default generator, and every other file gets its skip generator.
 */
using System;
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Automation.XRef.Delta.Plugin.XRefDelta
{
    [TypeKey("XRefDbHandler")]
    [DeltaHandlerPattern(@"XRef\")]
    public class XRefDataDeltaHandler : DeltaPlugInSimpleFileHandler
    {
        public XRefDataDeltaHandler(DiffGeneratorFactory diffGeneratorFactory) : base(diffGeneratorFactory)
        { }

        protected override IDiffGenerator GetDiffGeneratorByFile(ProjectFile file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            // Lowercasing lets .DB or .Db match as well.
            string ext = file.Extension.ToLowerInvariant();
            if (ext == ".db")
                return DefaultDiffGen;
            else
                return SkipDiffGen;
        }
    }
}
