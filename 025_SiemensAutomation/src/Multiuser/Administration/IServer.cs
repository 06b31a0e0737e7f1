using System;
using System.Collections.Generic;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Portal.Server.Administration;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// A connected Multiuser Server. Projects lists names only; GetProject turns a name into a full
   /// project object, and the returned type may be a more specific implementation. ProjectDeleted
   /// is raised when the server itself deletes a project, not only when DeleteProject is called
   /// here.
   /// </summary>
   public interface IServer : IRightsManagement, IAlertManagerProvider
   {
      /// <summary>
      /// Occurs when the project is deleted by Multiuser Server.
      /// </summary>
      event EventHandler<ProjectChangedEventArgs> ProjectDeleted;

      /// <summary>
      /// Gets the address.
      /// </summary>
      ServerAddress Address { get; }

      /// <summary>
      /// Gets the server info
      /// </summary>
      ServerInfo ServerInfo { get; }

      /// <summary>
      /// Gets the names of the projects.
      /// </summary>
      IEnumerable<string> Projects { get; }

      /// <summary>
      /// Gets the project.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns>Gets the Project. The type of the result can contain inner type.</returns>
      IProject GetProject(string name);

      /// <summary>
      /// Deletes the project.
      /// </summary>
      /// <param name="project">The project.</param>
      void DeleteProject(IProject project);
   }
}
