using System;
using Siemens.Automation.Multiuser.Administration.History;

namespace Siemens.Automation.Portal.Server.Administration.History.Export
{
   /// <summary>
   /// An object for storing a history of a Link project.
   /// </summary>
   internal interface IProjectHistoryWriter : IDisposable
   {
      /// <summary>
      /// Creates a revision writer for the specified revision.
      /// </summary>
      /// <param name="revision">The revision to be written.</param>
      IRevisionWriter BeginRevision(int revision);
   }
}
