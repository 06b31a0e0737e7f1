/*
 * Collects an imported database in memory: Start opens a stream, each PutChunk decompresses a
 * chunk and appends it in arrival order, and End hands the whole stream to the database file
 * access and disposes it, while Cancel disposes it without writing. Start must come first, since
 * the stream is null until then.
 */
using System;
using System.IO;
using System.Threading;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

namespace Siemens.Automation.Portal.Project.Server.Workspace
{
    internal sealed class ImportJob : IDeltaJob, IDisposable
    {
        private MemoryStream m_Stream;
        private readonly CancellationTokenSource m_TokenSource;
        private readonly CompressionStrategy m_CompressionStrategy;
        private readonly IDatabaseFileAccess m_DatabaseFileAccess;

        public ImportJob(CompressionStrategy compressionStrategy, IDatabaseFileAccess databaseFileAccess)
        {
            if (compressionStrategy == null)
            {
                throw new ArgumentNullException(nameof(compressionStrategy));
            }
            m_CompressionStrategy = compressionStrategy;
            m_TokenSource = new CancellationTokenSource();
            m_DatabaseFileAccess = databaseFileAccess;
        }

        public void Start()
        {
            m_Stream = new MemoryStream();
        }

        public void PutChunk(byte[] buffer)
        {
            buffer = m_CompressionStrategy.Decompress(buffer);
            m_Stream.Write(buffer, 0, buffer.Length);
        }

        public void End()
        {
            // The stream is passed with its position after the last written byte.
            m_DatabaseFileAccess.PutDatabaseFiles(m_Stream);
            m_Stream.Dispose();
        }

        public void Cancel()
        {
            m_TokenSource.Cancel();
            m_Stream.Dispose();
        }

        public void Dispose()
        {
            // Disposing a MemoryStream again after End or Cancel is harmless.
            m_TokenSource.Dispose();
            m_Stream.Dispose();
        }
    }
}
