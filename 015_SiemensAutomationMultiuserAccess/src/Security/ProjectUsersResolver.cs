/*
 * Attaches group data to each user at project scope. It combines the groups from the server and
 * the project, then runs the base class's per-user lookup for all users concurrently and waits for
 * the combined result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    public class ProjectUsersResolver : UsersResolver
    {
        public ProjectUsersResolver(
            IAccessControlCommunicationFacade accessControlCommunicationFacade,
            AccessControlAddress accessControlAddress) : base(accessControlCommunicationFacade, accessControlAddress)
        {
        }

        protected override IEnumerable<User> Resolve(
            IEnumerable<User> userEntities)
        {
            // Blocks until the async work ends, so any failure surfaces from Result wrapped in an
            // AggregateException.
            return GetUserEntitiesWithGroupsDataForProjectAsync(userEntities).Result;
        }

        private async Task<IEnumerable<User>> GetUserEntitiesWithGroupsDataForProjectAsync(
            IEnumerable<User> userEntities)
        {
            // Union is deferred and drops duplicates by default equality, so a group present at
            // both levels appears once when enumerated.
            var groupsAtDatabase = GetGroupsAtServer().Union(GetGroupsAtProject());

            return await Task.WhenAll(userEntities.Select(entity => GetUserEntityWithGroupsDataAsync(entity, groupsAtDatabase)));
        }
    }
}
