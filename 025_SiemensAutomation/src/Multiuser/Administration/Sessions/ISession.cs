namespace Siemens.Automation.Multiuser.Administration.Sessions
{
   /// <summary>
   /// Represents a session, which has accessed a Multiuser Project.
   /// </summary>
   public interface ISession
   {
      /// <summary>
      /// Gets the project, this session has accessed.
      /// </summary>
      IProject Project { get; }

      /// <summary>
      /// The id of this session.
      /// </summary>
      int Id { get; }

      /// <summary>
      /// The revision, on which this session is working.
      /// </summary>
      int Revision { get; }

      /// <summary>
      /// The user, who has started the session.
      /// </summary>
      string UserName { get; }

      /// <summary>
      /// The computer, from which this session locked the project.
      /// </summary>
      string ComputerName { get; }

      /// <summary>
      /// The Multiuser path which this session uses to retrieve project data.
      /// </summary>
      string Path { get; }

      /// <summary>
      /// Gets a value indicating whether this session owns the project lock.
      /// </summary>
      bool IsProjectLockOwner { get; }

      /// <summary>
      /// Moves the working directory of this session to the specified local folder.
      /// </summary>
      /// <param name="computerName">Name of the computer, where this session is working.</param>
      /// <param name="localPath">The local path, where this session should store project changes. The path must exist.</param>
      void Move(string computerName, string localPath);
   }
}
