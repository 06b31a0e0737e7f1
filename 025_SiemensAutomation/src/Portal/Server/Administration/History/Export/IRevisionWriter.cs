using System;

namespace Siemens.Automation.Portal.Server.Administration.History.Export
{
   /// <summary>
   /// Writes the fields of one revision. The changeset writer from BeginChangeSet is disposable;
   /// dispose it before disposing this revision writer. A null creation date is accepted.
   /// </summary>
   internal interface IRevisionWriter : IDisposable
   {
      /// <summary>
      /// Writes a comment for this revision.
      /// </summary>
      /// <param name="comment">Comment</param>
      void WriteComment(string comment);

      /// <summary>
      /// Writes the creation date for this revision.
      /// </summary>
      /// <param name="creationDate">The creation date</param>
      void WriteCreationDate(DateTime? creationDate);

      /// <summary>
      /// Writes the user name for this revision.
      /// </summary>
      /// <param name="createdBy">User name</param>
      void WriteCreatedBy(string createdBy);

      /// <summary>
      /// Writes the computer name for this revision.
      /// </summary>
      /// <param name="computerName">Computer name</param>
      void WriteComputerName(string computerName);

      /// <summary>
      /// Writes the project version at this revision.
      /// </summary>
      /// <param name="projectVersion">Project version</param>
      void WriteProjectVersion(string projectVersion);

      /// <summary>
      /// Begins writing the changeset for this revision
      /// </summary>
      IChangeSetWriter BeginChangeSet();
   }
}
