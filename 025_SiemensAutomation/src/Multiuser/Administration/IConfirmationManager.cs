using System;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Interface for handling confirmation 
   /// </summary>
   public interface IConfirmationManager
   {
      /// <summary>Loads the confirmation setting.
      /// </summary>
      /// <param name="confirmationName">Name of the confirmation.</param>
      /// <returns>The confirmation setting.</returns>
      bool LoadConfirmationSetting(ConfirmationName confirmationName);

      /// <summary>
      /// Saves the confirmation setting.
      /// </summary>
      /// <param name="confirmationName">Name of the confirmation.</param>
      /// <param name="skipDialog">if set to <c>true</c> [skip the confirmation dialog].</param>
      void SaveConfirmationSetting(ConfirmationName confirmationName, bool skipDialog);

      /// <summary>
      /// This event gets fired when a confirmation setting is changed.
      /// </summary>
      event EventHandler<ConfirmationSettingChangedEventArgs> ConfirmationSettingChanged;
   }

   /// <summary>
   /// Enumeration of the available confirmations.
   /// </summary>
   public enum ConfirmationName
   {
      /// <summary>
      /// User management. 
      /// The confirmation is shown, when the user try to close the user management without saving his modifications.
      /// </summary>
      UserManagement,

      /// <summary>
      /// Removing a Server from the Server list in TIA Portal.
      /// </summary>
      RemoveServer,

      /// <summary>
      /// Deleting one or more sessions
      /// </summary>
      DeleteSessions,

      /// <summary>
      /// Unlocking a project means removing the project lock from a user.
      /// </summary>
      UnlockProject,

      /// <summary>
      /// Deleting a project from a server.
      /// </summary>
      DeleteProject,

      /// <summary>
      /// Exporting a revision as single user project to a non-empty folder
      /// </summary>
      ExportRevisionToANonEmptyFolder,
      
      /// <summary>
      /// Deleting an alert
      /// </summary>
      DeleteAlert,

      /// <summary>
      /// Releasing a revision
      /// </summary>
      ReleaseRevision,

      /// <summary>
      /// Deleting a revision
      /// </summary>
      DeleteRevisionData,

      /// <summary>
      /// The name the view models use for <see cref="DeleteSessions"/>; both are one setting.
      /// </summary>
      DeleteSession = DeleteSessions,

      /// <summary>
      /// The name the view models use for <see cref="DeleteAlert"/>; both are one setting.
      /// </summary>
      Delete = DeleteAlert,

      /// <summary>
      /// The name the view models use for <see cref="ExportRevisionToANonEmptyFolder"/>; both are
      /// one setting.
      /// </summary>
      DeleteOrOverwriteFile = ExportRevisionToANonEmptyFolder,

      /// <summary>
      /// The name the view models use for <see cref="DeleteRevisionData"/>; both are one setting.
      /// </summary>
      HistoryDelete = DeleteRevisionData,

      /// <summary>
      /// The name the view models use for <see cref="UserManagement"/> (a change of the user
      /// management); both are one setting.
      /// </summary>
      UserManagementChangeRestart = UserManagement,
   }
}
