/*
 * Streams a project delta to a caller in compressed chunks. Start runs WriteDiffs on a background
 * task that writes into a BlockingStream, and the caller pulls chunks from the same stream with
 * GetChunk. TryEnd or End then wait for the writer task. The read buffer is reused for every
 * chunk, so GetChunk calls must not overlap. Cancel signals the token that is shared by the task
 * and the stream.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Multiuser.Server.Common.Logging;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

internal class DownloadJob : IDeltaJob
{
    private Task m_Task;
    private readonly byte[] m_ReadBuffer;
    private readonly ILog m_Log;
    private readonly BlockingStream m_Stream;
    private readonly CancellationTokenSource m_TokenSource;
    private readonly CompressionStrategy m_CompressionStrategy;

    /// <summary>
    /// chunkSize fixes the uncompressed size of each chunk, which is shorter only when the data
    /// ends. The timeout goes to the BlockingStream. A null log becomes NullLog.Instance, so later
    /// logging needs no null checks.
    /// </summary>
    public DownloadJob(int chunkSize, int timeout, ILog log, CompressionStrategy compressionStrategy)
    {
        m_TokenSource = new CancellationTokenSource();
        m_Stream = new BlockingStream(timeout, m_TokenSource.Token);
        m_ReadBuffer = new byte[chunkSize];
        m_Log = log ?? NullLog.Instance;
        m_CompressionStrategy = compressionStrategy;
    }

    /// <summary>
    /// Builds a job with no logging and with CompressionStrategy.NoCompression.
    /// </summary>
    public DownloadJob(int chunkSize, int timeout)
        : this(chunkSize, timeout, null, CompressionStrategy.NoCompression)
    {
        //empty
    }

    public void Start(IProjectDelta projectDelta, byte[] fingerprints, string path, Action<Task> continuation = null)
    {
        m_Task = Task.Factory.StartNew(() =>
        {
            using (var hashesStream = new MemoryStream(fingerprints))
            {
                // The position is captured first so that the logged size counts only the bytes
                // this WriteDiffs call writes.
                var streamPositionBefore = m_Stream.Position;
                var sw = Stopwatch.StartNew();
                // Per-step progress is collected only when debug logging is on; otherwise null is
                // passed.
                var detailedLog = m_Log.IsDebugEnabled ? new DetailedDownloadProgress(m_Log) : null;
                projectDelta.WriteDiffs(hashesStream, path, m_Stream, CancellationToken.None, detailedLog);
                sw.Stop();
                var elapsed = sw.Elapsed;
                var size = (ByteSize)(m_Stream.Position - streamPositionBefore);
                // Example: 10,485,760 bytes in 2 seconds gives a SizePerSecond of 5,242,880 bytes,
                // which is logged as 5.00 MB/s.
                var rate = size / elapsed;
                m_Log.Info("Downloading: Transfer finished, " +
                    $"{size} in {elapsed}, " +
                    $"{rate}.");
            }
            // This marks the end of the written data, and GetChunk treats a 0-byte Read as that
            // end. If WriteDiffs throws, this line is not reached and the task faults.
            m_Stream.Complete();
        }, m_TokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

        // With a continuation, m_Task becomes the continuation task, so TryEnd and End also wait
        // for the continuation.
        if (continuation != null)
        {
            m_Task = m_Task.ContinueWith(continuation);
        }
    }

    public byte[] GetChunk()
    {
        var index = 0;
        var count = m_ReadBuffer.Length;
        // Read may return fewer bytes than requested, so it repeats until the buffer is full or a
        // Read returns 0. Example: with chunk size 8, reads of 5 and then 3 give index 8; reads of
        // 5 and then 0 give index 5.
        while (count > 0)
        {
            var read = m_Stream.Read(m_ReadBuffer, index, count);
            if (read == 0)
            {
                break; // detect EOF
            }
            index += read;
            count -= read;
        }
        // Only the first index bytes are compressed. At the end of the data index can be 0, which
        // gives a chunk made from no input.
        var compressedChunk = m_CompressionStrategy.Compress(m_ReadBuffer, 0, index);
        m_Log.Debug($"Compressed {index} bytes to {compressedChunk.Length} bytes");
        return compressedChunk;
    }

    public bool TryEnd(TimeSpan timeout)
    {
        // If the writer is still running after the timeout, the stream stays open and false is
        // returned, so the call can be repeated. A job that was never started counts as ended. A
        // faulted task makes Wait throw an AggregateException.
        if (m_Task != null && !m_Task.Wait(timeout))
        {
            return false;
        }
        m_Stream.Complete();
        return true;
    }

    public void End()
    {
        //we expect an upload till the EOF
        m_Task?.Wait();
        // Blocks with no time limit, unlike TryEnd, and closes the stream instead of completing
        // it.
        m_Stream.Close();
    }

    public void Cancel()
    {
        // Cancelling before the task starts keeps it from running. The same token was handed to
        // the BlockingStream.
        m_TokenSource.Cancel();
    }

    public void Dispose()
    {
        // Disposes without waiting for the task, so End or TryEnd has to come first while the
        // writer may still use the stream.
        m_TokenSource.Dispose();
        m_Stream.Dispose();
    }

    /// <summary>
    /// Forwards WriteDiffs progress messages to the debug log with a "Downloading:" prefix.
    /// </summary>
    private sealed class DetailedDownloadProgress(ILog log) : IProgress<string>
    {
        private readonly ILog m_Log = log;

        public void Report(string value)
        {
            m_Log.Debug($"Downloading: {value}");
        }
    }
}
