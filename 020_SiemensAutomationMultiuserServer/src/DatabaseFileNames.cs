/*
 * File names of the server's databases, one constant per store: projects, users, workspaces,
 * locks, lock journal, history, custom data and access control.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public static class DatabaseFileNames
    {
        public const string ProjectDatabase = "projects.db";
        public const string UserAccessDatabase = "user.db";

        public const string WorkspaceDatabase = "workspace.db";
        public const string LockDatabase = "lock.db";
        public const string LockJournalDatabase = "lockjournal.db";
        public const string HistoryDatabase = "history.db";

        /// <summary>
        /// Capitalized unlike most others; on case-sensitive file systems the exact spelling
        /// matters.
        /// </summary>
        public const string CustomdataDatabase = "Customdata.db";

        public const string AccessControlDatabase = "AccessControl.db";
    }
}
