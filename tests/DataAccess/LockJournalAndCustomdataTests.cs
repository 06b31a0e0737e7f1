/*
 * Tests two position-based stores that clients read step by step. The lock journal appends records
 * of object, revision and workspace ids. It returns them from a given position together with the
 * position to ask for next, reports which objects changed after a revision, and can be rewritten
 * from a reduced set of records. The custom data store gives each entry an id and refuses entries
 * not based on the latest entry for their object. It pages from a position, marks removals with id
 * -1 and drops superseded rows on its next Initialize.
 */
using System;
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    public class LockJournalAndCustomdataTests
    {
        [Fact]
        public void LockJournalIsWrittenReadFromPositionsAndFlattened()
        {
            using (var folder = new DatabaseFolder())
            {
                var journal = folder.Project().Get<ILockJournalDataProvider>();
                var a = Guid.NewGuid();
                var b = Guid.NewGuid();
                var c = Guid.NewGuid();

                journal.Append(new[]
                {
                    new LockJournalRecordV14 { ObjectId = a, Revision = 1, WorkspaceIds = new[] { 0 } },
                    new LockJournalRecordV14 { ObjectId = b, Revision = 2, WorkspaceIds = new[] { 0, 1 } },
                });
                // An empty workspace id list is accepted, and the record is still returned by a
                // sync.
                journal.Append(new[] { new LockJournalRecordV14 { ObjectId = c, Revision = 3, WorkspaceIds = new int[0] } });

                // Position 1 returns all three records in append order.
                var all = journal.TrySyncLockInfos(1);
                Assert.True(all.Succeed);
                Assert.Equal(new[] { a, b, c }, all.LockJournalInfos.Select(r => r.ObjectId));
                Assert.Equal(new[] { 0, 1 }, all.LockJournalInfos[1].WorkspaceIds);
                // Reading from a record's own position includes that record.
                var fromSecond = journal.TrySyncLockInfos(all.LockJournalInfos[1].Position);
                Assert.Equal(new[] { b, c }, fromSecond.LockJournalInfos.Select(r => r.ObjectId));
                // LastSyncPosition is one past the last returned record's position, the value to
                // pass on the next call.
                Assert.Equal(all.LockJournalInfos[2].Position + 1, fromSecond.LastSyncPosition);
                // Past the end: nothing more, and the client stays where it is.
                var upToDate = journal.TrySyncLockInfos(fromSecond.LastSyncPosition);
                Assert.True(upToDate.Succeed);
                Assert.Empty(upToDate.LockJournalInfos);

                // These are the objects whose revision is above 1: b at 2 and c at 3. Ordering
                // them by their place in a, b, c lets the test compare without relying on the
                // returned order.
                Assert.Equal(new[] { b, c }, journal.GetNewerThan(1).OrderBy(g => Array.IndexOf(new[] { a, b, c }, g)));

                // Clean-up: the journal is rewritten from the records still needed.
                journal.Flatten(new[] { new LockJournalRecordV14 { ObjectId = b, Revision = 2, WorkspaceIds = new[] { 1 } } });
                var flattened = journal.GetAll().ToArray();
                // Only b remains, now with workspace 1 alone instead of 0 and 1.
                Assert.Equal(new[] { b }, flattened.Select(r => r.ObjectId));
                Assert.Equal(new[] { 1 }, flattened[0].WorkspaceIds);
                // The rewritten record has a position from which a client can sync.
                Assert.Equal(new[] { b }, journal.TrySyncLockInfos(flattened[0].Position).LockJournalInfos.Select(r => r.ObjectId));
            }
        }

        [Fact]
        public void CustomdataIsWrittenPagedReadNewerThanAndCleanedUp()
        {
            using (var folder = new DatabaseFolder())
            {
                var customdata = folder.Project().Get<ICustomdataPageProvider>();
                customdata.Initialize();
                var a = Guid.NewGuid();
                var b = Guid.NewGuid();

                // A base id of 0 means no earlier entry was read; the returned id is positive.
                var first = customdata.Add(new CustomdataRecord(0, a, "a1"));
                Assert.True(first > 0);
                // An entry made from the one last read of an object (its id) supersedes it.
                var last = customdata.Add(new[] { new CustomdataRecord(0, b, "b1"), new CustomdataRecord(first, a, "a2") });
                // Get returns only the newest entry for a, so a1 is no longer listed.
                Assert.Equal(new[] { "a2" }, customdata.Get(a).Select(r => r.CustomData));
                // GetNewerThan gives the entries with ids above first, in id order: b1, then a2.
                Assert.Equal(new[] { "b1", "a2" }, customdata.GetNewerThan(first).Select(r => r.CustomData));

                // Paging from first includes the entry at first, and the superseded a1 row is
                // still listed, giving a, b, a.
                var page = customdata.GetNext(first);
                Assert.True(page.Succeeded);
                Assert.False(page.HasMore);
                // As with the lock journal, the next position is one past the last id returned.
                Assert.Equal(last + 1, page.LastSyncPosition);
                Assert.Equal(new[] { a, b, a }, page.Records.Select(r => r.Guid));

                // Adding an entry older than the stored one for that object is refused.
                Assert.Equal(0, customdata.Add(new CustomdataRecord(first, a, "stale")));

                customdata.RemoveAllBy(b);
                // After RemoveAllBy, Get still returns one record for b, with id -1.
                Assert.Equal(-1, customdata.Get(b).Single().Id);
                // BatchRemove takes the records read for a and leaves the same -1 result.
                customdata.BatchRemove(customdata.Get(a));
                Assert.Equal(-1, customdata.Get(a).Single().Id);

                // Clean-up on start drops the superseded rows.
                Assert.Equal(1L, folder.Scalar("Customdata.db", "SELECT COUNT(*) FROM Customdata"));
                // A newly resolved provider is initialized here, and this is when the rows go.
                folder.Project().Get<ICustomdataPageProvider>().Initialize();
                Assert.Equal(0L, folder.Scalar("Customdata.db", "SELECT COUNT(*) FROM Customdata"));

                // A page whose last record has no object id still moves the position past it.
                var blank = customdata.Add(new CustomdataRecord(0, Guid.Empty, "blank"));
                Assert.Equal(blank + 1, customdata.GetNext(blank).LastSyncPosition);
            }
        }
    }
}
