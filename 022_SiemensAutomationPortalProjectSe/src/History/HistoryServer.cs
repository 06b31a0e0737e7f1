/*
 * Keeps revision history for the project server: client workspaces queue change lists, revisions
 * are recorded, and changes and revision notes are read back in pages. Each queued batch goes to
 * the data access as records and is also kept in memory per client workspace. Calls must run in
 * order: PrepareQueueingChangeData, then QueueChangeData, then GetQueuedChangeData or
 * ClearQueuedChangeData; queueing or reading without preparing throws
 * ChangeDataQueueNotPreparedException. Paged reads resume from a sync position one past the last
 * returned id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Server.Common.Utilities;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Project.Server.ServiceContract;
using ChangeType = Siemens.Automation.Project.Server.ServiceContract.ChangeType;

namespace Siemens.Automation.Portal.Project.Server.History
{
    internal sealed class HistoryServer : IHistoryServer
    {
        public HistoryServer(IHistoryDataAccess historyDataAccess)
        {
            m_HistoryDataAccess = historyDataAccess;
        }

        #region Implementation of IHistoryServer

        public void PrepareQueueingChangeData(int clientWorkspaceId)
        {
            m_HistoryDataAccess.PrepareQueueingChangeData(clientWorkspaceId);

            // GetOrAdd creates the list on first preparation, and Clear makes a repeated
            // preparation drop batches left from an earlier round.
            m_QueuedChangeData.GetOrAdd(clientWorkspaceId, () => new LinkedList<ChangeDataDo[]>()).Clear();
        }

        public void QueueChangeData(int clientWorkspaceId, ChangeDataDo[] changeData)
        {
            try
            {
                // ToChangeDataRecord runs for every item before the data access call, so an
                // unmapped change type throws ArgumentOutOfRangeException and nothing is sent; no
                // ChangeId is set here.
                m_HistoryDataAccess.QueueChangeData(clientWorkspaceId, changeData.Select(ToChangeDataRecord).ToArray());
            }
            catch (ChangeDataQueueNotPreparedDataAccessException ex)
            {
                throw new ChangeDataQueueNotPreparedException("", ex);
            }
            // This check runs after the data access call, so a workspace prepared there but not in
            // this dictionary has its records sent and still throws.
            if (!m_QueuedChangeData.TryGetValue(clientWorkspaceId, out var list))
            {
                throw new ChangeDataQueueNotPreparedException();
            }
            // The caller's array is stored, so later edits to its elements show up in
            // GetQueuedChangeData.
            list.AddLast(changeData);
        }

        public void ClearQueuedChangeData(int clientWorkspaceId)
        {
            if (m_QueuedChangeData.TryGetValue(clientWorkspaceId, out var list))
            {
                list.Clear();
            }
            m_HistoryDataAccess.ClearQueuedChangeData(clientWorkspaceId);
        }

        public IEnumerable<ChangeDataDo> GetQueuedChangeData(int clientWorkspaceId)
        {
            if (!m_QueuedChangeData.TryGetValue(clientWorkspaceId, out LinkedList<ChangeDataDo[]> list))
            {
                throw new ChangeDataQueueNotPreparedException();
            }

            if (!list.Any())
            {
                return Enumerable.Empty<ChangeDataDo>();
            }

            // Concat chains the batch arrays in queue order without copying them, so batches [a,b]
            // and [c] yield a,b,c. The chain holds the arrays and not the list, so a later Clear
            // does not empty a sequence already returned.
            IEnumerable<ChangeDataDo> concatenated = list.First().AsEnumerable();

            foreach (ChangeDataDo[] changeData in list.Skip(1))
            {
                concatenated = concatenated.Concat(changeData);
            }

            return concatenated;
        }

        public void AddHistory(int revisionNumber, int workspaceId, string customData)
        {
            m_HistoryDataAccess.CreateHistory(revisionNumber, workspaceId, customData);
            // Dictionary.Clear removes the keys of all client workspaces, not just workspaceId, so
            // each must call PrepareQueueingChangeData again before queueing.
            m_QueuedChangeData.Clear();
        }


        public HistoryDo[] GetHistory(int fromRevision, int toRevision)
        {
            return m_HistoryDataAccess.GetHistory(fromRevision, toRevision).Select(FromHistoryRecord).ToArray();
        }

        public ChangeDataPageDo GetChangeData(int revision, long currentSyncId)
        {
            // A negative sync id gives an empty final page at position 0 without querying.
            if (currentSyncId < 0)
            {
                return new ChangeDataPageDo { HasMore = false, LastSyncPosition = 0, Changes = Array.Empty<ChangeDataDo>() };
            }

            // One record beyond the page size is requested, so getting more than 30000 back shows
            // further data exists.
            ChangeDataRecord[] data = m_HistoryDataAccess.GetChanges(revision, currentSyncId, s_MaximumChangeDataPageSize + 1).ToArray();

            if (!data.Any())
            {
                return new ChangeDataPageDo { HasMore = false, LastSyncPosition = currentSyncId, Changes = Array.Empty<ChangeDataDo>() };
            }

            bool taken = data.Length > s_MaximumChangeDataPageSize;

            // Only the first segment is returned; taking two is enough to learn whether the size
            // limit split the data.
            ArraySegment<ChangeDataRecord>[] segments = data.SplitIntoSegments(s_MaxTransferSize, EstimateSize).Take(2).ToArray();

            bool split = segments.Length > 1;

            ArraySegment<ChangeDataRecord> segment = segments[0];

            // HasMore is true when the count limit or the size limit cut the result; a last
            // ChangeId of 41 gives position 42.
            return new ChangeDataPageDo
            {
                HasMore = (taken || split),
                LastSyncPosition = segment.Last().ChangeId + 1,
                Changes = segment.Select(ToChangeDataDo).ToArray()
            };
        }

        public void AddRevisionNote(int revisionNumber, string createdBy, DateTime creationDate, string text)
        {
            m_HistoryDataAccess.CreateRevisionNote(revisionNumber, createdBy, creationDate, text);
        }

        public RevisionNotePageDo GetRevisionNotes(int revision, long currentSyncId)
        {
            if (currentSyncId < 0)
            {
                // Unlike GetChangeData, a negative sync id here reports HasMore true at position
                // 0.
                return new RevisionNotePageDo { HasMore = true, LastSyncPosition = 0, Notes = Array.Empty<RevisionNoteDo>() };
            }

            // The query uses the change page limit of 30000, but only 100 notes are returned and
            // HasMore is true when more came back; an empty result keeps currentSyncId.
            List<RevisionNoteRecord> recordList = m_HistoryDataAccess.GetRevisionNotes(revision, currentSyncId, s_MaximumChangeDataPageSize);
            RevisionNoteRecord[] records = recordList.Take(s_MaximumRevisionNotePageSize).ToArray();

            return new RevisionNotePageDo
            {
                HasMore = recordList.Count > s_MaximumRevisionNotePageSize,
                LastSyncPosition = records.Length == 0 ? currentSyncId : (records.Last().NoteId + 1),
                Notes = records.Select(ToRevisionNoteDo).ToArray()
            };
        }

        #endregion

        private static HistoryDo FromHistoryRecord(HistoryRecord historyRecord)
        {
            return new HistoryDo
            {
                WorkspaceId = historyRecord.WorkspaceId,
                Revision = historyRecord.Revision,
                CustomData = historyRecord.CustomData,
                Guids = historyRecord.Guids
            };
        }

        private static ChangeDataRecord ToChangeDataRecord(ChangeDataDo changeDataDo)
        {
            return new ChangeDataRecord
            {
                ObjectId = changeDataDo.ObjectId,
                ChangeType = ConvertChangeType(changeDataDo.ChangeType),
                ObjectName = changeDataDo.ObjectName,
                ObjectType = changeDataDo.ObjectType
            };
        }

        private static ChangeDataDo ToChangeDataDo(ChangeDataRecord record)
        {
            return new ChangeDataDo
            {
                ObjectId = record.ObjectId,
                ChangeType = ConvertChangeType(record.ChangeType),
                ObjectName = record.ObjectName,
                ObjectType = record.ObjectType
            };
        }

        /// <summary>
        /// Both converters map the five values by name between the two ChangeType enums; any other
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        private static ChangeType ConvertChangeType(Siemens.Automation.Multiuser.Server.DataAccess.ChangeType changeType)
        {
            switch (changeType)
            {
                case Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Create:
                    return ChangeType.Create;
                case Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Edit:
                    return ChangeType.Edit;
                case Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Delete:
                    return ChangeType.Delete;
                case Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.User:
                    return ChangeType.User;
                case Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Unknown:
                    return ChangeType.Unknown;
                default:
                    throw new ArgumentOutOfRangeException(nameof(changeType), changeType, null);
            }
        }

        private static Siemens.Automation.Multiuser.Server.DataAccess.ChangeType ConvertChangeType(ChangeType changeType)
        {
            switch (changeType)
            {
                case ChangeType.Create:
                    return Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Create;
                case ChangeType.Edit:
                    return Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Edit;
                case ChangeType.Delete:
                    return Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Delete;
                case ChangeType.User:
                    return Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.User;
                case ChangeType.Unknown:
                    return Siemens.Automation.Multiuser.Server.DataAccess.ChangeType.Unknown;
                default:
                    throw new ArgumentOutOfRangeException(nameof(changeType), changeType, null);
            }
        }

        private static RevisionNoteDo ToRevisionNoteDo(RevisionNoteRecord record)
        {
            return new RevisionNoteDo
            {
                Revision = record.Revision,
                CreatedBy = record.CreatedBy,
                CreationDateUtc = record.CreationDateUtc,
                Text = record.Text
            };
        }

        /// <summary>
        /// Computed once on first use: the longest name of any ChangeType value, at two bytes per
        /// character.
        /// </summary>
        private static readonly Lazy<int> s_ChangeTypeSize = new Lazy<int>(() => Enum.GetValues(typeof(ChangeType)).Cast<ChangeType>().Select(x => x.ToString()).Select(EstimateSize).Max());

        /// <summary>
        /// Estimates bytes per record: 16 for two long-sized fields, the change type allowance, and
        /// two bytes per character of the two strings. A name "Motor" and a null type give 16 +
        /// allowance + 10 + 2.
        /// </summary>
        public int EstimateSize(ChangeDataRecord changeData)
        {
            return (sizeof(long) + sizeof(long))
                + s_ChangeTypeSize.Value
                + EstimateSize(changeData.ObjectName)
                + EstimateSize(changeData.ObjectType);
        }

        private static int EstimateSize(string str)
        {
            // A null string counts as one character, adding 2 bytes.
            return (str?.Length ?? 1) * sizeof(char);
        }

        private const int s_MaxTransferSize = 7 * 1024 * 1024;
        private const int s_MaximumChangeDataPageSize = 30000;
        private const int s_MaximumRevisionNotePageSize = 100;
        private readonly IHistoryDataAccess m_HistoryDataAccess;
        /// <summary>
        /// Keyed by client workspace id; each node holds one QueueChangeData batch in arrival
        /// order.
        /// </summary>
        private readonly IDictionary<int, LinkedList<ChangeDataDo[]>> m_QueuedChangeData = new Dictionary<int, LinkedList<ChangeDataDo[]>>();

    }
}
