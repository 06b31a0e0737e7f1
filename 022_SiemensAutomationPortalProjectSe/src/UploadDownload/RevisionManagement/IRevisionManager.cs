using System.Collections.Generic;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement
{
    /// <summary>
    /// The stored revisions of the project and the inboxes uploads are written into.
    /// </summary>
    internal interface IRevisionManager
    {
        DeltaJobs DownloadJobs { get; }

        DeltaJobs UploadJobs { get; }

        void SetRetainRevision(int revision, bool retain);

        bool DeleteRevisions(IEnumerable<int> revisionNumbers);

        RevisionInfo[] GetRevisions();

        bool RevisionExists(int revision);

        int GetMinimumRevisionToMaintain();

        string GetRevisionDownloadPath(int revision);

        string GetRevisionUploadPath();

        void EndUpload(string inbox);

        void CancelUpload(string inbox);

        int GetLastRevision();
    }
}
