namespace Siemens.Automation.Diagnostics.Client.Diagnostics.Client
{
    /// <summary>
    /// Tells whether Windows Error Reporting is enabled for the product and registered for a process.
    /// </summary>
    internal interface IWerIntegrationValidator
    {
        bool IsApplicationRegisteredForWER(string processName);

        bool IsWERIntegrationEnabled();
    }
}
