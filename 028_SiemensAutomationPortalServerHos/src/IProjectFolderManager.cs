namespace Siemens.Automation.Portal.Server.Host
{
    /// <summary>
    /// Keeps the project folders below the repository's projects folder.
    /// </summary>
    internal interface IProjectFolderManager
    {
        /// <summary>
        /// Throws ProjectNameTooLongException or ProjectAlreadyExistsException.
        /// </summary>
        void CreateProjectDirectory(string projectName);

        /// <summary>
        /// Renames the project's folder out of the way; throws ProjectFolderDeletingException.
        /// </summary>
        void MarkAsDeleted(string projectName);

        /// <summary>
        /// Removes the folders MarkAsDeleted left.
        /// </summary>
        void PurgeDeletedProjectFolders();
    }
}
