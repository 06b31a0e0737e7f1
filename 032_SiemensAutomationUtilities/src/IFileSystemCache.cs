namespace Siemens.Automation.Utilities
{
    /// <summary>
    /// Drops cached folder listings of a configured directory, all of them or those of one path;
    /// a package written there invalidates the cache when it is disposed.
    /// </summary>
    internal interface IFileSystemCache
    {
        void Invalidate();
        void Invalidate(string relativePath);
    }
}
