/*
 * Collects every musrv command as a property whose attribute names the verb and whose type holds
 * that verb's options, so the CommandLine parser can pick the verb from the first argument and
 * fill the matching property. GetUsage builds the help text, either for the whole tool or for one
 * verb.
 */
using CommandLine;
using CommandLine.Text;
using System.Reflection;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class AllOptions
    {
        [VerbOption("install", HelpText = "Installs the server.")]
        public InstallExOptions InstallEx { get; set; }

        [VerbOption("uninstall", HelpText = "Uninstalls the server.")]
        public UninstallExOptions UninstallEx { get; set; }

        [VerbOption("config", HelpText = "Shows or modifies the configuration of the server.")]
        public ConfigOptions Config { get; set; }
        
        [VerbOption("start", HelpText = "Starts the server.")]
        public StartOptions Start { get; set; }
        
        [VerbOption("stop", HelpText = "Stops the server.")]
        public StopServiceOptions Stop { get; set; }

        [VerbOption("status", HelpText = "Shows the status of the server.")]
        public StatusOptions Status { get; set; }

        [VerbOption("ziplogs", HelpText = "Gathers and packages logs and diagnostic information.")]
        public ZipLogsOption ZipLogs { get; set; }

        [VerbOption("changecertificate", HelpText = "Changes the certificate used by server.")]
        public ChangeCertificateOptions ChangeCertificate { get; set; }

        /// <summary>
        /// Called for the help verb, and when parsing fails. A null verb yields the general command
        /// list; otherwise it yields that verb's own options.
        /// </summary>
        [HelpVerbOption]
        public string GetUsage(string verb)
        {
            HelpText help = HelpText.AutoBuild(this, verb);

            // The version shown comes from the assembly that defines the runtime type of this
            // object.
            help.Heading = string.Format("Multiuser Server, Version {0}", Assembly.GetAssembly(GetType()).GetName().Version);
            help.Copyright = "Copyright (c) Siemens AG 2016. All rights reserved.";

            help.AddPreOptionsLine(System.Environment.NewLine + "Usage:" + System.Environment.NewLine);
            // With "status", for example, the usage line reads "musrv status <options>" followed
            // by an "Options:" heading.
            if (verb != null)
            {
                help.AddPreOptionsLine("  musrv " + verb + " <options>" + System.Environment.NewLine);
                help.AddPreOptionsLine("Options:");
            }
            else
            {
                // With no verb, the usage is generic, and the list that follows names the
                // commands.
                help.AddPreOptionsLine("  musrv <command> <options>" + System.Environment.NewLine);
                help.AddPreOptionsLine("Commands:");
            }

            return help;
        }
    }
}
