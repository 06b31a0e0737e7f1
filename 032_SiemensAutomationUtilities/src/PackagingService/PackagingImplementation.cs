namespace Siemens.Automation.Utilities.PackagingService
{
    /// <summary>
    /// A package file of a configured directory, opened for reading or for writing.
    /// </summary>
    internal sealed class PackagingImplementation : PackagingImplementationBase
    {
        internal PackagingImplementation(string absolutePackagePath, PackagingParameterBase parameters, IOpenArchiveStrategyProvider openArchiveStrategyProvider, IFileSystemCache cache)
            : base(absolutePackagePath, parameters, openArchiveStrategyProvider, cache)
        {
        }
    }
}
