/*
 * Receives a project delta in compressed chunks and applies it to a folder. PutChunk decompresses
 * each chunk and writes it into a BlockingStream. The task begun by Start reads the same stream
 * through ApplyDiffs and logs each result with the bytes consumed for it. TryEnd and End complete
 * the stream before they wait, so ApplyDiffs sees the end of its input. Cancel signals the token
 * shared by the task and the stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Portal.Project.Server.PerformanceMonitoring;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

internal sealed class UploadJob : IDeltaJob
{
    private Task m_Task;
    private readonly ILog m_Log;
    private readonly IProjectPerfmon m_Perfmon;
    private readonly BlockingStream m_Stream;
    private readonly CancellationTokenSource m_TokenSource;
    private readonly CompressionStrategy m_CompressionStrategy;

    /// <summary>
    /// Unlike the download job, all three dependencies are required, and a null one throws
    /// ArgumentNullException.
    /// </summary>
    public UploadJob(int timeout, ILog log, IProjectPerfmon perfmon, CompressionStrategy compressionStrategy)
    {
        m_Log = log ?? throw new ArgumentNullException(nameof(log));
        m_Perfmon = perfmon ?? throw new ArgumentNullException(nameof(perfmon));
        m_CompressionStrategy = compressionStrategy ?? throw new ArgumentNullException(nameof(compressionStrategy));
        m_TokenSource = new CancellationTokenSource();
        m_Stream = new BlockingStream(timeout, m_TokenSource.Token);
    }

    public void Start(IProjectDelta projectDelta, string path, Action<Task> continuation = null)
    {
        m_Task = Task.Factory.StartNew(() =>
        {
            IEnumerable<DeltaResult> result = projectDelta.ApplyDiffs(m_Stream, path);
            long streamPositionBefore = m_Stream.Position;
            Stopwatch stopwatch = Stopwatch.StartNew();
            ByteSize totalSize = ByteSize.Zero;
            foreach (DeltaResult currentResults in result)
            {
                // Each result is credited with the bytes read since the previous result. Example:
                // positions 0, 120 and 300 around two results give sizes 120 and 180, for a total
                // of 300.
                ByteSize currentSize = m_Stream.Position - streamPositionBefore;
                // Only directory creation and file replacement or recreation get a per-item debug
                // line.
                if (IsLogRelevant(currentResults.Action))
                {
                    m_Log.Debug($"Uploading: {currentResults.Action} {currentResults.RelativePath} ({currentSize})");
                }

                // The baseline moves after every result, so the sizes never overlap.
                streamPositionBefore = m_Stream.Position;
                totalSize = totalSize + currentSize;
            }
            stopwatch.Stop();
            TimeSpan elapsed = stopwatch.Elapsed;
            TransferRate rate = totalSize / elapsed;
            m_Log.Info("Uploading: Transfer finished, " +
                 $"{totalSize} in {elapsed}, " +
                 $"{rate}.");
            // Perfmon receives the absolute stream position rather than totalSize.
            m_Perfmon.SetUploadSizeBytes(m_Stream.Position);
            // The task closes the stream itself once the ApplyDiffs results are fully enumerated.
            // If ApplyDiffs throws, the task faults before this point.
            m_Stream.Close();
        }, m_TokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

        // With a continuation, m_Task becomes the continuation task, so TryEnd and End also wait
        // for it.
        if (continuation != null)
        {
            m_Task = m_Task.ContinueWith(continuation);
        }
    }

    public void PutChunk(byte[] buffer)
    {
        // The chunk is decompressed before it is written, so both the stream and the BytesUploaded
        // counter see uncompressed sizes.
        buffer = m_CompressionStrategy.Decompress(buffer);
        m_Stream.Write(buffer, 0, buffer.Length);
        m_Perfmon.SetBytesUploaded(buffer.Length);
    }

    public bool TryEnd(TimeSpan timeout)
    {
        // The stream must be completed before the wait, because the task can finish only after
        // ApplyDiffs sees the end of its input. On a timeout, false is returned but the completion
        // is not undone.
        m_Stream.Complete();
        if (m_Task != null && !m_Task.Wait(timeout))
        {
            return false;
        }
        return true;
    }

    public void End()
    {
        //we expect an upload till the EOF
        m_Stream.Complete();
        // Waits with no time limit. The task closes the stream itself.
        m_Task?.Wait();
    }

    public void Cancel()
    {
        m_TokenSource.Cancel();
    }

    public void Dispose()
    {
        // Disposes without waiting for the task.
        m_TokenSource.Dispose();
        m_Stream.Dispose();
    }

    static bool IsLogRelevant(DeltaAction action)
    {
        switch (action)
        {
            case DeltaAction.CreateDirectory:
            case DeltaAction.ReplaceFile:
            case DeltaAction.RecreateFile:
                return true;
            default:
                return false;
        }
    }
}
