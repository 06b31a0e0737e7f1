/*
 * Round-trips the project database through the chunked export and import of the V30 client, and
 * checks project roles through a separately opened security channel. The export is drained chunk
 * by chunk until an empty one arrives. The workspaces are then changed, and the saved bytes are
 * streamed back in up to three chunks; the workspace list must match the exported state. Start,
 * chunk and end calls must run in that order, since chunk calls with no export or import running
 * fault with OperationNotRunningFault.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// The project database exported and imported in chunks (V30). The users and
    /// roles of the project through the security contract, with the identity stand-in: roles are
    /// the access rules on the project folder, and the caller is the account the server runs under.
    /// </summary>
    public class DatabaseAndSecurityTests : IClassFixture<ProjectServerFixture>
    {
        /// <summary>
        /// Supplies the shared V30 client, the workspace helper and the server process used to open
        /// the security contract.
        /// </summary>
        private readonly ProjectServerFixture m_Fixture;

        public DatabaseAndSecurityTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void An_exported_database_imported_in_chunks_brings_back_the_exported_state()
        {
            var client = m_Fixture.Client;
            // This workspace is created before the export, so it must exist after the import even
            // though it is deleted in between.
            int kept = m_Fixture.CreateWorkspace("Kept");

            client.StartExportProjectDatabase();
            var exported = new List<byte>();
            byte[] chunk;
            // An empty chunk marks the end of the export data.
            while ((chunk = client.GetExportProjectDatabaseChunk()).Length > 0)
            {
                exported.AddRange(chunk);
            }
            client.EndExportProjectDatabase();
            Assert.NotEmpty(exported);
            // Once EndExportProjectDatabase has run, no export is running, so asking for another
            // chunk faults.
            Assert.Throws<FaultException<OperationNotRunningFault>>(() => client.GetExportProjectDatabaseChunk());

            Assert.True(client.DeleteWorkspace(kept));
            // This workspace is created after the export, so the import must remove it.
            int later = m_Fixture.CreateWorkspace("Later");

            client.StartImportProjectDatabase();
            var data = exported.ToArray();
            // The chunk size is a third of the data plus one, so at most three chunks are sent;
            // 1000 bytes, for example, go as 334, 334 and 332.
            int chunkSize = data.Length / 3 + 1;
            for (int offset = 0; offset < data.Length; offset += chunkSize)
            {
                // Take on the last slice returns only the bytes that remain.
                client.PutImportProjectDatabaseChunk(data.Skip(offset).Take(chunkSize).ToArray());
            }
            client.EndImportProjectDatabase();

            var workspaces = client.GetWorkspaces().ToArray();
            Assert.Contains(workspaces, w => w.WorkspaceId == kept && w.InitData.ComputerName == "Kept");
            Assert.DoesNotContain(workspaces, w => w.InitData.ComputerName == "Later");
            // The import has ended, so putting a chunk faults just as reading an export chunk did.
            Assert.Throws<FaultException<OperationNotRunningFault>>(() => client.PutImportProjectDatabaseChunk(new byte[1]));
        }

        [Fact]
        public void Users_are_given_project_roles_asked_for_and_removed()
        {
            // The security contract has its own endpoint and channel, which the finally block
            // closes even when an assert fails.
            var security = m_Fixture.Server.Open<IProjectSecurityContract>(PathProvider.GetProjectSecurityContractPath());
            try
            {
                // Both sides are sorted, so the order in which the roles are returned does not
                // matter.
                Assert.Equal(new[] { Roles.Member, Roles.Contributor, Roles.Manager }.OrderBy(x => x), security.GetAllRoles().OrderBy(x => x));
                // The account the server runs under manages its projects.
                Assert.Equal(Roles.Manager, security.GetRoleForUser(Environment.UserName));
                // A user without an access rule has no role, which comes back as null.
                Assert.Null(security.GetRoleForUser("nobody"));

                security.AddUsersToRoles(new[] { "nobody" }, Roles.Contributor);
                Assert.Equal(Roles.Contributor, security.GetRoleForUser("nobody"));
                Assert.Contains("nobody", security.GetUsersInRole(Roles.Contributor));
                // A user who already holds a role cannot be added to another one.
                Assert.Throws<FaultException<ProjectUserRoleFault>>(() => security.AddUsersToRoles(new[] { "nobody" }, Roles.Member));
                // An unknown account gets a different fault from one that already has a role.
                Assert.Throws<FaultException<UnknownProjectUserFault>>(() => security.AddUsersToRoles(new[] { "no-such-user-4711" }, Roles.Member));

                // Removing a role steps the user down to the one below; removing Member leaves none.
                security.RemoveUsersFromRoles(new[] { "nobody" }, Roles.Contributor);
                Assert.Equal(Roles.Member, security.GetRoleForUser("nobody"));
                security.RemoveUsersFromRoles(new[] { "nobody" }, Roles.Member);
                Assert.Null(security.GetRoleForUser("nobody"));
                Assert.DoesNotContain("nobody", security.GetUsersInRole(Roles.Contributor));
                // Taking Manager away from the Administrators group is refused with a fault of its
                // own.
                Assert.Throws<FaultException<RemoveProjectAccessRuleFault>>(() => security.RemoveUsersFromRoles(new[] { "Administrators" }, Roles.Manager));
            }
            finally
            {
                ProjectServerProcess.CloseChannel(security);
            }
        }
    }
}
