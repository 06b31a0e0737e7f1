using System;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Thrown when a file or folder of the delta cannot be accessed.
    /// </summary>
    [PublicUse]
    public class DeltaFileAccessException : ProjectDeltaException
    {
        public DeltaFileAccessException(string path, Exception innerException)
            : base($"The path [{path}] cannot be accessed: {innerException?.Message}", innerException)
        {
            Path = path;
        }

        /// <summary>
        /// The path that could not be accessed.
        /// </summary>
        public string Path { get; }
    }
}
