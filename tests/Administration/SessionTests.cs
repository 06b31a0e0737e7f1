/*
 * Checks that a project's session list shows workspaces created directly through the server
 * client, and that selected sessions are deleted only after a confirmed message box. The user name
 * comes from the workspace's custom data, while computer name and path come from its init data.
 * The two workspaces are created before the app starts. One is deleted through the view model, and
 * the result is checked both in the list and on the server.
 */
using System.Linq;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    [Collection(AdministrationCollection.Name)]
    public class SessionTests
    {
        private readonly AdministrationServer m_Server;

        public SessionTests(AdministrationServer server)
        {
            m_Server = server;
            AdministrationServer.ClearSettings();
        }

        [Fact]
        public void SessionsAreListedAndTheSelectedOnesDeletedAfterConfirmation()
        {
            var address = m_Server.NewProject();
            // The init data's two strings show up as ComputerName and Path on the session view
            // model.
            var alice = m_Server.Client.CreateWorkspace(address, new WorkspaceInitData("PC-7", "/home/alice/plant"));
            // Custom data is JSON with a UserName field; the update passes the change ticket read
            // just before it.
            m_Server.Client.UpdateWorkspaceCustomData(alice, "{\"UserName\":\"alice\"}", m_Server.Client.GetWorkspaceData(alice).CustomdataChangeTicket);
            // The second workspace gets no custom data; it is the one that must survive the
            // deletion.
            var bob = m_Server.Client.CreateWorkspace(address, new WorkspaceInitData("PC-9", "/home/bob/plant"));
            using (var app = new AdministrationApp())
            {
                var project = ProjectTests.OpenProject(app, m_Server.Address, address.Name);
                var sessions = project.SessionListViewModel;
                Assert.NotNull(sessions.Sessions);
                AdministrationApp.WaitIdle(sessions);

                // Workspace 0 (the administration's own) is not a session.
                Assert.Equal(new[] { alice.WorkspaceId, bob.WorkspaceId }, sessions.Sessions.Select(s => s.Id).OrderBy(id => id));
                var aliceSession = sessions.Sessions[alice.WorkspaceId];
                Assert.Equal("alice", aliceSession.UserName);
                Assert.Equal("PC-7", aliceSession.ComputerName);
                Assert.Equal("/home/alice/plant", aliceSession.Path);
                Assert.False(aliceSession.HasProjectLock);

                // With nothing selected the delete command is disabled.
                Assert.False(sessions.DeleteSessionsCommand.CanExecute(null));
                sessions.SelectedSessions.Add(aliceSession);
                Assert.True(sessions.DeleteSessionsCommand.CanExecute(null));

                app.ViewManager.ConfirmMessageBoxes = false;
                sessions.DeleteSessionsCommand.Execute(null);
                // Cancelled confirmation: the workspace is still on the server.
                Assert.Contains(alice.WorkspaceId, m_Server.Client.GetProjectWorkspaceData(address).Select(w => w.Address.WorkspaceId));

                app.ViewManager.ConfirmMessageBoxes = true;
                sessions.DeleteSessionsCommand.Execute(null);
                // Deletion runs in the background; the wait ends once the view model is idle and
                // the entry is gone.
                AdministrationApp.WaitUntil(() => !sessions.IsBusy && !sessions.Sessions.ContainsKey(alice.WorkspaceId), "the deleted session leaves the list");
                Assert.Empty(sessions.Errors);
                var left = m_Server.Client.GetProjectWorkspaceData(address).Select(w => w.Address.WorkspaceId).ToList();
                Assert.DoesNotContain(alice.WorkspaceId, left);
                Assert.Contains(bob.WorkspaceId, left);
                // Only the selected session was deleted; the other stays both on the server and in
                // the list.
                Assert.True(sessions.Sessions.ContainsKey(bob.WorkspaceId));
            }
        }
    }
}
