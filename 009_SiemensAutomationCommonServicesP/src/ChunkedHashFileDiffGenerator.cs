/*
 * Builds chunked SHA-256 fingerprints of project files so two sides can tell whether one file's
 * leading bytes match the other's. GetFingerprint hashes the whole local file, while
 * TryGetFingerprintAt hashes only as many leading bytes as the other fingerprint's Position,
 * provided the local file is that long. Both open the file through the stream factory and share
 * CreateFingerprint, which rewinds the stream and hashes it in fixed-size chunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Fingerprints a file by the SHA-256 hashes of its chunks. When the other side's file is a
    /// prefix of the local file (its chunks hash alike), only the rest is sent.
    /// </summary>
    [PublicImplements]
    public class ChunkedHashFileDiffGenerator : FileDiffGenerator
    {
        /// <summary>
        /// Chunk boundaries follow this size, so hash lists made with different sizes do not line
        /// up chunk by chunk.
        /// </summary>
        private readonly int m_ChunkSize;

        public ChunkedHashFileDiffGenerator(int chunkSize)
        {
            // Zero would keep the chunk loop from ever advancing, and a negative size could not
            // allocate the buffer.
            if (chunkSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(chunkSize));
            }

            m_ChunkSize = chunkSize;
        }

        public override Fingerprint GetFingerprint(ProjectFile file)
        {
            if (file == null) throw new ArgumentNullException("file");

            using (var stream = GetStreamFactory().OpenFileToRead(file.FullPath))
            {
                return CreateFingerprint(file, stream, stream.Length, stream.Length, file.LastWrite);
            }
        }

        protected override bool TryGetFingerprintAt(ProjectFile file, Fingerprint other, out Fingerprint fingerprint)
        {
            if (file == null) throw new ArgumentNullException("file");
            var otherFingerprint = other as FileFingerprint;
            if (otherFingerprint == null) throw new ArgumentException("The given Fingerprint is not a FileFingerprint!", "other");

            using (var stream = GetStreamFactory().OpenFileToRead(file.FullPath))
            {
                // A local file shorter than the other's Position cannot hold that prefix, so no
                // fingerprint is made.
                if (stream.Length < otherFingerprint.Position)
                {
                    fingerprint = null;
                    return false;
                }

                // The prefix takes the other side's size and time, so that it equals the other
                // fingerprint exactly when the hashed data are the same.
                fingerprint = CreateFingerprint(file, stream, otherFingerprint.Position, otherFingerprint.FileSize, otherFingerprint.FileLastWrite);
                return true;
            }
        }

        private ChunkedHashFileFingerprint CreateFingerprint(ProjectFile file, Stream stream, long length, long fileSize, DateTime lastWrite)
        {
            var hashes = new List<byte[]>();
            var buffer = new byte[m_ChunkSize];
            // Rewinds so hashing starts at the first byte whatever the stream's current position.
            stream.Position = 0;

            using (var sha = SHA256.Create())
            {
                for (long done = 0; done < length;)
                {
                    // Full chunks except possibly the last. Example: chunk size 4096 and length
                    // 10000 give chunks of 4096, 4096 and 1808 bytes, so three hashes.
                    var count = (int)Math.Min(m_ChunkSize, length - done);
                    var read = 0;
                    while (read < count)
                    {
                        // Read may return fewer bytes than asked, so it repeats until the chunk is
                        // full; zero means the stream ended before length, for instance when the
                        // file shrank after its length was taken.
                        var n = stream.Read(buffer, read, count - read);
                        if (n == 0) throw new EndOfStreamException();
                        read += n;
                    }

                    hashes.Add(sha.ComputeHash(buffer, 0, count));
                    done += count;
                }
            }

            // Position records how many bytes were hashed, and TryGetFingerprintAt takes it from
            // the other fingerprint as the prefix length.
            return new ChunkedHashFileFingerprint
            {
                RelativePath = file.RelativePath,
                FileSize = fileSize,
                FileLastWrite = lastWrite,
                Position = length,
                Hashes = hashes,
            };
        }
    }
}
