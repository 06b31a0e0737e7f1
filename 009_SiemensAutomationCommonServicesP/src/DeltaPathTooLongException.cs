using System;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Thrown when a path of the delta is too long for the file system.
    /// </summary>
    [PublicUse]
    public class DeltaPathTooLongException : ProjectDeltaException
    {
        public DeltaPathTooLongException(string path, Exception innerException)
            : base($"The path [{path}] is too long.", innerException)
        {
            Path = path;
        }

        /// <summary>
        /// The full path that was too long.
        /// </summary>
        public string Path { get; }
    }
}
