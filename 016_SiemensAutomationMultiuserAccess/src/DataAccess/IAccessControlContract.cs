namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess
{
    using System.Collections.Generic;
    using System.ServiceModel;

    /// <summary>
    /// Service Contract for the AccessControl Service.
    /// </summary>
    [ServiceContract(Namespace = "http://siemens.example/automation/multiuser/accessControl")]
    public interface IAccessControlContract
    {
        /// <summary>
        /// Gets roles for user at the server security context.
        /// </summary>
        /// <param name="userName">
        /// The user whose roles has to be taken
        /// </param>
        /// <returns>
        /// An array of roles. If no roles are found it returns null
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        string[] GetRolesForUser(string userName);

        /// <summary>
        /// Gets roles for user at the project security context.
        /// </summary>
        /// <param name="projectId">
        /// The ID of the project
        /// </param>
        /// <param name="userName">
        /// The user whose roles has to be taken
        /// </param>
        /// <returns>
        /// An array of roles. If no roles are found it returns null
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        string[] GetRolesForProjectUser(string projectId, string userName);

        /// <summary>
        /// Adds the specified users to the role at the server security context
        /// </summary>
        /// <param name="users">The users to be added to the role</param>
        /// <param name="roleName">Role to which user has to be added</param>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(UnknownUserFault))]
        [FaultContract(typeof(UserRoleFault))]
        [FaultContract(typeof(InvalidTransactionalFault))]
        void AddUsersToRole(User[] users, string roleName);

        /// <summary>
        /// Adds the specified project users to the role at the project security context 
        /// </summary>
        /// <param name="projectId">Project to which role has to be added</param>
        /// <param name="users">The users to be added to the role</param>
        /// <param name="roleName">Role to which user has to be added</param>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(UnknownUserFault))]
        [FaultContract(typeof(UserRoleFault))]
        [FaultContract(typeof(InvalidTransactionalFault))]
        void AddProjectUsersToRole(string projectId, User[] users, string roleName);

        /// <summary>
        /// Removes the specified users from the role at the Security context
        /// </summary>
        /// <param name="users">The users to be removed from the role</param>
        /// <param name="roleName">Role from which user has to be removed</param>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(UnknownUserFault))]
        [FaultContract(typeof(RemoveAccessRuleFault))]
        [FaultContract(typeof(InvalidTransactionalFault))]
        void RemoveUsersFromRole(User[] users, string roleName);
        
        /// <summary>
        /// Removes the specified project users from the role at Project security context
        /// </summary>
        /// <param name="projectId">Project from which role has to be removed</param>
        /// <param name="users">The users to be removed from the role</param>
        /// <param name="roleName">Role from which user has to be removed</param>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        [FaultContract(typeof(UnknownUserFault))]
        [FaultContract(typeof(RemoveAccessRuleFault))]
        [FaultContract(typeof(InvalidTransactionalFault))]
        void RemoveProjectUsersFromRole(string projectId, User[] users, string roleName);

        /// <summary>
        /// Gets the list of users in the specified role at the security context
        /// </summary>
        /// <param name="roleName">The role whose users have to be taken</param>
        /// <returns>An array of users ids</returns>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)] 
        string[] GetUsersInRole(string roleName);

        /// <summary>
        /// Gets the list of users in the specified role at project the security context
        /// </summary>
        /// <param name="roleName">The role whose users have to be taken</param>
        /// <param name="projectId">Project to which role has to be taken</param>
        /// <returns>An array of users ids</returns>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        [FaultContract(typeof(InvalidAccessControlArgumentFault), Action = FaultActions.InvalidArgumentAction)]
        string[] GetProjectUsersInRole(string projectId, string roleName);
        
        /// <summary>
        /// Gets all the roles at the security context
        /// </summary>
        /// <returns>An array of all the roles</returns>
        [OperationContract]
        [FaultContract(typeof(AccessControlServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        string[] GetAllRoles();

        /// <summary>
        /// Get the secure data of the server.
        /// </summary>
        /// <remarks>A unique key of the server encrypted.</remarks> 
        /// <returns>The server secure data</returns>
        [OperationContract]
        string GetServerSecureData();

        /// <summary>
        /// Checks if the client is a valid client for the server.
        /// </summary>
        /// <param name="encryptedData">The data encrypted using the public key of the server, sent by the client to validate its ability to communicate with server</param>
        /// <returns>True if the client is a valid client, false otherwise.</returns>
        /// <remarks>For legacy purpose this has to be in the UserManagement service too</remarks>
        [OperationContract]
        bool IsValidClient(byte[] encryptedData);
     
        /// <summary>
        /// Resolve  userGroups at the server  
        /// </summary>
        /// <returns>all role for userGroups</returns>
        [OperationContract]
        IEnumerable<UserGroup> GetGroupsAtServer();
    
        /// <summary>
        /// Resolve  userGroups at the project  
        /// </summary>
        /// <returns>all role for userGroups</returns> 
        [OperationContract]
        IEnumerable<UserGroup> GetGroupsAtProject();

        /// <summary>
        /// Get role for User Group at Server. 
        /// </summary> 
        /// <param name="groupSids">User groupSids</param>
        /// <returns>Get role for User Group</returns>
        [OperationContract]
        IEnumerable<string> GetRolesForGroupIds(IEnumerable<string> groupSids);
     
        /// <summary>
        /// Get role for User Group at Server. 
        /// </summary>
        /// <param name="groupSids">User groupSids</param> 
        /// <param name="projectId">the ProjectId</param>
        /// <returns>Get role for User Group</returns>
        [OperationContract]
        IEnumerable<string> GetProjectRolesForGroupIds(IEnumerable<string> groupSids, string projectId);
    }
}
