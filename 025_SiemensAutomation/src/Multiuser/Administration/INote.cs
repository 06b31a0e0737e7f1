using System;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Public interface for accessing history notes, i.e. annotations added to
   /// a history revision.
   /// </summary>
   public interface INote
   {
      /// <summary>
      /// Gets the user that created this annotation.
      /// </summary>
      string CreatedBy { get; }

      /// <summary>
      /// Gets the time in UTC that this annotation was added to the project history.
      /// </summary>
      DateTime CreationDateUtc { get; }

      /// <summary>
      /// Gets the annoation text.
      /// </summary>
      string Text { get; }
    }
}
