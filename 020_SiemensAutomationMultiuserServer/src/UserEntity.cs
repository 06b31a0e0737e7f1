/*
 * User description with read-only properties, keyed by a unique id and a role. Optional arguments
 * default to an empty name and project and a user type of -1, and the constructor replaces a null
 * group list with an empty one.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public struct UserEntity
    {
        public UserEntity(string uniqueId, int roleId, string userName = "", int userTypeId = -1, string projectId = "", List<UserGroup> userGroups = null)
        {
            ProjectId = projectId;
            UserName = userName;
            UniqueId = uniqueId;
            RoleId = roleId;
            UserTypeId = userTypeId;
            UserGroups = userGroups ?? new List<UserGroup>();
        }

        public string ProjectId { get; }

        public string UserName { get; }

        public string UniqueId { get; }

        public int RoleId { get; }

        public int UserTypeId { get; }

        public List<UserGroup> UserGroups { get; }
    }
}
