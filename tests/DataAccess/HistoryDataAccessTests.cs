/*
 * Exercises the history store. A workspace first prepares a change-data queue and queues object
 * changes into it. CreateHistory then turns the queued changes into a numbered revision with its
 * custom text. The first test reads back revisions, paged change records, the shared string table
 * and revision notes. The second covers refused notes, unprepared or cleared queues, and a queue
 * larger than one statement can bind.
 */
using System;
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    public class HistoryDataAccessTests
    {
        [Fact]
        public void RevisionsAreWrittenWithChangeDataNotesAndStrings()
        {
            using (var folder = new DatabaseFolder())
            {
                var history = folder.Project().Get<IHistoryDataAccess>();
                var a = Guid.NewGuid();
                var b = Guid.NewGuid();

                // The queue belongs to workspace 3, the same id later passed to CreateHistory and
                // read back as WorkspaceId.
                history.PrepareQueueingChangeData(3);
                history.QueueChangeData(3, new[]
                {
                    new ChangeDataRecord { ObjectId = a, ChangeType = ChangeType.Create, ObjectName = "Block_1", ObjectType = "FB" },
                    new ChangeDataRecord { ObjectId = b, ChangeType = ChangeType.Edit, ObjectName = "Block_2", ObjectType = "FB" },
                });
                history.CreateHistory(1, 3, "first");
                // Each revision here is built from a queue prepared just before it.
                history.PrepareQueueingChangeData(3);
                history.QueueChangeData(3, new[] { new ChangeDataRecord { ObjectId = a, ChangeType = ChangeType.Delete } });
                history.CreateHistory(2, 3, "second");

                var one = history.GetHistory(1);
                Assert.Equal(3, one.WorkspaceId);
                Assert.Equal("first", one.CustomData);
                Assert.Equal(new[] { a, b }.OrderBy(g => g), one.Guids.OrderBy(g => g));
                // An unknown revision gives null rather than an exception.
                Assert.Null(history.GetHistory(7));
                // The two-argument overload, called with 1 and 3, lists revisions 1 and 2, the two
                // written above.
                Assert.Equal(new[] { 1, 2 }, history.GetHistory(1, 3).Select(h => h.Revision));

                // Change data comes in pages from a change id on.
                var page = history.GetChanges(1, 0, 1);
                // A count of 1 limits the page to one record, even though revision 1 has two.
                Assert.Single(page);
                // Starting one past the last returned change id continues without repeating it, so
                // the two pages together hold both changes.
                var rest = history.GetChanges(1, page[0].ChangeId + 1, 10);
                // Sorting by name keeps the test from relying on the order of change ids.
                var changes = page.Concat(rest).OrderBy(c => c.ObjectName).ToArray();
                Assert.Equal(new[] { "Block_1", "Block_2" }, changes.Select(c => c.ObjectName));
                Assert.Equal(new[] { ChangeType.Create, ChangeType.Edit }.ToList(), changes.Select(c => c.ChangeType).ToList());
                Assert.All(changes, c => Assert.Equal("FB", c.ObjectType));
                var deleted = history.GetChanges(2, 0, 10).Single();
                Assert.Equal(a, deleted.ObjectId);
                // The delete was queued without a name or type, and the missing name reads back as
                // an empty string.
                Assert.Equal(string.Empty, deleted.ObjectName);
                // Names and types are stored once each.
                Assert.Equal(3L, folder.Scalar("history.db", "SELECT COUNT(*) FROM Strings"));

                var created = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                // Two notes go on revision 1 with the same UTC time; they come back in creation
                // order, with author and time kept.
                history.CreateRevisionNote(1, "alice", created, "note one");
                history.CreateRevisionNote(1, "bob", created, "note two");
                var notes = history.GetRevisionNotes(1, 0, 10);
                Assert.Equal(new[] { "note one", "note two" }, notes.Select(n => n.Text));
                Assert.Equal(created, notes[0].CreationDateUtc);
                Assert.Equal("alice", notes[0].CreatedBy);
                // Paging from one past the first note's id leaves only the second note.
                Assert.Single(history.GetRevisionNotes(1, notes[0].NoteId + 1, 10));
            }
        }

        [Fact]
        public void ChangeDataRulesAreKept()
        {
            using (var folder = new DatabaseFolder())
            {
                var history = folder.Project().Get<IHistoryDataAccess>();

                // A note on a revision that does not exist is refused (foreign key to History).
                Assert.Throws<RevisionRecordNotFoundException>(() => history.CreateRevisionNote(9, "alice", DateTime.UtcNow, "text"));
                // A local-time DateTime.Now is refused with ArgumentException before the missing
                // revision 9 is noticed, so the time kind is checked first.
                Assert.Throws<ArgumentException>(() => history.CreateRevisionNote(9, "alice", DateTime.Now, "text"));

                // Queueing without a prepared queue fails; a cleared queue is gone.
                Assert.Throws<ChangeDataQueueNotPreparedDataAccessException>(() => history.QueueChangeData(1, new ChangeDataRecord[0]));
                history.PrepareQueueingChangeData(1);
                history.ClearQueuedChangeData(1);
                Assert.Throws<ChangeDataQueueNotPreparedDataAccessException>(() => history.QueueChangeData(1, new ChangeDataRecord[0]));

                // More objects than one statement may bind are queued in batches, in one transaction.
                var guids = Enumerable.Range(0, 2100).Select(i => Guid.NewGuid()).ToArray();
                history.PrepareQueueingChangeData(1);
                // Each record gets a distinct name from N0 to N2099, so the distinct count below
                // shows that every row was written.
                history.QueueChangeData(1, guids.Select((g, i) => new ChangeDataRecord { ObjectId = g, ChangeType = ChangeType.Create, ObjectName = "N" + i, ObjectType = "T" }).ToArray());
                // A null custom text is accepted.
                history.CreateHistory(1, 1, null);
                Assert.Equal(guids.OrderBy(g => g), history.GetHistory(1).Guids.OrderBy(g => g));
                // A page size of 5000 exceeds the 2100 changes, so one call returns them all.
                Assert.Equal(2100, history.GetChanges(1, 0, 5000).Select(c => c.ObjectName).Distinct().Count());
            }
        }
    }
}
