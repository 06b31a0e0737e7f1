using System;
using System.Collections.Generic;
using Ninject;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Base class representing the file diff generator. Implements default file diff behaviour.
    /// </summary>
    [PublicImplements]
    public abstract class FileDiffGenerator
    {
        private StreamFactory m_StreamFactory;

        /// <summary>
        /// Gets the fingerprint of the file. 
        /// </summary>
        /// <param name="file">Project file.</param>
        /// <returns>Fingerprint</returns>
        public abstract Fingerprint GetFingerprint(ProjectFile file);

        protected abstract bool TryGetFingerprintAt(ProjectFile file, Fingerprint other, out Fingerprint fingerprint);

        [Inject]
        protected void SetStreamFactory(StreamFactory factory)
        {
            m_StreamFactory = factory;
        }

        protected StreamFactory GetStreamFactory()
        {
            return m_StreamFactory;
        }

        /// <summary>
        /// Gets the sequence of diff commands for whole file.
        /// </summary>
        /// <param name="file">Project file.</param>
        /// <returns>Sequence of diff commands.</returns>
        public IEnumerable<DiffCommand> GetAll(ProjectFile file)
        {           
            // The file is created, and so truncated, before any data is written.
            yield return new CreateFileDiffCommand(m_StreamFactory, file.RelativePath);

            foreach (var cmd in CreateWriteCommands(file, 0))
                yield return cmd;

            yield return new SetFileDateTimeDiffCommand(m_StreamFactory, file.RelativePath, file.LastWrite);
            yield return new CloseFileDiffCommand();
        }

        public IEnumerable<DiffCommand> GetDiff(Fingerprint other, ProjectFile file)
        {
            // Matching fingerprints mean the file is unchanged, so the diff is empty and no create
            // or open command is produced.
            if((GetFingerprint(file) as FileFingerprint).Equals(other))
                yield break;

            var startPosition = GetDeltaStartPosition(other as FileFingerprint, file);

            // Opening instead of creating keeps the existing prefix; the writes then resume at
            // startPosition.
            if (startPosition > 0)
                yield return new OpenFileDiffCommand(m_StreamFactory, file.RelativePath);
            else
                yield return new CreateFileDiffCommand(m_StreamFactory, file.RelativePath);

            foreach (var cmd in CreateWriteCommands(file, startPosition))
                yield return cmd;

            yield return new SetFileDateTimeDiffCommand(m_StreamFactory, file.RelativePath, file.LastWrite);
            yield return new CloseFileDiffCommand();
        }

        /// <summary>
        /// Lazy iterator: the source file stays open until enumeration finishes or the enumerator
        /// is disposed.
        /// </summary>
        private IEnumerable<DiffCommand> CreateWriteCommands(ProjectFile local, long position)
        {
            using(var diffStream = m_StreamFactory.OpenFileToRead(local.FullPath))
            {
                // The target length is set to the full local size before the data is written, so
                // leftover bytes from a longer old file are cut off.
                yield return new SetFileLengthDiffCommand(diffStream.Length);

                diffStream.Position = position;

                while(true)
                {
                    // A new buffer for each chunk is needed because every WriteDiffCommand keeps a
                    // reference to its array.
                    var data = new byte[m_StreamFactory.ReadWriteBufferSize];

                    var read = diffStream.Read(data, 0, data.Length);

                    if (read == 0)
                        break;

                    // The last chunk is trimmed so that no padding bytes are written past the end
                    // of the data.
                    if (read != data.Length)
                        Array.Resize(ref data, read);

                    yield return new WriteDiffCommand(data);
                }                
            }
        }

        private long GetDeltaStartPosition(FileFingerprint other, ProjectFile local)
        {
            // Null, None or unmatched fingerprints all fall back to 0, which means a full rewrite.
            if(other == null || other.Equals(Fingerprint.None))
                return 0;
            
            if (!TryGetFingerprintAt(local, other, out Fingerprint prefix))
                return 0;

            // is the prefix of the local file the same as the previously captured fingerprint (prefix of some other file)?
            if (!prefix.Equals(other))
                return 0;

            return other.Position; // start the delta where the prefixes end
        }
    }
}
