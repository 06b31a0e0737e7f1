namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    /// <summary>
    /// Base class for tasks that are handling ACLs of repository
    /// </summary>
    abstract class AclAction : ExternalAction
    {
        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="feedback">Feedback object for use with new action</param>
        /// <param name="install">Commands to execute when installing</param>
        /// <param name="uninstall">Commands to execute when uninstalling</param>
        protected AclAction(IFeedback feedback, string install, string uninstall)
            : base(feedback, "icacls", install, uninstall, false)
        {
        }

        /// <summary>
        /// Returns command line to save ACLs of repository to file
        /// </summary>
        /// <param name="bakFileName">Name of the file to store ACLs</param>
        /// <param name="repositoryPath">Path to repository</param>
        /// <returns>Command line</returns>
        protected static string GetSaveCommand(string bakFileName, string repositoryPath)
        {
            // The backup file is written inside the repository itself. /t recurses into all
            // subfolders and /c keeps going past files that fail, so one locked file does not
            // abort the save.
            return "\"" + repositoryPath + "\" /save " +
                   " \"" + repositoryPath + "\\" + bakFileName + ".bak\" /t /c";
        }

        /// <summary>
        /// Returns command line to restore ACLs from file
        /// </summary>
        /// <param name="bakFileName">Name of the file to store ACLs</param>
        /// <param name="repositoryPath">Path to repository</param>
        /// <returns>Command line</returns>
        protected static string GetRestoreCommand(string bakFileName, string repositoryPath)
        {
            // The restore targets the parent folder because icacls stores entries relative to the
            // folder that was saved. Saving "C:\Repo" records them under "Repo", so they must be
            // restored against "C:\Repo\..". Uses the same .bak name and flags as the save.
            return "\"" + repositoryPath + "\\..\" /restore " +
                   " \"" + repositoryPath + "\\" + bakFileName + ".bak\" /t /c";
        }
    }
}
