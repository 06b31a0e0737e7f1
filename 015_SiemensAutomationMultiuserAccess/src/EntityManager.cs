/*
 * Finds which of the given groups a user belongs to by locating the user and each group in the
 * store chosen by ContextTypeProvider and testing membership. Groups that cannot be found are
 * skipped.
 */
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;

namespace Siemens.Automation.Multiuser.AccessControl
{
	internal static class EntityManager
	{
        internal static bool TryGetUserGroups(User entity, IEnumerable<UserGroup> groups, out List<UserGroup> userGroups)
        {
            userGroups = new List<UserGroup>();
            try
            {
                var principalContext = new PrincipalContext(ContextTypeProvider.GetContextType(entity));
                var userPrincipal = UserPrincipal.FindByIdentity(principalContext, entity.UserName);
                if (userPrincipal != null)
                {
                    foreach (var group in groups)
                    {
                        var groupPrincipal = GroupPrincipal.FindByIdentity(principalContext, group.GroupName);
                        if (groupPrincipal != null && userPrincipal.IsMemberOf(groupPrincipal))
                        {
                            userGroups.Add(group);
                        }
                    }
                }
            }
            catch (System.SystemException)
            {
                return false;
            }
            // True only when at least one group matched; an unknown user also gives false with an
            // empty list.
            return userGroups.Any();
        }
	}
}
