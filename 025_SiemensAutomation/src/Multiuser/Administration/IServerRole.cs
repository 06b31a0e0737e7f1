using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Represents a role which is stored on a Multiuser Server.
   /// </summary>
   public interface IServerRole : IRole
   {
      /// <summary>
      /// Gets the address of the Multiuser Server storing this role.
      /// </summary>
      ServerAddress ServerAddress { get; }
   }
}
