using System.Collections.Generic;

namespace Siemens.Automation.Portal.Server.Administration.History.Export
{
   /// <summary>
   /// Writes history as a file into the given directory. Passing null revisions exports every
   /// revision.
   /// </summary>
   internal interface IProjectHistoryExporter
   {
      /// <summary>
      /// Exports the project history to a json file.
      /// </summary>
      /// <param name="path">Path to output file directory. </param>
      /// <param name="revisions">List of revisions to export, all if null.</param>
      void ExportToFile(string path, IEnumerable<int> revisions = null);
   }
}
