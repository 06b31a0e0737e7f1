/*
 * Shared base for the object-level option classes (project, session, user), whose VerbOption
 * properties the parser chooses between. It builds the help screen and uses the subclass's
 * ObjectName to word the usage line.
 */
using CommandLine;
using CommandLine.Text;
using System.Reflection;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal abstract class ObjectOptionsBase
    {
        /// <summary>
        /// Keyword printed right after mupt in every usage line, for example "project".
        /// </summary>
        public abstract string ObjectName { get; }

        /// <summary>
        /// The parser calls this for help; command is the verb asked about, or null. With
        /// ObjectName "project" and command "export" the usage reads "mupt project export
        /// &lt;options&gt;" above an Options header; with null it reads "mupt project
        /// &lt;command&gt; &lt;options&gt;" above Commands. The HelpText turns into the returned
        /// string through its implicit conversion.
        /// </summary>
        [HelpVerbOption]
        public string GetUsage(string command)
        {
            HelpText helpText = HelpText.AutoBuild(this, command);

            // The version is read from the assembly of the runtime subclass, not from this base
            // type.
            helpText.Heading = string.Format("Multiuser Power Tools, Version {0}", Assembly.GetAssembly(this.GetType()).GetName().Version);
            helpText.Copyright = "Copyright (c) Siemens AG 2016. All rights reserved.";

            helpText.AddPreOptionsLine(System.Environment.NewLine + "Usage:" + System.Environment.NewLine);

            if (null != command)
            {
                helpText.AddPreOptionsLine("  mupt " + ObjectName + " " + command + " <options>" + System.Environment.NewLine);
                helpText.AddPreOptionsLine("Options:");
            }
            else
            {
                helpText.AddPreOptionsLine("  mupt " + ObjectName + " <command> <options>" + System.Environment.NewLine);
                helpText.AddPreOptionsLine("Commands:");
            }

            return helpText;
        }
    }
}
