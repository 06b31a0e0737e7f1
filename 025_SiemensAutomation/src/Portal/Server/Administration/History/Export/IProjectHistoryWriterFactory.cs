using System;

namespace Siemens.Automation.Portal.Server.Administration.History.Export
{
   /// <summary>
   /// Each writer is bound to one output file and one server and project pair, which are recorded
   /// as the history header.
   /// </summary>
   internal interface IProjectHistoryWriterFactory
   {
      /// <summary>
      /// Creates a history writer for the specified server and project.
      /// </summary>
      /// <param name="path">The file to store the history to.</param>
      /// <param name="server">The server to store the history to.</param>
      /// <param name="projectName">The project to store the history to.</param>
      IProjectHistoryWriter CreateWriter(string path, Uri server, string projectName);
   }
}
