using System;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicUse]
    public interface IProjectFile
    {
        /// <summary>
        /// Identity / primary key of both fingerprint and diff commands.
        /// </summary>
        string ProjectRoot { get; }

        /// <summary>
        /// Identity / primary key of both fingerprint and diff commands.
        /// </summary>
        string RelativePath { get; }

        /// <summary>
        /// Full path of combined <see cref="ProjectRoot"/> and <see cref="RelativePath"/>
        /// </summary>
        string FullPath { get; }

        /// <summary>
        /// Extension including the dot, e.g. ".hwcbl"
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// Metadata of fingerprint evaluation. Not serialized.
        /// </summary>
        long FileSize { get; }

        /// <summary>
        /// Metadata of fingerprint evaluation. Not serialized.
        /// </summary>
        DateTime LastWrite { get; }
    }
}
