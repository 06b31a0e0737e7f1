/*
 * Binds the checkin command's only sub-verb, show, to its option class, and names the object
 * "checkin".
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class CheckinOptions : ObjectOptionsBase
    {
        [VerbOption("show", HelpText = "Shows all check-in histories for a specified server project.")]
        public ShowCheckinOptions Show { get; set; }

        public override string ObjectName => "checkin";
    }
}
