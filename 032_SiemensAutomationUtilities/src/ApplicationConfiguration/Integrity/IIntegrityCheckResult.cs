using System.Collections.Generic;
using Siemens.Automation.ComponentContracts;

namespace TypeForwarder.ApplicationConfiguration.Integrity
{
    /// <summary>
    /// Result of checking installed files against the signed catalogues.
    /// </summary>
    [PublicUse]
    public interface IIntegrityCheckResult
    {
        /// <summary>
        /// True when every checked file is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// The files that did not pass, by relative path.
        /// </summary>
        IReadOnlyDictionary<string, FileIntegrityResult> FailedFiles { get; }

        /// <summary>
        /// Adds the other result to this one and returns this one.
        /// </summary>
        IIntegrityCheckResult Merge(IIntegrityCheckResult other);
    }

    [PublicUse]
    public enum FileIntegrityResult
    {
        /// <summary>A signed catalogue lists the file and its content matches.</summary>
        Valid,

        /// <summary>A catalogue lists the file, but the content, the file's presence or the catalogue's signature fails.</summary>
        Invalid,

        /// <summary>No catalogue that could be read lists the file.</summary>
        Unknown
    }
}
