/*
 * Holds no options, so the status verb takes no flags.
 */
using CommandLine;
using CommandLine.Text;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class StatusOptions
    {
    }
}
