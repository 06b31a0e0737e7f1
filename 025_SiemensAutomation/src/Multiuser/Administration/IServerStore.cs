using System.Collections.Generic;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Persists the server address list so that the set of known servers survives a restart. Saving
   /// replaces the stored list with the given addresses.
   /// </summary>
   public interface IServerStore
   {
      /// <summary>
      /// Saves server addresses.
      /// </summary>
      /// <param name="addresses">The addresses.</param>
      void SaveServerAddresses(IEnumerable<ServerAddress> addresses);

      /// <summary>
      /// Loads the server addresses.
      /// </summary>
      /// <returns>A list of server addresses.</returns>
      IEnumerable<ServerAddress> LoadServerAddresses();
   }
}
