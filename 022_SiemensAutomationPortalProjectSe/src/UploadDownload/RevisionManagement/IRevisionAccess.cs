namespace Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement
{
    /// <summary>
    /// The file-system operations on revision folders and their retention files.
    /// </summary>
    internal interface IRevisionAccess
    {
        void CopyRevision(string sourcePath, string destinationPath);

        /// <summary>
        /// Makes the destination revision equal to the source revision.
        /// </summary>
        void DeltaRevision(string sourcePath, string destinationPath);

        void RenameRevision(string oldName, string newName);

        void CreateRevision(string path);

        void DeleteRevision(string path);

        /// <summary>
        /// The folder names below the project root, newest revision first.
        /// </summary>
        string[] GetRevisions(string projectRoot);

        long GetRevisionSize(string name);

        bool RetentionFileExists(string path);

        void CreateRetentionFile(string path);

        void DeleteRetentionFile(string path);
    }
}
