using System;
using System.Collections.Generic;
using Siemens.Automation.Multiuser.Administration.History;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.History;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Interface for managing a history entry
   /// </summary>
   public interface IHistoryEntry
   {
      /// <summary>
      /// The history this entry belongs to, which in turn names the owning project. An entry can
      /// therefore reach its project, sessions and sibling entries without a separate lookup.
      /// Revision identifies the entry within that history and is the number accepted by GetEntry,
      /// Rollback and DeleteRevisions.
      /// </summary>
      IProjectHistory ProjectHistory { get; }

      /// <summary>
      /// Gets the revision of the history entry.
      /// </summary>
      int Revision { get; }

      /// <summary>
      /// Gets the computer name of the history entry.
      /// </summary>
      string ComputerName { get; }

      /// <summary>
      /// Gets the user name of the history entry.
      /// </summary>
      string UserName { get; }

      /// <summary>
      /// Gets the creation date of the history entry.
      /// </summary>
      DateTime DateTime { get; }

      /// <summary>
      /// Gets the availability of the history entry.
      /// </summary>
      Availability Availability { get; }

      /// <summary>
      /// Gets the comment of the history entry.
      /// </summary>
      string Comment { get; }

      /// <summary>
      /// Determines wether this history entry can be annotated with notes.
      /// </summary>
      bool CanAddNote { get;  }

      /// <summary>
      /// Gets the version of the project containing this history entry.
      /// </summary>
      string ProjectVersion { get; }

      /// <summary>
      /// Fetches the part of the project affected by this revision.
      /// </summary>
      IChangeSet GetChangeSet();

      /// <summary>
      /// Retain the history entry
      /// </summary>
      void RetainRevision();

      /// <summary>
      /// Release the history entry
      /// </summary>
      void ReleaseRevision();

      /// <summary>
      /// Adds an annotation to the revision.
      /// </summary>
      void AddNote(string text);

      /// <summary>
      /// Retrieves the annotations associated with this revision.
      /// </summary>
      IEnumerable<INote> GetNotes();
    }
}
