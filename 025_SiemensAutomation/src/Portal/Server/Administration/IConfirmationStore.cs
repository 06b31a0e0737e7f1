using System.Collections.Generic;

namespace Siemens.Automation.Portal.Server.Administration
{
   /// <summary>
   /// Persists the per-confirmation skip-dialog settings that the confirmation manager reads and
   /// writes by confirmation name.
   /// </summary>
   internal interface IConfirmationStore
   {
      /// <summary>
      /// Saves the confirmations.
      /// </summary>
      /// <param name="confirmation">The confirmation.</param>
      void SaveConfirmations(IEnumerable<ConfirmationSetting> confirmation);

      /// <summary>
      /// Loads the confirmations.
      /// </summary>
      /// <returns>The confirmations.</returns>
      IEnumerable<ConfirmationSetting> LoadConfirmations();
   }
}
