/*
 * Holds no options, so the start verb takes no flags.
 */
using CommandLine;
using CommandLine.Text;

namespace Siemens.Automation.Portal.Server.Interactive.Options
{
    internal class StartOptions
    {
    }
}
