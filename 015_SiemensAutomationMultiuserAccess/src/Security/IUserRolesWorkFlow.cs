using System.Collections.Generic;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    /// <summary>
    /// The roles of a user (by name and groups) at server and at project level.
    /// </summary>
    public interface IUserRolesWorkFlow
    {
        IEnumerable<string> GetRolesForServerUser(AccessControlAddress accessControlAddress, User user);

        IEnumerable<string> GetRolesForProjectUser(AccessControlAddress accessControlAddress, string projectName, User user);
    }
}
