/*
 * Reduces a set of role strings to the name of the highest role. Roles are compared in the Role
 * enum's order, and strings that do not parse are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.AccessControl.Security
{
    internal static class GroupManager
    {
        internal static string GetMaxRoleForGroup(IEnumerable<string> groupRoles)
        {
            var groupRolesList = groupRoles.ToList();

            // Empty input gives an empty string, which callers read as no role. Any non-empty
            // input always gives a role name.
            if (!groupRolesList.Any())
            {
                return string.Empty;
            }

            // Observer is the floor. If no entry parses, or every parsed role is ordered below
            // Observer, the result is "Observer".
            var fromGroupsRole = Role.Observer;

            foreach (var role in groupRolesList)
            {
                Role currentRole;

                if (RoleParser.TryGetRole(role, out currentRole))
                {
                    if (fromGroupsRole <= currentRole)
                    {
                        fromGroupsRole = currentRole;
                    }
                }
            }

            return fromGroupsRole.ToString();
        }
    }
}
