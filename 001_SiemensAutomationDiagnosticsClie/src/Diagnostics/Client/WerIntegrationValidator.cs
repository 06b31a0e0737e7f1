using Microsoft.Win32;
using Siemens.Automation.Diagnostics.Common;

namespace Siemens.Automation.Diagnostics.Client.Diagnostics.Client
{
    /// <summary>
    /// Determines the state of global WER feature and process registered for WER
    /// </summary>
    /// <seealso cref="Siemens.Automation.Diagnostics.Client.Diagnostics.Client.IWerIntegrationValidator" />
    internal class WerIntegrationValidator : IWerIntegrationValidator
    {
        /// <summary>
        /// Determines whether [is application registered for wer] [the specified process name].
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <returns>
        ///   <c>true</c> if [is application registered for wer] [the specified process name]; otherwise, <c>false</c>.
        /// </returns>
        bool IWerIntegrationValidator.IsApplicationRegisteredForWER(string processName)
        {
            // Only the machine-wide LocalDumps key is checked, so per-user WER settings are not
            // seen.
            RegistryKey registryKeyMachine = RegistryHelper.OpenRegistry("HKEY_LOCAL_MACHINE\\");
            if (registryKeyMachine != null)
            {
                // The process name is appended as the last key segment, as WER expects for
                // per-application dump settings (for example "app.exe").
                if (RegistryHelper.OpenSubKey(registryKeyMachine, @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\" + processName, out var registryKeyWerSiemens)
                    && registryKeyWerSiemens != null)
                {
                    // Returning here skips both Close calls, so the opened keys stay open.
                    return true;
                }

                registryKeyWerSiemens?.Close();
            }

            registryKeyMachine?.Close();
            return false;
        }

        /// <summary>
        /// Determines whether [is wer integration enabled].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is wer integration enabled]; otherwise, <c>false</c>.
        /// </returns>
        bool IWerIntegrationValidator.IsWERIntegrationEnabled()
        {
            RegistryKey registryKeyUser = RegistryHelper.OpenRegistry("HKEY_CURRENT_USER\\");
            if (registryKeyUser != null)
            {
                // The path includes Wow6432Node explicitly.
                if (RegistryHelper.OpenSubKey(registryKeyUser, @"Software\Wow6432Node\Siemens\Automation\Global", out var registryKeyUserSiemensAutomationGlobalWer) && registryKeyUserSiemensAutomationGlobalWer != null)
                {
                    // EnableWER is read as text and parsed, so both DWORD 1 and string "1" enable
                    // the feature; missing or non-numeric values mean disabled.
                    if (int.TryParse(registryKeyUserSiemensAutomationGlobalWer.GetValue("EnableWER")?.ToString(), out var result))
                    {
                        return result == 1;
                    }
                }

                registryKeyUserSiemensAutomationGlobalWer?.Close();
            }

            registryKeyUser?.Close();
            return false;
        }
    }
}
