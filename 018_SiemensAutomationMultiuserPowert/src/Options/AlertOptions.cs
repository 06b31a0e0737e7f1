/*
 * Defines the "alert" command's show and remove sub-verbs; the CommandLine parser fills whichever
 * property's verb is given, and ObjectName names the command "alert".
 */
using CommandLine;
using Siemens.Automation.Multiuser.Powertools.Options.Alert;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class AlertOptions : ObjectOptionsBase
    {
        [VerbOption("show", HelpText = "Shows the alerts on the server/project.")]
        public ShowAlertOptions Show { get; set; }

        [VerbOption("remove", HelpText = "Acknowledge the alerts on the server/project.")]
        public RemoveAlertOptions Remove { get; set; }

        public override string ObjectName => "alert";
    }
}
