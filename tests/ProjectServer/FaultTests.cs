/*
 * Checks that argument errors and unsupported transfer options raised in the server reach the
 * client as the typed FaultException of each contract. Argument faults carry the original
 * exception type and message, and transfer option faults carry the supported options. Most
 * requests go through the fixture's V30 client. V14 and V15 channels are opened separately and
 * closed in a finally block, so a failing assert does not leave them open.
 */
using System;
using System.ServiceModel;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// A request with wrong arguments reaches the client as the typed fault its contract
    /// declares, through the project server's error handler, in every contract version.
    /// </summary>
    public class FaultTests : IClassFixture<ProjectServerFixture>
    {
        private readonly ProjectServerFixture m_Fixture;

        public FaultTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void Wrong_arguments_come_back_as_invalid_project_argument_faults()
        {
            var client = m_Fixture.Client;

            // The server rejects -1 as a workspace id with ArgumentOutOfRangeException, and the
            // fault carries the full type name and message of that exception.
            var outOfRange = Assert.Throws<FaultException<InvalidProjectArgumentFault>>(() => client.GetWorkspace(-1));
            Assert.Equal(typeof(ArgumentOutOfRangeException).FullName, outOfRange.Detail.ExceptionType);
            Assert.Contains("workspaceId", outOfRange.Detail.ExceptionMessage);

            // A null init data object comes back as ArgumentNullException.
            var missing = Assert.Throws<FaultException<InvalidProjectArgumentFault>>(() => client.CreateWorkspace(null));
            Assert.Equal(typeof(ArgumentNullException).FullName, missing.Detail.ExceptionType);
            // The workspace is created first, so only the null transfer options are wrong in this
            // call.
            Assert.Throws<FaultException<InvalidProjectArgumentFault>>(() => client.StartUpload(m_Fixture.CreateWorkspace(), null));

            // The channel stays usable after a fault.
            client.Ping();
        }

        [Fact]
        public void Transfer_options_the_server_cannot_serve_come_back_with_what_it_supports()
        {
            var client = m_Fixture.Client;
            int workspace = m_Fixture.CreateWorkspace();
            // The project lock is taken for the transfers and released in finally, even when an
            // assert fails.
            Assert.True(client.TryAcquireProjectLock(workspace));
            try
            {
                var delta = Assert.Throws<FaultException<IncompatibleTransferOptionsFault>>(() =>
                    client.StartUpload(workspace, new TransferOptions { DeltaVersion = 99, CompressionStrategy = "Deflate" })).Detail;
                // Only the delta version is flagged, because Deflate compression is accepted.
                Assert.Equal(TransferOptionIncompatibilities.DeltaVersion, delta.Incompatibilities);
                // The fault lists the supported delta versions, among them the one ProjectTransfer
                // uses.
                Assert.Contains(ProjectTransfer.Delta.Version, delta.SupportedDeltaVersions);

                // Here the delta version is valid and only Zip is refused, so CompressionStrategy
                // is flagged alone and Deflate is listed as supported.
                var compression = Assert.Throws<FaultException<IncompatibleTransferOptionsFault>>(() =>
                    client.StartDownload(workspace, new byte[0], 0, new TransferOptions { DeltaVersion = ProjectTransfer.Delta.Version, CompressionStrategy = "Zip" })).Detail;
                Assert.Equal(TransferOptionIncompatibilities.CompressionStrategy, compression.Incompatibilities);
                Assert.Contains("Deflate", compression.SupportedCompressionStrategies);
            }
            finally
            {
                client.ReleaseProjectLock(workspace);
            }
        }

        [Fact]
        public void Older_contract_versions_get_the_same_typed_fault()
        {
            var v14 = m_Fixture.Server.Open<IProjectContractV14>(PathProvider.GetProjectContractPath(ProjectContractVersion.V14));
            var v15 = m_Fixture.Server.Open<IProjectContractV15>(PathProvider.GetProjectContractPath(ProjectContractVersion.V15));
            try
            {
                // Both older contracts report the rejected id 64 through the same fault type and
                // exception type as V30.
                Assert.Equal(typeof(ArgumentOutOfRangeException).FullName, Assert.Throws<FaultException<InvalidProjectArgumentFault>>(() => v14.GetWorkspace(64)).Detail.ExceptionType);
                Assert.Equal(typeof(ArgumentOutOfRangeException).FullName, Assert.Throws<FaultException<InvalidProjectArgumentFault>>(() => v15.GetWorkspace(64)).Detail.ExceptionType);
            }
            finally
            {
                ProjectServerProcess.CloseChannel(v14);
                ProjectServerProcess.CloseChannel(v15);
            }
        }
    }
}
