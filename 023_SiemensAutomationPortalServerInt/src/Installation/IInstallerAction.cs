namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    /// <summary>
    /// One step of the installation. The installer runs Install in order and, when a step fails,
    /// undoes the steps done so far with Uninstall in reverse order; uninstalling the server runs
    /// Uninstall of every step in reverse order. Only steps with HasUninstall are undone.
    /// </summary>
    internal interface IInstallerAction
    {
        /// <summary>
        /// Returns false when the step failed and the installation must not go on.
        /// </summary>
        bool Install();

        bool Uninstall();

        bool HasUninstall { get; }
    }
}
