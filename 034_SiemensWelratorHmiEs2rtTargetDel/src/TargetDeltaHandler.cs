/*
 * Chooses how each project file is diffed by its extension. The constructor fetches two generators
 * from the factory by key and keeps them. GetDiffGeneratorByFile returns the matching one for each
 * file.
 */
using System;
using System.Globalization;
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Welrator.Hmi.Es2rt.Target.Delta.Plugin
{
    [TypeKey("TargetDelta")]
    [DeltaHandlerPattern("IM\\HMI\\C\\")]
    [DeltaHandlerPattern("IM\\HMI\\S\\")]
    public class TargetDeltaHandler : DeltaPlugInSimpleFileHandler
    {
        private readonly IDiffGenerator m_IdxDiffGen;
        private readonly IDiffGenerator m_PlfDiffGen;

        public TargetDeltaHandler(DiffGeneratorFactory diffGeneratorFactory)
            : base(diffGeneratorFactory)
        {
            if (diffGeneratorFactory == null)
            {
                throw new ArgumentNullException("diffGeneratorFactory");
            }

            // Both generators are fetched once here and reused for every file.
            m_IdxDiffGen = diffGeneratorFactory.GetDiffGenerator("idx_gen");
            m_PlfDiffGen = diffGeneratorFactory.GetDiffGenerator("plf_gen");
        }

        protected override IDiffGenerator GetDiffGeneratorByFile(ProjectFile file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Lowercasing with the invariant culture lets ".IDX" match ".idx". Any other
            // extension, including an empty one, falls back to the inherited DefaultDiffGen.
            switch (file.Extension.ToLower(CultureInfo.InvariantCulture))
            {
                case ".idx":
                    return m_IdxDiffGen;
                case ".plf":
                    return m_PlfDiffGen;
                default:
                    return DefaultDiffGen;
            }
        }
    }
}
