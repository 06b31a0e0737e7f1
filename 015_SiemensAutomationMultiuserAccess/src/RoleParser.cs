/*
 * Maps a role name to the Role enum through Enum.TryParse, returning false when nothing matches.
 */
using System;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.AccessControl
{
    internal static class RoleParser
    {
        internal static bool TryGetRole(string roleName, out Role role)
        {
            return Enum.TryParse<Role>(roleName, out role);
        }
    }
}
