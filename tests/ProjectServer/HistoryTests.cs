/*
 * Uploads two revisions with change data and reads them back through the history and change data
 * queries of the V30 client. The project lock is held for both uploads and released in finally.
 * History is read by revision range, and change data by revision and sync position, where reading
 * from the last returned position gives no further changes. A second test checks that putting
 * change data is refused while no upload is running.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// The history entry and the change data of each revision.
    /// </summary>
    public class HistoryTests : IClassFixture<ProjectServerFixture>
    {
        private readonly ProjectServerFixture m_Fixture;

        public HistoryTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void Each_revision_has_its_history_entry_and_the_change_data_its_upload_sent()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            var motor = new ChangeDataDo { ObjectId = Guid.NewGuid(), ChangeType = ChangeType.Create, ObjectName = "Motor", ObjectType = "Device" };
            var valve = new ChangeDataDo { ObjectId = Guid.NewGuid(), ChangeType = ChangeType.Edit, ObjectName = "Valve", ObjectType = "Block" };
            var pump = new ChangeDataDo { ObjectId = Guid.NewGuid(), ChangeType = ChangeType.Delete, ObjectName = "Pump", ObjectType = null };
            Assert.True(client.TryAcquireProjectLock(workspace));
            int first, second;
            try
            {
                // Motor and valve are sent with the first upload and pump with the second, and
                // each call gives back its revision number.
                first = ProjectTransfer.Upload(client, workspace, m_Fixture.NewFolder(), "{\"comment\":\"one\"}", motor, valve);
                second = ProjectTransfer.Upload(client, workspace, m_Fixture.NewFolder(), "{\"comment\":\"two\"}", pump);
            }
            finally
            {
                client.ReleaseProjectLock(workspace);
            }

            // The range leaves out its upper end.
            var history = client.GetHistory(first, second + 1);
            // The revisions are sorted here because the order in which history entries are
            // returned is not checked.
            Assert.Equal(new[] { first, second }, history.Select(h => h.Revision).OrderBy(r => r).ToArray());
            var firstEntry = history.Single(h => h.Revision == first);
            Assert.Equal(workspace, firstEntry.WorkspaceId);
            Assert.Equal("{\"comment\":\"one\"}", firstEntry.CustomData);
            // The entry's Guids are the ObjectIds of the change data sent with that upload.
            Assert.Equal(new[] { motor.ObjectId, valve.ObjectId }.OrderBy(g => g), firstEntry.Guids.OrderBy(g => g));
            // With second as the upper end, only the first revision remains.
            Assert.Equal(new[] { first }, client.GetHistory(first, second).Select(h => h.Revision).ToArray());

            // Position 0 reads the revision's change data from its start.
            var changes = client.GetChangeData(first, 0);
            Assert.False(changes.HasMore);
            var sent = new[] { motor, valve };
            // The changes are compared as tuples ordered by name, so the server's return order
            // does not matter.
            Assert.Equal(sent.Select(c => (c.ObjectId, c.ChangeType, c.ObjectName, c.ObjectType)).OrderBy(c => c.ObjectName),
                changes.Changes.Select(c => (c.ObjectId, c.ChangeType, c.ObjectName, c.ObjectType)).OrderBy(c => c.ObjectName));
            Assert.Equal(pump.ObjectId, client.GetChangeData(second, 0).Changes.Single().ObjectId);
            // Reading again from the returned LastSyncPosition gives nothing, since no change
            // follows it.
            Assert.Empty(client.GetChangeData(first, changes.LastSyncPosition).Changes);
        }

        [Fact]
        public void Change_data_without_a_running_upload_is_refused()
        {
            int workspace = m_Fixture.CreateWorkspace();

            // No StartUpload precedes this call, so the server refuses it.
            Assert.Throws<FaultException<OperationNotRunningFault>>(() => m_Fixture.Client.PutChangeData(workspace, new[] { new ChangeDataDo { ObjectId = Guid.NewGuid(), ChangeType = ChangeType.Create } }));
        }
    }
}
