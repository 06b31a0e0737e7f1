using System;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    /// <summary>
    /// Options for listing and finding files in the configured directories. Listings return paths
    /// relative to the directory root and include subfolders unless NoRecurse is given.
    /// </summary>
    [Flags]
    [PublicUse]
    public enum GetFilesOptions
    {
        None = 0,

        /// <summary>
        /// Reads the folder contents from disk again instead of using the cached listing.
        /// </summary>
        NoCache = 1,

        /// <summary>
        /// Lists only the files directly in the folder, not those in its subfolders.
        /// </summary>
        NoRecurse = 2,

        /// <summary>
        /// Allows the folder to be the directory root itself (an empty folder path); without it an
        /// empty folder path lists nothing.
        /// </summary>
        IncludeRoot = 4
    }
}
