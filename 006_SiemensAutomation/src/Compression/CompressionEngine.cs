namespace Siemens.Automation.Compression
{
    /// <summary>
    /// Enumeration of the supported compression engines.
    /// </summary>
    public enum CompressionEngine
    {
        /// <summary>
        /// The only value, so it is also the default of an unset CompressionEngine.
        /// </summary>
        Zlib
    }
}
