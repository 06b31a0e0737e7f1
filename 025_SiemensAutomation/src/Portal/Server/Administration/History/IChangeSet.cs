using System.Collections.Generic;

namespace Siemens.Automation.Portal.Server.Administration.History
{
   /// <summary>
   /// Describes a collection of changes in a history revision.
   /// </summary>
   public interface IChangeSet
   {
      /// <summary>
      /// The revision these changes have been 
      /// </summary>
      int Revision { get; }

      /// <summary>
      /// The individual changes in this changeset
      /// </summary>
      IEnumerable<IChange> Changes { get; }
   }
}
