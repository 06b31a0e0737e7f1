namespace Siemens.Automation.Portal.Project.Server
{
    /// <summary>
    /// The oldest revision that workspaces and revision management still need.
    /// </summary>
    internal interface IRevisionMaintenance
    {
        int GetMinRevisionToMaintain();
    }
}
