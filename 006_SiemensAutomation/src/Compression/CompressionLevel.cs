namespace Siemens.Automation.Compression
{
    /// <summary>
    /// Enumeration of the supported compression levels for compression engines that support multiple levels
    /// (like zlib).
    /// </summary>
    public enum CompressionLevel
    {
        /// <summary>
        /// Values are zlib levels on its 0 to 9 scale; levels in between are not named.
        /// </summary>
        NoCompression = 0,
        TimeOptimized = 1,
        TimeSizeBalanced = 5,
        SizeOptimized = 9
    }
}
