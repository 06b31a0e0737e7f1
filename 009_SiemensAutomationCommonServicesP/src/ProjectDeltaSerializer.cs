/*
 * A thin adapter that passes streams to StreamSerializer and casts what it reads to the expected
 * type. Cast is deferred, so nothing is read until the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Reads and writes fingerprints and diff commands in the typeKey-prefixed format of the
    /// <see cref="StreamSerializer"/>.
    /// </summary>
    internal class ProjectDeltaSerializer : IProjectDeltaSerializer
    {
        private readonly StreamSerializer m_StreamSerializer;

        public ProjectDeltaSerializer(StreamSerializer streamSerializer)
        {
            m_StreamSerializer = streamSerializer;
        }

        public IEnumerable<Fingerprint> ReadFingerprints(Stream sourceStream)
        {
            // A read object that is not a Fingerprint throws InvalidCastException at that element
            // during enumeration, after earlier elements were already yielded.
            return m_StreamSerializer.Read(sourceStream).Cast<Fingerprint>();
        }

        public IEnumerable<DiffCommand> ReadDiffs(Stream sourceStream)
        {
            return m_StreamSerializer.Read(sourceStream).Cast<DiffCommand>();
        }

        public void WriteFingerprints(IEnumerable<Fingerprint> fingerprints, Stream targetStream, IProgress<string> progress = null)
        {
            // Passes CancellationToken.None, so writing fingerprints cannot be cancelled; only
            // WriteDiffs takes a token.
            m_StreamSerializer.Write(targetStream, fingerprints, CancellationToken.None, progress);
        }

        public void WriteDiffs(IEnumerable<DiffCommand> diffs, Stream targetStream, CancellationToken token = default(CancellationToken), IProgress<string> progress = null)
        {
            m_StreamSerializer.Write(targetStream, diffs, token, progress);
        }
    }
}
