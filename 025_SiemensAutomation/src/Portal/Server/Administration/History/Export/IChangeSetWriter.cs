using System;

namespace Siemens.Automation.Portal.Server.Administration.History.Export
{
   /// <summary>
   /// Describes an object that can be used to write a change set.
   /// </summary>
   public interface IChangeSetWriter : IDisposable
   {
      /// <summary>
      /// Writes a single change to the history entry set.
      /// </summary>
      /// <param name="objectId">The ObjectId of the changed data object.</param>
      /// <param name="objectName">Optionally a descriptive name of the object.</param>
      /// <param name="change">Optionally a change qualifier.</param>
      /// <param name="objectType">Optionally an object type qualifier.</param>
      void AddChange(Guid objectId, string objectName = null, string change = null, string objectType = null);
   }
}
