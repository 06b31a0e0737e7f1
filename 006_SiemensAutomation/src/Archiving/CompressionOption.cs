namespace Siemens.Automation.Archiving
{
    public enum CompressionOption
    {
        /// <summary>
        /// NotCompressed is -1, so the default value 0 means Normal, not uncompressed.
        /// </summary>
        NotCompressed = -1,
        Normal = 0,
        Maximum = 1,
        Fast = 2,
        SuperFast = 3,
        /// <summary>
        /// Both names are used by callers that deflate each entry themselves (ZlibDeflateStream)
        /// before it reaches the archive, so the archive stores the entry as given.
        /// </summary>
        AlgorithmSpecific = NotCompressed,
        Breakable = NotCompressed
    }
}
