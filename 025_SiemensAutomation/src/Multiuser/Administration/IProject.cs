using System;
using System.Collections.Generic;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Multiuser.Administration.History;
using Siemens.Automation.Multiuser.Administration.Sessions;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// A Multiuser Project on one server. It inherits the role list from IRightsManagement and the
   /// alert access from IAlertManagerProvider. IsLocked is true when a session holds the project
   /// lock or a master session exists, so ProjectLockOwner may be null while IsLocked is still
   /// true. Revision numbers passed to Rollback, ExportAsSingleUserProject and DeleteRevisions are
   /// the same numbers that IHistoryEntry.Revision reports. AcquireLock returns the workspace
   /// address to use while the lock is held, and ReleaseLock gives the lock up again.
   /// DeleteRevisions reports success as a boolean instead of throwing. The commissioning and
   /// divergent data flags each come with an update method and an event, so views that show them
   /// should refresh on those events.
   /// </summary>
   public interface IProject : IRightsManagement, IAlertManagerProvider
   {
      /// <summary>
      /// Gets the server the project is belonged to.
      /// </summary>
      IServer Server { get; }

      /// <summary>
      /// Gets the project name.
      /// </summary>
      string Name { get; }

      /// <summary>
      /// Gets if the project is locked (if someone has retained the project lock or if a master session exists).
      /// </summary>
      bool IsLocked { get; }

      /// <summary>
      /// Gets the last modified time.
      /// </summary>
      DateTime LastModifiedTime { get; }

      /// <summary>
      /// Gets the comment.
      /// </summary>
      string Comment { get; }

      /// <summary>
      /// Gets the user who has created the project.
      /// </summary>
      string CreatedBy { get; }

      /// <summary>
      /// Gets the version.
      /// </summary>
      string Version { get; }

      /// <summary>
      /// Gets the creation time.
      /// </summary>
      DateTime CreationTime { get; }

      /// <summary>
      /// Gets the address.
      /// </summary>
      ProjectAddress Address { get; }

      /// <summary>
      /// Gets the user who has last modified the project.
      /// </summary>
      string LastModifiedBy { get; }

      /// <summary>
      /// Gets the project lock owner.
      /// </summary>
      ISession ProjectLockOwner { get; }

      /// <summary>
      /// Determines whether project data can be retained onto this project revision.
      /// </summary>
      bool CanRetain { get; }

      /// <summary>
      /// Determines whether project data can be released?
      /// </summary>
      bool CanDeleteRevision { get; }

      /// <summary>
      /// Determines whether notes can be added to this project's unretained revisions. Data may
      /// not be retained, because of missing licenses.
      /// </summary>
      bool CanAddNotes { get; }

      /// <summary>
      /// Gets all history entries containing the revision, user, computer, availability and comment.
      /// </summary>
      /// <returns>Returns the list of all history entries in reverted order from the newest toe the eldest.</returns>
      IProjectHistory GetHistory();

      /// <summary>
      /// Acquires the project lock.
      /// </summary>
      WorkspaceAddress AcquireLock();

      /// <summary>
      /// Releases the project lock.
      /// </summary>
      void ReleaseLock();

      /// <summary>
      /// Gets all sessions.
      /// </summary>
      /// <returns>returns all sessions.</returns>
      IEnumerable<ISession> GetSessions();

      /// <summary>
      /// Deletes the session.
      /// </summary>
      /// <param name="session">The session.</param>
      void DeleteSession(ISession session);

      /// <summary>
      /// Rolls back the project to the specified revision.
      /// </summary>
      /// <param name="revision">The revision.</param>
      void Rollback(int revision);

      /// <summary>
      /// Exports the project as single user project.
      /// </summary>
      /// <param name="revision">the revision info.</param>
      /// <param name="path">The path to export to.</param>
      void ExportAsSingleUserProject(int revision, string path);

      /// <summary>
      /// Gets a value indicating whether commissioning is enabled.
      /// </summary>
      bool IsCommissioningEnabled { get; }


      /// <summary>
      /// Updates the commissioning mode.
      /// </summary>
      /// <param name="commissioningEnabled">if set to <c>true</c> [commissioning enabled].</param>
      void UpdateCommissioning(bool commissioningEnabled);

      /// <summary>
      /// Occurs when commissioning status is updated.
      /// </summary>
      event EventHandler ComissioningUpdated;

      /// <summary>
      /// Gets a value indicating whether divergent data is enabled.
      /// </summary>
      bool IsDivergentDataEnabled { get; }

       /// <summary>
       /// Updates the divergent data state.
       /// </summary>
       /// <param name="divergentDataEnabled">if set to <c>true</c> [divergent data enabled].</param>
      void UpdateDivergentData(bool divergentDataEnabled);

       /// <summary>
       /// Occurs when divergent data is enabled.
       /// </summary>
      event EventHandler DivergentDataEnabled;

      /// <summary>
      /// Occurs when a session is removed.
      /// </summary>
      event EventHandler<SessionEventArgs> SessionRemoved;

       /// <summary>
       /// Deletes the revisions with the given numbers.
       /// </summary>
       /// <param name="revisonNumbers">The revisions to delete.</param>
       ///<returns>True, if the revisions were deleted.</returns>
      bool DeleteRevisions(IEnumerable<int> revisonNumbers);
   }
}
