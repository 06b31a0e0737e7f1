using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.UserManagement
{
   /// <summary>
   /// Resolves user names into user objects, either in the scope of a server or of a project. The
   /// same name may therefore yield a different user object depending on the address it is resolved
   /// against.
   /// </summary>
   internal interface IUserFactory
   {
      /// <summary>
      /// Gets the user with the specified name.
      /// </summary>
      /// <param name="server">The server address.</param>
      /// <param name="userName">Name of the user.</param>
      /// <returns>The user corresponding to the name.</returns>
      IUser GetUser(ServerAddress server, string userName);

      /// <summary>
      /// Gets the user with the specified name.
      /// </summary>
      /// <param name="project">The project address.</param>
      /// <param name="userName">Name of the user.</param>
      /// <returns>The user corresponding to the name.</returns>
      IUser GetUser(ProjectAddress project, string userName);
   }
}
