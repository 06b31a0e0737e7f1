/*
 * Holds fixed English strings for the titles, questions and labels of the administration dialogs
 * and pages. Each string is a read-only static property, so callers use it like a resource
 * accessor and any text can be changed here without touching them. Most entries come in groups for
 * one dialog: a title, then a question or description.
 */
namespace Siemens.Automation.Portal.Server.Administration.ViewModel.Resources
{
    /// <summary>
    /// The texts of the administration's dialogs and pages. No resource file was shipped; these are
    /// the plain words their names give.
    /// </summary>
    public static class UITexts
    {
        /// <summary>
        /// The three AccessDenied texts form one dialog. The description ends with a colon, so the
        /// names of the refused users follow it, and the question comes last.
        /// </summary>
        public static string AccessDeniedAddingUserTitle => "Access denied";
        public static string AccessDeniedAddingUserDescription => "You are not allowed to add the following users:";
        public static string AccessDeniedAddingUserQuestion => "Do you want to add the other users?";
        public static string DeleteAlert => "Delete alert";
        public static string DoYouReallyWantToDeleteTheAlert => "Do you really want to delete the alert?";
        public static string DeleteProject => "Delete project";
        public static string DoYouReallyWantToDeleteTheProject => "Do you really want to delete the project?";
        public static string DeleteRevision => "Delete revision data";
        public static string DeleteRevisionConfirmationMessage => "Do you really want to delete the data of the selected revisions?";
        public static string DeleteRevisionsInformationMessage => "The data of the latest revision, of retained revisions and of revisions without data is not deleted.";
        public static string DeleteSession => "Delete session";
        public static string DoYouReallyWantToDeleteTheSession => "Do you really want to delete the selected sessions?";
        /// <summary>
        /// This is a composite format string: {0} takes the folder path. For example, string.Format
        /// with C:\Export gives: The folder "C:\Export" could not be found.
        /// </summary>
        public static string Directory0CouldNotBeFound => "The folder \"{0}\" could not be found.";
        public static string DirectoryNotFound => "Folder not found";
        public static string DivergentDataCheckText => "Check for divergent data";
        public static string DoNotShowThisMessageAgain => "Do not show this message again";
        public static string DoYouReallyWantToExportToANonEmptyFolder => "The folder is not empty. Do you really want to export the revision to it?";
        public static string DoYouReallyWantToReleaseRevision => "Do you really want to release the revision? Its data may then be deleted.";
        public static string DoYouReallyWantToRemoveTheServer => "Do you really want to remove the server from the list?";
        public static string DoYouWantToContinue => "Do you want to continue?";
        public static string ExportRevision => "Export revision";
        public static string InSession => "in session";
        public static string Locked => "Locked";
        public static string LockedBy => "Locked by";
        public static string Unlocked => "Unlocked";
        public static string ModificationTriggersDeletion => "The user is removed from the role.";
        public static string ModificationTriggersDemotion => "The user is moved to the next lower role.";
        public static string ModificationTriggersPromotion => "The user is moved to the next higher role.";
        public static string ModificationTriggersRestart => "The change restarts the server's services; open sessions are disconnected.";
        public static string OperationAffectsCurrentUser => "The change affects your own access.";
        /// <summary>
        /// It starts with a space, so it can be joined straight after another sentence. For
        /// example, OperationAffectsCurrentUser plus this text gives "The change affects your own
        /// access. The user's access changes at once."
        /// </summary>
        public static string OperationAffectsUserAccess => " The user's access changes at once.";
        public static string ReleaseRevision => "Release revision";
        public static string RemoveLock => "Remove project lock";
        public static string DoYouReallyWantToRemoveTheLock => "Do you really want to remove the project lock? Changes of the session holding it may be lost.";
        public static string RemoveServer => "Remove server";
        /// <summary>
        /// This title and eight other titles here also name the rows of the confirmation settings,
        /// through ConfirmationViewModel.Text, so changing one of them also renames that row.
        /// </summary>
        public static string UserManagement => "User management";
    }
}
