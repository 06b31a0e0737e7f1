namespace Siemens.Automation.Diagnostics.Client
{
    /// <summary>
    /// Contains the Status of WER related settings
    /// </summary>
    internal static class WerFeatureState
    {
        /// <summary>
        /// Determines if WER feature can be enabled
        /// </summary>
        /// <returns> always true </returns>
        internal static bool IsEnabled()
        {
            // No registry or configuration value is consulted here, so every caller sees the
            // feature as available.
            return true;
        }
    }
}
