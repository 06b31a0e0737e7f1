/*
 * Declares the history store contract and the table and column names behind it. Change data is
 * queued per workspace through the Prepare, Queue and Clear methods. History entries and revision
 * notes are both keyed by revision number. A tmpChangeData table name sits beside the permanent
 * ChangeData one.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IHistoryDataAccess
    {
        void PrepareQueueingChangeData(int workspaceId);

        void ClearQueuedChangeData(int workspaceId);

        void QueueChangeData(int workspaceId, ChangeDataRecord[] changes);

        void CreateHistory(int revision, int workspaceId, string customData);

        /// <summary>
        /// Returns every record in a revision range, while the overload below returns a single
        /// revision.
        /// </summary>
        List<HistoryRecord> GetHistory(int fromRevision, int toRevision);

        HistoryRecord GetHistory(int revision);

        /// <summary>
        /// Reads a revision's changes in batches bounded by minimumChangeId and limit, rather than
        /// all at once.
        /// </summary>
        List<ChangeDataRecord> GetChanges(int revision, long minimumChangeId, int limit);

        void CreateRevisionNote(int revision, string createdBy, DateTime creationDate, string text);

        /// <summary>
        /// Same batching as GetChanges, but bounded by note id.
        /// </summary>
        List<RevisionNoteRecord> GetRevisionNotes(int revision, long minimumNoteId, int limit);
    }

    internal static class HistoryTableNames
    {
        public const string History = "History";
        /// <summary>
        /// Guids and Strings each pair an id column with a value column; see GuidsColumn and
        /// StringsColumn.
        /// </summary>
        public const string Guids = "Guids";
        public const string ChangeData = "ChangeData";
        public const string RevisionNotes = "RevisionNotes";
        public const string Strings = "Strings";
        /// <summary>
        /// The tmp prefix sets this table apart from the permanent ChangeData table.
        /// </summary>
        public const string TempChangeData = "tmpChangeData";
    }

    internal static class GuidsColumn
    {
        public const string GuidId = "GuidId";
        public const string Guid = "Guid";
    }

    internal static class HistoryColumn
    {
        public const string WorkspaceId = "WorkspaceId";
        public const string CustomData = "CustomData";
        public const string Revision = "Revision";
    }

    internal static class RevisionNotesColumn
    {
        public const string NoteId = "NoteId";
        public const string Revision = "Revision";
        public const string CreatedBy = "CreatedBy";
        public const string CreationDate = "CreationDate";
        public const string Text = "Text";
    }

    internal static class StringsColumn
    {
        public const string StringId = "StringId";
        public const string String = "String";
    }
}
