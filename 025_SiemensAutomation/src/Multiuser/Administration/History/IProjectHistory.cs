using System.Collections.Generic;
using Siemens.Automation.Multiuser.Administration.Sessions;

namespace Siemens.Automation.Multiuser.Administration.History
{
   /// <summary>
   /// Describes the history of a Multiuser Project.
   /// </summary>
   public interface IProjectHistory
   {
      /// <summary>
      /// Gets the project owning this history
      /// </summary>
      IProject Project { get; }

      /// <summary>
      /// Gets the entries in this history.
      /// </summary>
      IEnumerable<IHistoryEntry> Entries { get; }

      /// <summary>
      /// Returns a single history entry corresponding to the revision.
      /// </summary>
      IHistoryEntry GetEntry(int revision);

      /// <summary>
      /// Exports the project history to a json file.
      /// </summary>
      void ExportToFile(string path, IEnumerable<int> revisions = null);

      /// <summary>
      /// Gets the number of the latest revision.
      /// </summary>
      int LastRevision { get; }
   }
}
