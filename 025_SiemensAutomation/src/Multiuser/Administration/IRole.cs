using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Represents a role, a user can assume within a project or server.
   /// </summary>
   public interface IRole
   {
      /// <summary>
      /// Event raised when a user is added to this role.
      /// </summary>
      event EventHandler<UserEventArgs> UserAdded;

      /// <summary>
      /// Event raised when a user is removed from this role.
      /// </summary>
      event EventHandler<UserEventArgs> UserRemoved;

      /// <summary>
      /// Gets the users assigned to this role.
      /// </summary>
      IEnumerable<IUser> Users { get; }

      /// <summary>
      /// Gets the name of this role.
      /// </summary>
      string Name { get; }

      /// <summary>
      /// Adds users to this role.
      /// </summary>
      /// <param name="names">The names of the users to be added in the format of 'user@domain.com'</param>
      void AddUsers(params string[] names);

      /// <summary>
      /// Adds the specified user to this role.
      /// </summary>
      /// <param name="user">The user to be added.</param>
      void AddUser(IUser user);

      /// <summary>
      /// Removes the user from this role.
      /// </summary>
      /// <param name="user">The user to be removed.</param>
      void RemoveUser(IUser user);

      /// <summary>
      /// Determines whether this user contains the specified user.
      /// </summary>
      /// <param name="user">The user to be checked.</param>
      /// <returns>true, if this user contains the specified user or the specified user is null.</returns>
      bool ContainsUser(IUser user);

      /// <summary>
      /// Determines whether the specified role equals this role.
      /// </summary>
      /// <param name="role">The role to be checked.</param>
      /// <returns>true, if the specified role equals this role.</returns>
      bool Matches(IRole role);
   }
}
