/*
 * Holds the command-line options for the extended install verb; the CommandLine parser rejects a
 * run that lacks the repository, port or binding. ApplyTo copies them onto a ServerSettings
 * object. Force and CertHash are not copied, and Force controls prompting in InteractiveProgram
 * instead.
 */
using CommandLine;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Multiuser.Communication.Common.Binding;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
   internal class InstallExOptions
   {
      [Option('r', "repository", Required = true, HelpText = "Location of server repository folder. E.g. c:\\TIA\\Server")]
      public string RepositoryPath { get; set; }

      [Option('p', "port", Required = true, HelpText = "Port number to use for inbound connections. E.g. 8080")]
      public int ServerPortNumber { get; set; }

      [Option('b', "binding", Required = true, HelpText = "Protocol to be used for inbound connections. Possible values are 'https', 'http' and 'nettcp'.")]
      public BindingType Binding { get; set; }

      [Option('d', "debug", Required = false, DefaultValue = false, HelpText = "Specify this option to generate debug output to logs.")]
      public bool EnableDebugLog { get; set; }

      [Option('h', "certhash", Required = false, HelpText = "Certificate hash value is required only if binding is set to https.")]
      public string CertHash { get; set; }

      /// <summary>
      /// Leaving out -t yields Slow.
      /// </summary>
      [Option('t', "timeout", Required = false, DefaultValue = PerformanceProfile.Slow, HelpText = "Performance profile to be used for timeout settings. Possible values are 'slow', 'middle' and 'fast'.")]
      public PerformanceProfile PerformanceProfile { get; set; }

      [Option('f', "force", Required = false, HelpText = "Runs an operation in silent mode without user interaction.")]
      public bool Force { get; set; }

      /// <summary>
      /// The type is nullable so that a missing -c can be told apart from a given value.
      /// </summary>
      [Option('c', "count", Required = false, HelpText = "Maximum number of stored project versions. Possible values are 1-unlimited.")]
      public int? MaxRevisionCount { get; set; }

      /// <summary>
      /// Port, repository path, binding, profile and debug flag are always overwritten, so an
      /// omitted debug option writes false over the stored value. The revision limit changes only
      /// when -c was given.
      /// </summary>
      public void ApplyTo(ServerSettings settings)
      {
         settings.ServerPortNumber = ServerPortNumber;
         settings.RepositoryPath = RepositoryPath;
         settings.BindingType = Binding;
         settings.PerformanceProfile = PerformanceProfile;
         settings.EnableDebugLog = EnableDebugLog;
         if (MaxRevisionCount.HasValue)
         {
            settings.RevisionLimit = MaxRevisionCount.Value;
         }
      }
   }
}
