namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade
{
    using System.Collections.Generic;
    using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;

    /// <summary>
    /// Facade interface for the access control client communication
    /// </summary>
    public interface IAccessControlCommunicationFacade
    {
        /// <summary>
        /// Gets the role whose names are listed .CSV pattern (service method)
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <returns>A CSV pattern of role </returns>
        string[] GetRoles(AccessControlAddress accessControlAddress);
    
        /// <summary>
        /// Adds the users to the role (service method)
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="users">The users to be assigned to the role</param>
        /// <param name="roleName">Role to which the user has to be assigned</param>
        void AddUsersToRole(AccessControlAddress accessControlAddress, User[] users, string roleName);
      
        /// <summary>
        /// Gets the Users assigned to a Role. (service method)
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="roleName">The role whose users have to be taken</param>
        /// <returns>An array of users</returns>
        string[] GetUsersInRole(AccessControlAddress accessControlAddress, string roleName);
        
        /// <summary>
        /// Removes the user from role (service method)
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="users">The users to be assigned to the role</param>
        /// <param name="roleName">Role from which the user has to be removed</param>
        void RemoveUsersFromRole(AccessControlAddress accessControlAddress, User[] users, string roleName);

        /// <summary>
        /// Gets the roles assigned to a user.
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="userName">The user whose role names have to be retrieved</param>
        /// <returns>A CSV pattern of role, that has been assgined to the user</returns>
        string[] GetRolesForUser(AccessControlAddress accessControlAddress, string userName);

        /// <summary>
        /// Gets the project roles assigned to a user.
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="projectId">Project whose assigned roles have to be taken</param>
        /// <param name="userName">The user whose role names have to be retrieved</param>
        /// <returns>A CSV pattern of role, that has been assgined to the user</returns>
        string[] GetRolesForProjectUser(AccessControlAddress accessControlAddress, string projectId, string userName);

        /// <summary>
        /// Adds the users to the role pertaining to a project.
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="projectId">Project in which role has to be added</param>
        /// <param name="projectUserNames">The users to be assigned to the role</param>
        /// <param name="roleName">Role to which the user has to be assigned</param>
        void AddProjectUsersToRole(AccessControlAddress accessControlAddress, string projectId, User[] projectUserNames, string roleName);

        /// <summary>
        /// Gets the users assigned to a Role pertaining to a project.
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="projectId">Project whose roles have to be taken</param>
        /// <param name="roleName">The role whose users have to be taken</param>
        /// <returns>An array of users</returns>
        string[] GetProjectUsersInRole(AccessControlAddress accessControlAddress, string projectId, string roleName);

        /// <summary>
        /// Removes the user from role pertaining to a project.
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param>
        /// <param name="projectId">Project from which role has to be removed</param>
        /// <param name="users">The users to be assigned to the role</param>
        /// <param name="roleName">Role from which the user has to be removed</param>
        void RemoveProjectUsersFromRole(AccessControlAddress accessControlAddress, string projectId, User[] users, string roleName);

        /// <summary>
        /// Gets the roles assigned to a user groups.
        /// </summary>
        /// <param name="accessControlAddress">The access Control Address</param> 
        /// <param name="groupSids">The user groups whose role names have to be retrieved</param> 
        /// <returns>A CSV pattern of role, that has been assigned to the user groups</returns>
        IEnumerable<string> GetRolesForGroupIds(AccessControlAddress accessControlAddress, IEnumerable<string> groupSids);

        /// <summary>
        /// Gets the project roles assigned to a user groups.
        /// </summary>
        /// <param name="accessControlAddress">The accessControlAddress</param> 
        /// <param name="groupSids">The user groups whose role names have to be retrieved</param> 
        /// <param name="projectId">Project whose assigned roles have to be taken</param>
        /// <returns>A CSV pattern of group</returns>
        IEnumerable<string> GetProjectRolesForGroupIds(AccessControlAddress accessControlAddress, IEnumerable<string> groupSids, string projectId);
 
        /// <summary>
        /// Get group for the server.
        /// </summary>
        /// <param name="accessControlAddress">The accessControlAddress</param> 
        /// <returns>The server groups</returns>
        IEnumerable<UserGroup> GetGroupsAtServer(AccessControlAddress accessControlAddress);

        /// <summary>
        /// Get server groups
        /// </summary>
        /// <param name="accessControlAddress">The accessControlAddress</param> 
        /// <returns>All the group from AD dependent on the project</returns>
        IEnumerable<UserGroup> GetGroupsAtProject(AccessControlAddress accessControlAddress);
    }  
}
