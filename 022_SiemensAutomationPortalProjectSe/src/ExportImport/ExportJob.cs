/*
 * Streams a byte array to a reader in fixed-size chunks through a BlockingStream. Start writes the
 * whole array on a long-running background task and marks the stream complete when done, while the
 * consumer calls GetChunk repeatedly to pull up to chunkSize bytes at a time. Cancel signals the
 * token that was given to both the writer task and the stream. TryEnd and End wait for the writer,
 * and Dispose releases the token source and the stream.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

namespace Siemens.Automation.Portal.Project.Server.ExportImport
{
    internal class ExportJob : IDeltaJob
    {
        private Task m_Task;

        private readonly ILog m_Log;
        private readonly byte[] m_ReadBuffer;
        private readonly BlockingStream m_Stream;
        private readonly CancellationTokenSource m_TokenSource;

        public ExportJob(int chunkSize, int timeout, ILog log)
        {
            m_TokenSource = new CancellationTokenSource();
            // The stream gets the same token as the writer task, so Cancel reaches both; timeout
            // is passed on to the stream unchanged.
            m_Stream = new BlockingStream(timeout, m_TokenSource.Token);
            // This single buffer is reused by every GetChunk call, so its size sets the largest
            // chunk.
            m_ReadBuffer = new byte[chunkSize];
            m_Log = log;
        }

        public void Start(byte[] compressedStream)
        {
            m_Task = Task.Factory.StartNew(() =>
                {
                    // Recording the position before writing lets the log report only the bytes
                    // this call wrote.
                    var position = m_Stream.Position;
                    var stopWatch = Stopwatch.StartNew();
                    m_Stream.Write(compressedStream, 0, compressedStream.Length);
                    stopWatch.Stop();

                    var elapsed = stopWatch.Elapsed;
                    var writtenBytes = new ByteSize(m_Stream.Position - position);

                    // The division uses ByteSize's own operator with the elapsed TimeSpan, and the
                    // result is only logged.
                    var transferRate = writtenBytes / elapsed;

                    m_Log.Info("Exporting: Exporting finished, " + string.Format("{0} in {1}, ", writtenBytes, elapsed) + string.Format("{0}.", transferRate));

                    // The stream is marked complete only after the whole array has been written
                    // and the log entry made.
                    m_Stream.Complete();
                }, m_TokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public byte[] GetChunk()
        {
            var totalRead = 0;
            var remainedBufferSize = m_ReadBuffer.Length;

            // Reads until the buffer is full or Read returns 0. For example, with a 4096-byte
            // buffer, reads of 1000 and 3096 bytes fill it in two passes. A short or empty last
            // chunk is returned at its actual length.
            while (remainedBufferSize > 0)
            {
                var bytesRead = m_Stream.Read(m_ReadBuffer, totalRead, remainedBufferSize);
                if (bytesRead == 0)
                {
                    break;
                }

                totalRead += bytesRead;
                remainedBufferSize -= bytesRead;
            }

            // Only the totalRead bytes filled by this call are copied out, so bytes left from an
            // earlier chunk are not returned, and the returned array is separate from the reused
            // buffer.
            return Compress(m_ReadBuffer, 0, totalRead);
        }

        public bool TryEnd(TimeSpan timeout)
        {
            // A job that was never started counts as ended at once; otherwise it ends only if the
            // writer finishes within timeout, and a false result leaves the stream open.
            if (m_Task == null || m_Task.Wait(timeout))
            {
                m_Stream.Complete();
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            m_TokenSource.Dispose();
            m_Stream.Dispose();
        }

        public void End()
        {
            if (m_Task != null)
            {
                // Blocks with no time limit until the writer task finishes.
                m_Task.Wait();
            }

            m_Stream.Close();
        }

        public void Cancel()
        {
            m_TokenSource.Cancel();
        }

        private byte[] Compress(byte[] uncompressedBytes, int offset, int count)
        {
            // Copies count bytes into a new array through a MemoryStream sized to count.
            var memoryStream = new MemoryStream(count);

            memoryStream.Write(uncompressedBytes, offset, count);
            return memoryStream.ToArray();
        }
    }
}
