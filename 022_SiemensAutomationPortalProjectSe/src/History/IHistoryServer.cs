using System;
using System.Collections.Generic;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.History
{
    /// <summary>
    /// The history of the revisions: the change data an upload sends, the history entry of each
    /// revision and the revision notes.
    /// </summary>
    internal interface IHistoryServer
    {
        void PrepareQueueingChangeData(int clientWorkspaceId);

        void QueueChangeData(int clientWorkspaceId, ChangeDataDo[] changeData);

        void ClearQueuedChangeData(int clientWorkspaceId);

        IEnumerable<ChangeDataDo> GetQueuedChangeData(int clientWorkspaceId);

        void AddHistory(int revisionNumber, int workspaceId, string customData);

        HistoryDo[] GetHistory(int fromRevision, int toRevision);

        ChangeDataPageDo GetChangeData(int revision, long currentSyncId);

        void AddRevisionNote(int revisionNumber, string createdBy, DateTime creationDate, string text);

        RevisionNotePageDo GetRevisionNotes(int revision, long currentSyncId);
    }
}
