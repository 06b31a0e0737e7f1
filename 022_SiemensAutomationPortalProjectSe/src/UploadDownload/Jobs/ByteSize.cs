using System;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

/// <summary>
/// A byte count that converts implicitly to and from long. Dividing it by a TimeSpan yields a
/// TransferRate.
/// </summary>
internal struct ByteSize(long numberOfBytes)
{
    public static readonly ByteSize Zero;

    public long NumberOfBytes { get; } = numberOfBytes;

    public static implicit operator long(ByteSize byteSize) => byteSize.NumberOfBytes;

    public static implicit operator ByteSize(long numberOfBytes) => new(numberOfBytes);

    /// <summary>
    /// Calculates the transfer rate based on size divided by duration.
    /// </summary>
    /// <param name="size">The byte size.</param>
    /// <param name="duration">The time span.</param>
    public static TransferRate operator /(ByteSize size, TimeSpan duration) => new(size, duration);

    /// <summary>
    /// Returns a string which represents the size in KB, MB or GB.
    /// </summary>
    /// <returns>Returns a string in format "XXX XB", with B as KB, MB or GB.</returns>
    public override string ToString()
    {
        // Thresholds are binary: 1073741824 is 1024³ and 1048576 is 1024². Sizes up to 1 MB print
        // as KB, so 512 bytes prints as "0.50 KB".
        if (NumberOfBytes > 1073741824)
        {
            return $"{(NumberOfBytes / 1073741824.0):F} GB";
        }
        if (NumberOfBytes > 1048576)
        {
            return $"{(NumberOfBytes / 1048576.0):F} MB";
        }
        return $"{(NumberOfBytes / 1024.0):F} KB";
    }
}
