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
        SuperFast = 3
    }
}
