/*
 * Exercises the repository-level calls of the facade on the shared host: ping and server info,
 * creating, listing, describing and deleting projects, and import and export round trips. The
 * first test checks that info sent with a "text" key reads back as "comment", and that
 * GetProjectInfos adds the project name. The second imports a built folder as a project with one
 * revision, exports it, imports the export under a new name and downloads that copy to compare a
 * file. It then checks that a taken name, a name with an invalid character and a missing folder
 * are refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Client
{
    /// <summary>
    /// The repository server through the facade: ping, info, projects and their info, import.
    /// </summary>
    [Collection(ClientCollection.Name)]
    public class ServerTests
    {
        private readonly RepositoryServerHost m_Server;

        public ServerTests(RepositoryServerHost server)
        {
            m_Server = server;
        }

        [Fact]
        public void PingInfoCreateListUpdateAndDelete()
        {
            var facade = m_Server.Facade;
            // Ping returning without an exception is itself the check that the server answers.
            facade.Ping(m_Server.Address);
            var info = facade.GetServerInfo(m_Server.Address);
            Assert.False(string.IsNullOrEmpty(info.Description));

            // Unlike NewProject, this name is fixed rather than made unique, so the test deletes
            // the project again before it ends.
            var project = facade.CreateProject(m_Server.Address, "Line 1");
            Assert.Contains("Line 1", facade.GetProjects(m_Server.Address));
            // The info goes in with "text" and comes back as "comment"; projectVersion is kept
            // under its own key.
            facade.UpdateProjectInfo(project, "{\"text\":\"First line\",\"projectVersion\":\"V19\"}");
            Assert.Contains("\"comment\":\"First line\"", facade.GetProjectInfo(project));
            Assert.Contains(facade.GetProjectInfos(m_Server.Address), x => x.Contains("\"name\":\"Line 1\"") && x.Contains("\"projectVersion\":\"V19\""));

            Assert.True(facade.DeleteProject(project));
            Assert.DoesNotContain("Line 1", facade.GetProjects(m_Server.Address));
            // After deletion the address no longer resolves, and reading its info throws rather
            // than returning empty.
            Assert.Throws<ProjectNotFoundException>(() => facade.GetProjectInfo(project));
        }

        [Fact]
        public void ImportMakesAProjectOfTheFolderWithItsFirstRevision()
        {
            var facade = m_Server.Facade;
            var local = TestPlaces.NewFolder("client-import-");
            try
            {
                // Six characters of a new GUID keep the folder name unique on the shared server;
                // that folder name becomes the project name below.
                var folder = Path.Combine(local, "Imported " + Guid.NewGuid().ToString("N").Substring(0, 6));
                Directory.CreateDirectory(Path.Combine(folder, "Sub"));
                File.WriteAllText(Path.Combine(folder, "Plant.amc16"), "plant");
                File.WriteAllText(Path.Combine(folder, "Sub", "a.txt"), "a");
                var project = new ProjectAddress(Path.GetFileName(folder), m_Server.Address);

                // Import creates the project, stores the info and uploads the folder as revision 1
                // with the project lock left free, as the state checks show.
                facade.ImportProject(project, folder, "{\"text\":\"Initial Upload\",\"projectVersion\":\"V19\"}", CancellationToken.None, new Progress<string>());

                Assert.Contains(project.Name, facade.GetProjects(m_Server.Address));
                Assert.Contains("\"comment\":\"Initial Upload\"", facade.GetProjectInfo(project));
                var state = facade.GetProjectState(project);
                Assert.Equal(1, state.LastRevision);
                Assert.Equal(-1, state.ProjectLockOwner);

                // The complete export takes the info and the last revision; importing it gives an
                // equal project.
                var export = Path.Combine(local, "export");
                facade.ExportProject(project, new DirectoryInfo(export), CancellationToken.None, null);
                // The export places the revision's files under a Project subfolder next to the
                // exported info.
                Assert.Equal("plant", File.ReadAllText(Path.Combine(export, "Project", "Plant.amc16")));
                var copy = new ProjectAddress(project.Name + " copy", m_Server.Address);
                facade.ImportProject(copy, export, "{\"text\":\"copy\"}", CancellationToken.None, null);
                var downloaded = Path.Combine(local, "downloaded");
                Directory.CreateDirectory(downloaded);
                // Workspace 0 is used without CreateWorkspace; Download fills the folder with the
                // copy's last revision, subfolders included.
                facade.Download(new WorkspaceAddress(0, copy), new DirectoryInfo(downloaded), CancellationToken.None, null);
                Assert.Equal("a", File.ReadAllText(Path.Combine(downloaded, "Sub", "a.txt")));

                // The name is taken now; a name with a character no folder may hold is refused
                // before the server is asked.
                Assert.Throws<ProjectExistsException>(() => facade.ImportProject(project, folder, "{}", CancellationToken.None, null));
                Assert.Throws<ProjectNameHasInvalidChars>(() => facade.ImportProject(new ProjectAddress("a|b", m_Server.Address), folder, "{}", CancellationToken.None, null));
                // A missing source folder throws DirectoryNotFoundException, and no project named
                // Nowhere is left behind.
                Assert.Throws<DirectoryNotFoundException>(() => facade.ImportProject(new ProjectAddress("Nowhere", m_Server.Address), Path.Combine(local, "missing"), "{}", CancellationToken.None, null));
                Assert.DoesNotContain("Nowhere", facade.GetProjects(m_Server.Address));
            }
            finally
            {
                TestPlaces.TryDelete(local);
            }
        }
    }
}
