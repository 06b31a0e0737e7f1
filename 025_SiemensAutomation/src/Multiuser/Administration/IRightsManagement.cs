using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Shared by servers and projects, so role views can treat either one the same way.
   /// </summary>
   public interface IRightsManagement
   {
      /// <summary>
      /// Gets the roles containing members with access to a server or project.
      /// </summary>
      IEnumerable<IRole> Roles { get; }
   }
}
