/*
 * Attaches server-level group data to each user. It fetches the server's groups once, then runs
 * the base class's per-user lookup for every user concurrently and blocks until all of them
 * finish.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    public class ServerUsersResolver : UsersResolver
    {
        public ServerUsersResolver(
            IAccessControlCommunicationFacade accessControlCommunicationFacade,
            AccessControlAddress accessControlAddress) : base(accessControlCommunicationFacade, accessControlAddress)
        {
        }

        protected override IEnumerable<User> Resolve(
            IEnumerable<User> userEntities)
        {
            // Blocking on Result makes the caller's thread wait, and faults arrive wrapped in an
            // AggregateException.
            return GetUserEntitiesWithGroupsDataAtServerAsync(userEntities).Result;
        }

        private async Task<IEnumerable<User>> GetUserEntitiesWithGroupsDataAtServerAsync(
            IEnumerable<User> userEntities)
        {
            var groupsAtServerDb = GetGroupsAtServer();

            // WhenAll keeps input order in its result array and yields an empty array when no
            // users are given.
            return await Task.WhenAll(userEntities.Select(entity => GetUserEntityWithGroupsDataAsync(entity, groupsAtServerDb)));
        }
    }
}
