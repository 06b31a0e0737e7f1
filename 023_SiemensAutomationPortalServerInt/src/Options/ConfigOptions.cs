/*
 * Holds the settings the config verb can change, which are debug logging, the timeout profile and
 * the revision limit. Each is nullable, so an omitted flag stays apart from false or zero. IsEmpty
 * tells when nothing was given, and ApplyTo writes only the supplied values onto a ServerSettings.
 */
using CommandLine;
using CommandLine.Text;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class ConfigOptions
    {
        public bool IsEmpty
        {
            get
            {
                // True only when none of the three options was supplied.
                return !EnableDebugLog.HasValue && !PerformanceProfile.HasValue && !MaxRevisionCount.HasValue;
            }
        }

        [Option('d', "debug", Required = false, HelpText = "Specify this option to generate debug output to logs.")]
        public bool? EnableDebugLog { get; set; }

        [Option('t', "timeout", Required = false, HelpText = "Performance profile to be used for timeout settings. Possible values are 'slow', 'middle' and 'fast'.")]
        public PerformanceProfile? PerformanceProfile { get; set; }

        /// <summary>
        /// No range is checked here, so a value such as 0 or -1 passes through to RevisionLimit
        /// unchanged.
        /// </summary>
        [Option('c', "count", Required = false, HelpText = "Maximum number of stored project versions. Possible values are 1-unlimited.")]
        public int? MaxRevisionCount { get; set; }

        /// <summary>
        /// Fields left null keep their current value in settings.
        /// </summary>
        public void ApplyTo(ServerSettings settings)
        {
            if (PerformanceProfile != null)
            {
                settings.PerformanceProfile = PerformanceProfile.Value;
            }

            if (EnableDebugLog != null)
            {
                settings.EnableDebugLog = EnableDebugLog.Value;
            }
            if (MaxRevisionCount != null)
            {
                settings.RevisionLimit = MaxRevisionCount.Value;
            }
        }
    }
}
