/*
 * Holds settable caps, by default 64 workspaces and 5 concurrent downloads.
 */
namespace Siemens.Automation.Portal.Project.Server.Configuration;

internal class ResourceLimits
{
    public int NumberOfAllowedWorkspaces = 64;

    public int NumberOfAllowedConcurrentDownloads = 5;
}
