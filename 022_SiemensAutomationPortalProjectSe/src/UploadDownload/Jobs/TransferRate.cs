using System;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

/// <summary>
/// Derived as size divided by seconds and rounded. For example, 10485760 bytes in 4 s gives 2621440
/// B/s, printed as "2.50 MB/s".
/// </summary>
internal struct TransferRate
{
    public TransferRate(ByteSize size, TimeSpan duration)
    {
        Size = size;
        Duration = duration;
        // A zero duration gives infinity or NaN, and the cast to long produces an undefined value.
        SizePerSecond = new ByteSize((long)Math.Round((long)size / duration.TotalSeconds));
    }

    public ByteSize Size { get; }

    public TimeSpan Duration { get; }

    public ByteSize SizePerSecond { get; }

    /// <summary>
    /// Returns a string which represents the transfer rate SizePerSecond + "/s".
    /// </summary>
    /// <returns>Returns a string in format "XXX XB/s", with B as KB, MB or GB.</returns>
    public override string ToString()
    {
        return $"{SizePerSecond}/s";
    }
}
