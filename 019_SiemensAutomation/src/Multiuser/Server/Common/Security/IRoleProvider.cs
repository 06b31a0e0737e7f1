namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>
    /// Role administration of a server: which users hold which role.
    /// </summary>
    public interface IRoleProvider
    {
        string[] GetRolesForUser(string userName);

        void AddUsersToRoles(string[] userNames, string[] roleNames);

        void RemoveUsersFromRoles(string[] userNames, string[] roleNames);

        string[] GetUsersInRole(string roleName);

        string[] GetAllRoles();
    }
}
