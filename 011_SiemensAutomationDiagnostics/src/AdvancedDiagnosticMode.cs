using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// The set of different advanced diagnostic modes.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Top level namespace acronym same as the API")]
    public enum AdvancedDiagnosticMode
    {
        /// <summary>
        /// The disabled user information mode.
        /// </summary>
        DisabledUserInformation = 0,
        /// <summary>
        /// The static user information mode.
        /// </summary>
        StaticUserInformation,
        /// <summary>
        /// The interactive user information mode.
        /// </summary>
        InteractiveUserInformation,
        /// <summary>
        /// The interactive background user information mode.
        /// </summary>
        InteractiveBackgroundUserInformation,
        /// <summary>
        /// The deactivated background user information mode.
        /// </summary>
        DeactivatedBackgroundUserInformation
    }
}
