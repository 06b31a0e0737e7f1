using System.Collections.Generic;
using Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload
{
    /// <summary>
    /// Downloads of a revision to a client workspace, and the stored revisions.
    /// </summary>
    internal interface IDownloadServer
    {
        void StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, int contractVersion, string compressionStrategyName);

        void StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, int contractVersion);

        byte[] GetChunk(int clientWorkspaceId);

        /// <summary>
        /// Returns the number of the downloaded revision.
        /// </summary>
        int End(int clientWorkspaceId);

        void Cancel(int clientWorkspaceId);

        RevisionInfo[] GetRevisions();

        void SetRetainRevision(int revision, bool retain);

        bool DeleteRevisions(IEnumerable<int> revisionNumbers);
    }
}
