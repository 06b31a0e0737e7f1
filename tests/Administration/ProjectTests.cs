/*
 * Drives the administration's view models against the repository server shared by the
 * Administration collection, as a user working in its tree would. Each test first prepares
 * projects, workspaces and locks through the server's client library. It then opens an
 * AdministrationApp and expands the server or project node through OpenProjectList or OpenProject.
 * After executing a command, it waits until the view model is idle and checks the result both in
 * the view model and on the server. ConfirmMessageBoxes of the test view manager decides whether a
 * confirmation is accepted, so each destructive command is tried declined first and accepted
 * second.
 */
using System;
using System.Linq;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    /// <summary>
    /// xUnit hands every test of the collection the one AdministrationServer fixture, and the
    /// collection's tests run one after another.
    /// </summary>
    [Collection(AdministrationCollection.Name)]
    public class ProjectTests
    {
        private readonly AdministrationServer m_Server;

        public ProjectTests(AdministrationServer server)
        {
            m_Server = server;
            // The tests share the user's settings folder, and clearing it before each test keeps
            // files written by an earlier test out of what the view models load.
            AdministrationServer.ClearSettings();
        }

        /// <summary>
        /// The project list of the server as the tree shows it when the server node is expanded.
        /// </summary>
        internal static ProjectListViewModel OpenProjectList(AdministrationApp app, ServerAddress address)
        {
            var server = app.Factory.CreateServerViewModel(address);
            // Expanding the server node starts loading its project list in the background.
            // WaitIdle then runs the posted completions on this thread until the list is no longer
            // busy.
            server.IsExpanded = true;
            var projects = server.ProjectListViewModel;
            Assert.NotNull(projects.Projects);
            AdministrationApp.WaitIdle(projects);
            return projects;
        }

        /// <summary>
        /// The project's node, expanded (which loads the project from the server).
        /// </summary>
        internal static ProjectViewModel OpenProject(AdministrationApp app, ServerAddress address, string name)
        {
            var projects = OpenProjectList(app, address);
            // Projects is indexed by project name, so the name must be one the list has already
            // loaded.
            var project = projects.Projects[name];
            project.IsExpanded = true;
            AdministrationApp.WaitIdle(project);
            Assert.Empty(project.Errors);
            Assert.NotNull(project.Project);
            return project;
        }

        [Fact]
        public void ProjectsAreListedReloadedAndDeletedAfterConfirmation()
        {
            var first = m_Server.NewProject();
            using (var app = new AdministrationApp())
            {
                var projects = OpenProjectList(app, m_Server.Address);
                Assert.Contains(first.Name, projects.Projects.Select(p => p.Name));

                var second = m_Server.NewProject();
                // The list does not follow the server by itself: a project created after loading
                // appears only after ReloadCommand.
                Assert.False(projects.Projects.ContainsKey(second.Name));
                projects.ReloadCommand.Execute(null);
                AdministrationApp.WaitIdle(projects);
                Assert.True(projects.Projects.ContainsKey(second.Name));

                var project = projects.Projects[second.Name];
                project.IsExpanded = true;
                AdministrationApp.WaitIdle(project);
                Assert.Equal("a test plant", project.Comment);
                Assert.Equal("V17", project.Version);
                Assert.False(project.IsLocked);

                app.ViewManager.ConfirmMessageBoxes = false;
                project.DeleteCommand.Execute(null);
                AdministrationApp.WaitIdle(project);
                // With the confirmation declined, the delete does nothing and the project is still
                // on the server.
                Assert.Contains(second.Name, m_Server.Client.GetProjects(m_Server.Address));

                app.ViewManager.ConfirmMessageBoxes = true;
                project.DeleteCommand.Execute(null);
                AdministrationApp.WaitUntil(() => !projects.Projects.ContainsKey(second.Name), "the deleted project leaves the list");
                Assert.Empty(project.Errors);
                Assert.DoesNotContain(second.Name, m_Server.Client.GetProjects(m_Server.Address));
                // The assertion expects two message boxes across the two delete attempts, the
                // declined attempt included.
                Assert.Equal(2, app.ViewManager.ShownOf<Siemens.Automation.UI.Common.ViewModel.MessageBoxViewModel>().Count);
            }
        }

        [Fact]
        public void CommissioningAndTheDivergentDataCheckAreToggledOnTheServer()
        {
            var address = m_Server.NewProject();
            using (var app = new AdministrationApp())
            {
                var project = OpenProject(app, m_Server.Address, address.Name);
                // A new project starts with commissioning off and the divergent-data check on.
                // Each command flips one of these flags and writes it into the project info JSON
                // on the server.
                Assert.False(project.EnableCommissioning);
                Assert.True(project.DivergentDataCheck);

                project.ToggleCommmisioningModeCommand.Execute(null);
                AdministrationApp.WaitIdle(project);
                Assert.Empty(project.Errors);
                Assert.True(project.EnableCommissioning);
                Assert.Contains("\"enableCommissioning\":true", m_Server.Client.GetProjectInfo(address));

                project.DivergentDataCheckCommand.Execute(null);
                AdministrationApp.WaitIdle(project);
                Assert.False(project.DivergentDataCheck);
                Assert.Contains("\"enableDivergentData\":false", m_Server.Client.GetProjectInfo(address));
                // The commissioning flag set before is kept.
                Assert.Contains("\"enableCommissioning\":true", m_Server.Client.GetProjectInfo(address));
            }
        }

        [Fact]
        public void TheLockOfASessionIsRemovedAfterConfirmation()
        {
            var address = m_Server.NewProject();
            var session = m_Server.Client.CreateWorkspace(address, new WorkspaceInitData("PC-7", "/home/alice/plant"));
            Assert.True(m_Server.Client.TryAcquireProjectLock(session));
            using (var app = new AdministrationApp())
            {
                var project = OpenProject(app, m_Server.Address, address.Name);
                Assert.True(project.IsLocked);
                Assert.True(project.RemoveLockCommand.CanExecute(null));
                Assert.Equal(session.WorkspaceId, project.ProjectLockOwner.Id);
                Assert.True(project.ProjectLockOwner.HasProjectLock);

                app.ViewManager.ConfirmMessageBoxes = false;
                project.RemoveLockCommand.Execute(null);
                // This is checked at once, without waiting: a declined confirmation leaves the
                // session's workspace as lock owner on the server.
                Assert.Equal(session.WorkspaceId, m_Server.Client.GetProjectState(address).ProjectLockOwner);

                app.ViewManager.ConfirmMessageBoxes = true;
                project.RemoveLockCommand.Execute(null);
                AdministrationApp.WaitUntil(() => !project.IsBusy && !project.IsLocked, "the project shows unlocked");
                Assert.Empty(project.Errors);
                // Once the lock is removed, the server reports -1 as lock owner, and the view
                // model no longer has an owner.
                Assert.Equal(-1, m_Server.Client.GetProjectState(address).ProjectLockOwner);
                Assert.Null(project.ProjectLockOwner);
            }
        }
    }
}
