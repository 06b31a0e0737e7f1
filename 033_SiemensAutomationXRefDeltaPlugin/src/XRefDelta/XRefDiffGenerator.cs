/*
 * Configures its chunked-hash base generator with a chunk size of 4096 and adds no behavior of its
 * own.
 */
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Automation.XRef.Delta.Plugin.XRefDelta
{
    [TypeKey("xrefdb_gen")]
    internal class XRefDiffGenerator : ChunkedHashFileDiffGenerator, IDiffGenerator
    {
        private const int c_ChunkSize = 4096;

        public XRefDiffGenerator() : base(c_ChunkSize) { }
    }       
}
