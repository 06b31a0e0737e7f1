using System.Collections.Generic;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    /// <summary>
    /// Turns user names into User records with their type and the stored groups they belong to.
    /// </summary>
    public interface IUsersResolver
    {
        IEnumerable<User> Resolve(IEnumerable<string> userNames);
    }
}
