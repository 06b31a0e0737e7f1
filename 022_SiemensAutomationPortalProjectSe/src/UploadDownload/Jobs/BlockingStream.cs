using System;
using System.IO;
using System.Threading;
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

/// <summary>
/// A one-way pipe between a writer thread and a reader thread that hold at most one chunk
/// (1 MiB) between them: Write blocks while it is full, Read blocks while it is empty and returns
/// 0 once the writer called Complete and everything was read. A side that waits longer than the
/// timeout (ms) gives up with DeltaStreamInterruptedException, because the other side stopped;
/// cancelling the token ends every wait with OperationCanceledException. Position is the number of
/// bytes written.
/// </summary>
internal sealed class BlockingStream : Stream
{
    private const int s_Capacity = 1024 * 1024;

    private readonly byte[] m_Buffer = new byte[s_Capacity];
    private readonly object m_Sync = new object();
    private readonly int m_Timeout;
    private readonly CancellationToken m_Token;
    private readonly CancellationTokenRegistration m_Registration;
    private int m_Start;
    private int m_Count;
    private long m_Written;
    private bool m_Completed;
    private bool m_Closed;

    public BlockingStream(int timeout, CancellationToken token)
    {
        m_Timeout = timeout;
        m_Token = token;
        m_Registration = token.Register(Wake);
    }

    public override bool CanRead => true;

    public override bool CanSeek => false;

    public override bool CanWrite => true;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
        get { lock (m_Sync) { return m_Written; } }
        set => throw new NotSupportedException();
    }

    /// <summary>
    /// No more data will be written; a reader gets the rest and then 0.
    /// </summary>
    public void Complete()
    {
        lock (m_Sync)
        {
            m_Completed = true;
            Monitor.PulseAll(m_Sync);
        }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        lock (m_Sync)
        {
            while (m_Count == 0 && !m_Completed && !m_Closed)
            {
                WaitForOtherSide("No data arrived");
            }

            int read = Math.Min(count, m_Count);
            for (int copied = 0; copied < read;)
            {
                int part = Math.Min(read - copied, s_Capacity - m_Start);
                Buffer.BlockCopy(m_Buffer, m_Start, buffer, offset + copied, part);
                m_Start = (m_Start + part) % s_Capacity;
                copied += part;
            }
            m_Count -= read;
            Monitor.PulseAll(m_Sync);
            return read;
        }
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        lock (m_Sync)
        {
            while (count > 0)
            {
                if (m_Closed || m_Completed)
                {
                    throw new ObjectDisposedException(nameof(BlockingStream), "The stream takes no more data.");
                }
                if (m_Count == s_Capacity)
                {
                    WaitForOtherSide("The data was not taken");
                    continue;
                }

                int end = (m_Start + m_Count) % s_Capacity;
                int part = Math.Min(count, Math.Min(s_Capacity - m_Count, s_Capacity - end));
                Buffer.BlockCopy(buffer, offset, m_Buffer, end, part);
                m_Count += part;
                m_Written += part;
                offset += part;
                count -= part;
                Monitor.PulseAll(m_Sync);
            }
        }
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            lock (m_Sync)
            {
                m_Closed = true;
                Monitor.PulseAll(m_Sync);
            }
            m_Registration.Dispose();
        }
        base.Dispose(disposing);
    }

    private void WaitForOtherSide(string what)
    {
        m_Token.ThrowIfCancellationRequested();
        if (!Monitor.Wait(m_Sync, m_Timeout))
        {
            throw new DeltaStreamInterruptedException($"{what} within {m_Timeout} ms.");
        }
        m_Token.ThrowIfCancellationRequested();
    }

    private void Wake()
    {
        lock (m_Sync)
        {
            Monitor.PulseAll(m_Sync);
        }
    }
}
