/*
 * Drives the communication facade into its failure cases and checks which exception each one
 * raises. The unreachable-server test uses a facade of its own, with an address on a free port and
 * an address with another scheme. The other tests use the shared server's facade with a project
 * name no project holds, a project that already has one revision, and a fresh project. The last
 * two tests also show that after a failed or cancelled transfer the next download or upload
 * succeeds.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Communication.Facade;
using Xunit;

namespace Siemens.Automation.Tests.Client
{
    [Collection(ClientCollection.Name)]
    public class FaultTests
    {
        private readonly RepositoryServerHost m_Server;

        public FaultTests(RepositoryServerHost server)
        {
            m_Server = server;
        }

        [Fact]
        public void AServerThatIsNotThereIsUnreachable()
        {
            // This test uses a facade of its own, disposed at the end, so failed connects leave
            // the shared facade untouched.
            using (var facade = new CommunicationFacade(null, null))
            {
                // TestPlaces.GetFreePort supplies the port, so no server is expected to listen
                // there.
                var nowhere = new ServerAddress(new Uri($"net.tcp://127.0.0.1:{TestPlaces.GetFreePort()}/"));
                Assert.Throws<ServerUnreachableException>(() => facade.Ping(nowhere));
                Assert.Throws<ServerUnreachableException>(() => facade.GetProjectState(new ProjectAddress("Any", nowhere)));
                // An address whose scheme is not net.tcp is reported as a bad request, not as
                // unreachable.
                Assert.Throws<BadRequestException>(() => facade.Ping(new ServerAddress(new Uri("ftp://127.0.0.1/"))));
            }
        }

        [Fact]
        public void AProjectThatIsNotThereIsNotFound()
        {
            // Six hex digits of a new Guid make a name that no existing project holds.
            var missing = new ProjectAddress("Missing " + Guid.NewGuid().ToString("N").Substring(0, 6), m_Server.Address);
            Assert.Throws<ProjectNotFoundException>(() => m_Server.Facade.GetProjectState(missing));
            Assert.Throws<ProjectNotFoundException>(() => m_Server.Facade.CreateWorkspace(missing, new WorkspaceInitData("PC", "/x")));
            Assert.Throws<ProjectNotFoundException>(() => m_Server.Facade.UpdateProjectInfo(missing, "{}"));
            // Deleting a missing project returns false instead of throwing.
            Assert.False(m_Server.Facade.DeleteProject(missing));
        }

        [Fact]
        public void FaultsTheServersSendArriveAsTheirExceptions()
        {
            var facade = m_Server.Facade;
            // The project starts at revision 1, which holds first.txt with the text "first", as
            // the download below shows.
            var project = m_Server.NewProjectWithRevision();
            var folder = TestPlaces.NewFolder("client-fault-");
            try
            {
                Assert.Throws<ProjectExistsException>(() => facade.CreateProject(m_Server.Address, project.Name));
                // A name of 200 characters exceeds the allowed project name length.
                Assert.Throws<ProjectNameTooLongException>(() => facade.CreateProject(m_Server.Address, new string('n', 200)));
                // Workspace 63 was never created; in the next call workspace 0 exists but revision
                // 42 does not.
                Assert.Throws<WorkspaceNotFoundException>(() => facade.DownloadRevision(new WorkspaceAddress(63, project), new DirectoryInfo(folder), 1, CancellationToken.None, null));
                Assert.Throws<RevisionNotFoundException>(() => facade.DownloadRevision(new WorkspaceAddress(0, project), new DirectoryInfo(folder), 42, CancellationToken.None, null));
                // A negative revision number is rejected as a bad request.
                Assert.Throws<BadRequestException>(() => facade.UpdateWorkspaceRevision(new WorkspaceAddress(0, project), -5));

                // A failed transfer leaves nothing running: the next one works.
                Assert.Equal(1, facade.Download(new WorkspaceAddress(0, project), new DirectoryInfo(folder), CancellationToken.None, null));
                Assert.Equal("first", File.ReadAllText(Path.Combine(folder, "first.txt")));
            }
            finally
            {
                // TryDelete runs in finally, so the folder is cleaned up even when an assertion
                // fails.
                TestPlaces.TryDelete(folder);
            }
        }

        [Fact]
        public void ACancelledUploadMakesNoRevision()
        {
            var facade = m_Server.Facade;
            var project = m_Server.NewProject();
            var workspace = new WorkspaceAddress(0, project);
            var folder = TestPlaces.NewFolder("client-cancel-");
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
                // The lock is taken once and held through both uploads; it is released only after
                // the second one.
                Assert.True(facade.TryAcquireProjectLock(workspace));
                using (var cancellation = new CancellationTokenSource())
                {
                    // The token is cancelled before Upload is called. ThrowsAny accepts subclasses
                    // such as TaskCanceledException.
                    cancellation.Cancel();
                    Assert.ThrowsAny<OperationCanceledException>(() => facade.Upload(workspace, new DirectoryInfo(folder), new ChangeData[0], "{}", cancellation.Token, null));
                }
                // Revision 0 is the new project's starting point and stays the last revision after
                // the cancelled upload.
                Assert.Equal(0, facade.GetProjectState(project).LastRevision);
                // The retry with a live token makes revision 1.
                Assert.Equal(1, facade.Upload(workspace, new DirectoryInfo(folder), new ChangeData[0], "{}", CancellationToken.None, null));
                facade.ReleaseProjectLock(workspace);
            }
            finally
            {
                TestPlaces.TryDelete(folder);
            }
        }
    }
}
