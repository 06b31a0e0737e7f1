using System.ServiceModel;
using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Portal.Server.ServiceContract
{
    /// <summary>
    ///   Defines the interface for the security part of the multi user backend.
    /// </summary>
    [ServiceContract]
    public interface IPortalSecurityContract
    {
        #region User / Role

        /// <summary>
        ///   Gets the role for a specific user.
        /// </summary>
        /// <param name="userName"> Name of the user. </param>
        /// <returns> The role of the user. </returns>
        [OperationContract]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        string GetRoleForUser(string userName);

        /// <summary>
        ///   Adds the users to roles.
        /// </summary>
        /// <param name="userNames"> The user names. </param>
        /// <param name="roleName"> Name of the role. </param>
        [OperationContract]
        [FaultContract(typeof(PortalUserRoleFault))]
        [FaultContract(typeof(UnknownPortalUserFault))]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        void AddUsersToRoles(string[] userNames, string roleName);

        /// <summary>
        ///   Removes the users from roles.
        /// </summary>
        /// <param name="userNames"> The user names. </param>
        /// <param name="roleName"> Name of the role. </param>
        [OperationContract]
        [FaultContract(typeof(RemovePortalAccessRuleFault))]
        [FaultContract(typeof(UnknownPortalUserFault))]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        void RemoveUsersFromRoles(string[] userNames, string roleName);

        /// <summary>
        ///   Gets the users in one role.
        /// </summary>
        /// <param name="roleName"> Name of the role. </param>
        /// <returns> </returns>
        [OperationContract]
        [FaultContract(typeof(PortalServerTooBusyFault), Action = FaultActions.ServerTooBusyAction)]
        string[] GetUsersInRole(string roleName);

        /// <summary>
        ///   Gets all roles.
        /// </summary>
        /// <returns> </returns>
        [OperationContract]
        string[] GetAllRoles();

        #endregion
    }
}
