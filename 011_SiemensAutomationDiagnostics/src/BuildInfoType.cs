using System;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Enum BuildInfoType.
    /// </summary>
    internal enum BuildInfoType
    {
        /// <summary>
        /// The build reason
        /// </summary>
        BuildReason = 0,

        /// <summary>
        /// The changeset
        /// </summary>
        Changeset,

        /// <summary>
        /// The configuration
        /// </summary>
        Configuration,
            
        /// <summary>
        /// The build definition
        /// </summary>
        BuildDefinition,

        /// <summary>
        /// The build label
        /// </summary>
        BuildLabel,

        /// <summary>
        /// Members without explicit values number on from BuildReason = 0, so inserting or
        /// reordering entries changes the numeric values of all the following ones.
        /// </summary>
        BranchName,
    }
}
