/*
 * Exercises the server-level user management and alert list view models of the administration UI
 * against the shared repository server. Each test builds a server view model through app.Factory,
 * waits for its asynchronous loading and runs commands, with dialogs answered through
 * app.ViewManager. The results are compared with what the client library reads from the server.
 * Removing a user and deleting an alert are first tried with the confirmation declined, where the
 * server must stay unchanged, and then with it accepted.
 */
using System;
using System.IO;
using System.Linq;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    [Collection(AdministrationCollection.Name)]
    public class RoleAndAlertTests
    {
        private readonly AdministrationServer m_Server;

        public RoleAndAlertTests(AdministrationServer server)
        {
            m_Server = server;
            // Settings files are cleared for every test instance, so no test depends on settings
            // written by another.
            AdministrationServer.ClearSettings();
        }

        private static UserViewModel UserIn(ServerRoleViewModel role, string name)
        {
            // Null when the role's loaded users do not include the name.
            return role.Users.FirstOrDefault(u => u.Name == name);
        }

        /// <summary>
        /// True once the roles are loaded again and the user is listed in the role of the index.
        /// </summary>
        private static bool IsListed(ServerUserManagementViewModel userManagement, int index, string name)
        {
            // Roles is read on every poll because the list is loaded again after each change.
            var roles = userManagement.Roles.ToList();
            // All three roles must be idle too, because each role loads its users separately after
            // the role list arrives.
            return !userManagement.IsBusy && roles.Count == 3 && roles.All(r => !r.IsBusy) && UserIn(roles[index], name) != null;
        }

        [Fact]
        public void UsersAreListedPerRoleAddedMovedBetweenRolesAndRemoved()
        {
            using (var app = new AdministrationApp())
            {
                var server = app.Factory.CreateServerViewModel(m_Server.Address);
                var userManagement = server.UserManagementViewModel;
                Assert.NotNull(userManagement.Roles);
                AdministrationApp.WaitIdle(userManagement);
                Assert.Empty(userManagement.Errors);
                var roles = userManagement.Roles.ToList();
                // Each role loads its users by itself, after the list of roles has come.
                roles.ForEach(AdministrationApp.WaitIdle);
                // Compared after sorting, so the check does not depend on the order in which the
                // server lists the roles.
                Assert.Equal(new[] { "Contributor", "Manager", "Member" }, roles.Select(r => r.Name).OrderBy(n => n));
                Assert.Null(roles.First().PreviousRoleViewModel);
                Assert.Null(roles.Last().NextRoleViewModel);
                foreach (var role in roles)
                {
                    // Each role's users must match the server's list for that role, compared
                    // sorted.
                    Assert.Equal(m_Server.Client.GetUsersInRole(role.Name, m_Server.Address).OrderBy(n => n), role.Users.Select(u => u.Name).OrderBy(n => n));
                }

                // Add through the user picker; the change is confirmed first.
                app.ViewManager.PickedUsers = Tuple.Create(new[] { "nobody" }, new string[0]);
                roles[0].AddUserCommand.Execute(null);
                AdministrationApp.WaitUntil(() => IsListed(userManagement, 0, "nobody"), "the user is listed in the first role");
                // GetRoleForUser returns a single role name, so the server places the user in the
                // first role.
                Assert.Equal(roles[0].Name, m_Server.Client.GetRoleForUser("nobody", m_Server.Address));
                // Exactly one message box was shown: the confirmation before adding.
                Assert.Single(app.ViewManager.ShownOf<Siemens.Automation.UI.Common.ViewModel.MessageBoxViewModel>());

                // Move to the next role and back.
                var first = userManagement.Roles[0];
                // Moving and removing act on the user selected in the user management view model,
                // taken from the role currently listed.
                userManagement.SelectedUser = UserIn(first, "nobody");
                Assert.True(first.MoveToNextRoleCommand.CanExecute(null));
                // In the first role, only moving to the next role is enabled.
                Assert.False(first.MoveToPreviousRoleCommand.CanExecute(null));
                first.MoveToNextRoleCommand.Execute(null);
                AdministrationApp.WaitUntil(() => IsListed(userManagement, 1, "nobody"), "the user is listed in the second role");
                Assert.Null(UserIn(userManagement.Roles[0], "nobody"));
                Assert.Equal(userManagement.Roles[1].Name, m_Server.Client.GetRoleForUser("nobody", m_Server.Address));

                var second = userManagement.Roles[1];
                userManagement.SelectedUser = UserIn(second, "nobody");
                Assert.True(second.MoveToPreviousRoleCommand.CanExecute(null));
                second.MoveToPreviousRoleCommand.Execute(null);
                AdministrationApp.WaitUntil(() => IsListed(userManagement, 0, "nobody"), "the user is back in the first role");
                Assert.Equal(userManagement.Roles[0].Name, m_Server.Client.GetRoleForUser("nobody", m_Server.Address));

                // Remove, after confirmation.
                first = userManagement.Roles[0];
                userManagement.SelectedUser = UserIn(first, "nobody");
                // With the confirmation declined, the user keeps the same role on the server.
                app.ViewManager.ConfirmMessageBoxes = false;
                first.RemoveUserCommand.Execute(null);
                Assert.Equal(first.Name, m_Server.Client.GetRoleForUser("nobody", m_Server.Address));
                app.ViewManager.ConfirmMessageBoxes = true;
                first.RemoveUserCommand.Execute(null);
                AdministrationApp.WaitUntil(() => !userManagement.IsBusy && userManagement.Roles.Count == 3 && userManagement.Roles.ToList().All(r => !r.IsBusy && UserIn(r, "nobody") == null), "the user is in no role");
                // After removal the server reports no role for the user, as null or an empty
                // string.
                Assert.True(string.IsNullOrEmpty(m_Server.Client.GetRoleForUser("nobody", m_Server.Address)));
                Assert.Empty(userManagement.Errors);
            }
        }

        [Fact]
        public void AUserThePickerCannotAddIsShownAsAnError()
        {
            using (var app = new AdministrationApp())
            {
                var userManagement = app.Factory.CreateServerViewModel(m_Server.Address).UserManagementViewModel;
                Assert.NotNull(userManagement.Roles);
                AdministrationApp.WaitIdle(userManagement);
                var role = userManagement.Roles[0];

                // The picker resolves no name and returns one name it could not add.
                app.ViewManager.PickedUsers = Tuple.Create(new string[0], new[] { "mallory" });
                role.AddUserCommand.Execute(null);
                // The failure becomes one error on the role view model, and no message box is
                // shown.
                var error = Assert.Single(role.Errors);
                Assert.Equal(ErrorType.AccessDeniedAddingUser, error.Type);
                Assert.Empty(app.ViewManager.ShownOf<Siemens.Automation.UI.Common.ViewModel.MessageBoxViewModel>());
            }
        }

        [Fact]
        public void AlertsAreListedAndAcknowledgedAfterConfirmation()
        {
            using (var app = new AdministrationApp())
            {
                var alerts = app.Factory.CreateServerViewModel(m_Server.Address).AlertListViewModel;
                Assert.NotNull(alerts.Alerts);
                AdministrationApp.WaitIdle(alerts);
                // Assert.Single with a predicate: other alerts may be listed, but exactly one must
                // be named DiskFull.
                var alert = Assert.Single(alerts.Alerts, a => a.Name == "DiskFull");
                Assert.Equal("Disk space for repository is critically low.", alert.Message);

                // Deleting is disabled until an alert is selected.
                Assert.False(alerts.DeleteAlertCommand.CanExecute(null));
                alerts.SelectedAlert = alert;
                app.ViewManager.ConfirmMessageBoxes = false;
                alerts.DeleteAlertCommand.Execute(null);
                // With the confirmation declined, the alert is still on the server.
                Assert.True(m_Server.Client.GetAlerts(m_Server.Address).ContainsKey("DiskFull"));

                app.ViewManager.ConfirmMessageBoxes = true;
                alerts.DeleteAlertCommand.Execute(null);
                // With the confirmation accepted, the alert is removed on the server and the
                // reloaded list no longer shows it.
                AdministrationApp.WaitUntil(() => !alerts.IsBusy && alerts.Alerts.All(a => a.Name != "DiskFull"), "the alert leaves the list");
                Assert.Empty(alerts.Errors);
                Assert.False(m_Server.Client.GetAlerts(m_Server.Address).ContainsKey("DiskFull"));
            }
        }
    }
}
