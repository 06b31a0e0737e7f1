/*
 * Drives the server list of the administration app end to end. It adds a server through the add
 * dialog, checks that the same address is refused, and changes the port through the edit dialog.
 * It then restarts the app to see the list read back from Servers.json, and deletes the entry
 * behind a confirmation. Each dialog is answered by a callback set on the app's ViewManager, so
 * the callback must be in place before the command that opens the dialog runs.
 */
using System;
using System.IO;
using System.Linq;
using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    [Collection(AdministrationCollection.Name)]
    public class ServerListTests
    {
        /// <summary>
        /// Shared server from the collection fixture; its port and address are what the edited
        /// entry must end up with.
        /// </summary>
        private readonly AdministrationServer m_Server;

        public ServerListTests(AdministrationServer server)
        {
            m_Server = server;
            // Wipes saved settings so the list starts empty; the first Assert.Empty after startup
            // depends on it.
            AdministrationServer.ClearSettings();
        }

        [Fact]
        public void ServersAreAddedEditedAndRemovedAndTheListIsSavedAndReadBack()
        {
            // A free port, so the first entry's address differs from m_Server's and the later edit
            // visibly changes it.
            var otherPort = TestPlaces.GetFreePort();
            using (var app = new AdministrationApp())
            {
                var serverList = app.Factory.CreateMainViewModel().ServerListViewModel;
                // Waits for loading to finish before checking emptiness; checking earlier could
                // pass while saved servers were still arriving.
                AdministrationApp.WaitIdle(serverList);
                Assert.Empty(serverList.Servers);

                // Add: the address is typed as a URL; the dialog closes itself.
                var closed = false;
                app.ViewManager.AddServer = dialog =>
                {
                    dialog.CloseViewRequested += (s, e) => closed = true;
                    dialog.ServerUriOrName = "net.tcp://127.0.0.1:" + otherPort;
                    Assert.True(dialog.AddServerCommand.CanExecute(null));
                    dialog.AddServerCommand.Execute(null);
                };
                // The view manager runs the AddServer callback inside this call, so closed is
                // already set when it returns.
                serverList.BeginAddServerCommand.Execute(null);
                Assert.True(closed);
                var added = Assert.Single(serverList.Servers);
                Assert.Equal(new Uri("net.tcp://127.0.0.1:" + otherPort), added.ServerAddress.Uri);
                Assert.Equal("127.0.0.1:" + otherPort, added.Name);

                // The same address cannot be added twice.
                app.ViewManager.AddServer = dialog =>
                {
                    dialog.ServerUriOrName = "net.tcp://127.0.0.1:" + otherPort;
                    Assert.False(dialog.AddServerCommand.CanExecute(null));
                };
                // This callback only checks CanExecute and never executes, so the list keeps its
                // single entry.
                serverList.BeginAddServerCommand.Execute(null);

                // Edit: host, protocol and port are filled in from the address; the port is changed.
                app.ViewManager.EditServer = dialog =>
                {
                    Assert.Equal("127.0.0.1", dialog.ServerUriOrName);
                    Assert.Equal("net.tcp", dialog.SelectedProtocol);
                    // The test expects the edit command to be disabled while the dialog still
                    // holds the stored values.
                    Assert.False(dialog.EditCommand.CanExecute(null));
                    dialog.PortNumberText = m_Server.Port.ToString();
                    dialog.EditCommand.Execute(null);
                };
                added.BeginEditCommand.Execute(null);
                var edited = Assert.Single(serverList.Servers);
                // The edit replaces the entry's address: still one server, now equal to
                // m_Server.Address.
                Assert.Equal(m_Server.Address, edited.ServerAddress);
            }

            // The list is saved and read back by the next start.
            Assert.Contains("127.0.0.1:" + m_Server.Port, File.ReadAllText(Path.Combine(AdministrationServer.SettingsFolder, "Servers.json")));
            using (var app = new AdministrationApp())
            {
                var serverList = app.Factory.CreateMainViewModel().ServerListViewModel;
                // The second app loads the list asynchronously, hence the wait rather than a
                // direct count.
                AdministrationApp.WaitUntil(() => serverList.Servers.Count == 1, "the saved server is listed");
                var server = serverList.Servers.Single();
                Assert.Equal(m_Server.Address, server.ServerAddress);

                // Remove: nothing happens while the user cancels the confirmation.
                app.ViewManager.ConfirmMessageBoxes = false;
                // With ConfirmMessageBoxes false the view manager clicks Cancel, so the entry
                // stays.
                server.DeleteCommand.Execute(null);
                Assert.Single(serverList.Servers);

                app.ViewManager.ConfirmMessageBoxes = true;
                server.DeleteCommand.Execute(null);
                Assert.Empty(serverList.Servers);
                // The deletion also reaches the IServerProvider in the kernel, not just the view
                // model.
                Assert.Empty(Ninject.ResolutionExtensions.Get<IServerProvider>(app.Kernel).Servers);
            }
            using (var app = new AdministrationApp())
            {
                // A third start sees no servers, so the removal was saved too.
                Assert.Empty(Ninject.ResolutionExtensions.Get<IServerProvider>(app.Kernel).Servers);
            }
        }
    }
}
