/*
 * Declares no options, so parsing into it accepts no flags.
 */
using CommandLine;
using CommandLine.Text;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class InstallServiceOptions
    {
    }
}
