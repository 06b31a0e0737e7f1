using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// <para>
    /// Serialization format
    /// </para>
    /// <list type="table">
    /// <item>
    ///         <term>typeKey (string)</term>
    ///         <description></description>
    /// </item>
    /// <item>
    ///         <term>SerializableObject props (various)</term>
    ///         <description>see implementations</description>
    /// </item>
    /// </list>
    /// </summary>
    [InternalUse]
    public interface IProjectDeltaSerializer
    {
        /// <summary>
        /// Reads lazily until the end marker; the stream has to stay open while enumerating.
        /// </summary>
        IEnumerable<Fingerprint> ReadFingerprints(Stream sourceStream);

        IEnumerable<DiffCommand> ReadDiffs(Stream sourceStream);

        void WriteFingerprints(IEnumerable<Fingerprint> fingerprints, Stream targetStream, IProgress<string> progress = null);

        /// <summary>
        /// Cancellation stops the write without the end marker, so the reader sees an interrupted
        /// stream.
        /// </summary>
        void WriteDiffs(IEnumerable<DiffCommand> diffs, Stream targetStream, CancellationToken token = default(CancellationToken), IProgress<string> progress = null);
    }
}
