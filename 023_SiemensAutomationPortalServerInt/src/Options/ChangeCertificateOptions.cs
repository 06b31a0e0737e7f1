/*
 * Holds the command-line options for the certificate change verb. Force, applied through
 * ForceDefaultsIf, answers every prompt with its default. CertHash is passed unchanged to
 * Installer.ChangeCertificate and stays null when omitted.
 */
using CommandLine;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Multiuser.Communication.Common.Binding;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
   internal class ChangeCertificateOptions
   {
      [Option('f', "force", Required = false, HelpText = "Runs an operation in silent mode without user interaction.")]
      public bool Force { get; set; }

      [Option('h', "certhash", Required = false, HelpText = "Certificate hash value is required only if binding is set to https.")]
      public string CertHash { get; set; }
   }
}
