using System;

namespace Siemens.Automation.Portal.Server.Administration.History
{
   /// <summary>
   /// Describes a change (i.e. a change to a data object) in a history revision.
   /// </summary>
   public interface IChange
   {
      /// <summary>
      /// Gets the ObjectId of the changed object.
      /// </summary>
      Guid ObjectId { get; }

      /// <summary>
      /// Gets the object name of the changed object.
      /// </summary>
      string ObjectName { get; }

      /// <summary>
      /// Gets an object type qualifier to describe the type of data.
      /// </summary>
      string ObjectType { get; }

      /// <summary>
      /// Gets a flag describing what was changed on this object.
      /// </summary>
      string ChangeType { get; }
   }
}
