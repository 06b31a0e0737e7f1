namespace Siemens.Automation.Portal.Project.Server.UploadDownload
{
    /// <summary>
    /// Uploads of project data from a client workspace; each one ends in a new revision.
    /// </summary>
    internal interface IUploadServer
    {
        /// <summary>
        /// Returns the fingerprints of the revision the upload is based on.
        /// </summary>
        byte[] StartUpload(int clientWorkspaceId, int contractVersion, string compressionStrategyName);

        byte[] StartUpload(int clientWorkspaceId, int contractVersion);

        void PutChunk(int clientWorkspaceId, byte[] data);

        /// <summary>
        /// Returns the number of the revision the upload made.
        /// </summary>
        int End(int clientWorkspaceId);

        void Cancel(int clientWorkspaceId);

        int GetLastRevision();
    }
}
