using System.ServiceModel;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    /// <summary>
    /// The users and roles of one project.
    /// </summary>
    [ServiceContract(Namespace = "http://tools.example/automation/multiuser/project/security")]
    public interface IProjectSecurityContract
    {
        /// <summary>
        /// These operations set no Action, so each action name is built from the contract
        /// namespace, interface name and method name; renaming either changes the wire action.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        string GetRoleForUser(string userName);

        [OperationContract]
        [FaultContract(typeof(ProjectUserRoleFault))]
        [FaultContract(typeof(UnknownProjectUserFault))]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void AddUsersToRoles(string[] userNames, string roleName);

        /// <summary>
        /// Refusal here is declared as RemoveProjectAccessRuleFault, where adding declares
        /// ProjectUserRoleFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RemoveProjectAccessRuleFault))]
        [FaultContract(typeof(UnknownProjectUserFault))]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        void RemoveUsersFromRoles(string[] userNames, string roleName);

        [OperationContract]
        [FaultContract(typeof(ProjectServerTooBusyFault), Action = "http://tools.example/automation/multiuser/servertoobusy")]
        string[] GetUsersInRole(string roleName);

        /// <summary>
        /// Declares no fault at all, not even the busy fault.
        /// </summary>
        [OperationContract]
        string[] GetAllRoles();
    }
}
