/*
 * Checks the schema upgrades. Old database files are written with raw SQL, each with its version
 * row. They are then upgraded either explicitly, through the repository and project upgraders that
 * return the version reached, or when a server opens them. Reads through the normal data access
 * interfaces then show renumbered states, moved columns and usable new tables. Files newer than
 * the latest version, or without a version row, are refused with specific exceptions.
 */
using System;
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    /// <summary>
    /// Each database keeps its schema version in the one-row table DatabaseVersion; the old files
    /// here are made with the schema of that version.
    /// </summary>
    public class UpgradeTests
    {
        /// <summary>
        /// Builds a SQLite blob literal X'...' from the guids' ToByteArray bytes, two hex digits
        /// per byte, concatenated so that several ids form one blob; two guids give 64 hex digits.
        /// </summary>
        private static string Hex(params Guid[] guids) => "X'" + string.Concat(guids.SelectMany(g => g.ToByteArray()).Select(b => b.ToString("X2"))) + "'";

        /// <summary>
        /// SQL for the one-row version table holding the given number.
        /// </summary>
        private static string Version(int version) => $"CREATE TABLE DatabaseVersion (Version INTEGER NOT NULL); INSERT INTO DatabaseVersion VALUES ({version});";

        [Fact]
        public void OlderDatabasesAreUpgradedStepByStepToTheLatestVersion()
        {
            using (var folder = new DatabaseFolder())
            {
                // Repository at version 6: states still numbered 1, 2, 4 (disabled), 8 (deleting); no contract version.
                folder.Execute("projects.db",
                    "CREATE TABLE Projects (ProjectName Text NOT NULL PRIMARY KEY UNIQUE, Json Text, State Integer DEFAULT 1);" +
                    "INSERT INTO Projects VALUES ('Ready', '{}', 2), ('Off', '{}', 4), ('Gone', '{}', 8);" + Version(6));
                // Project at version 5 (workspace) and 7 (history, object ids still as a blob in History).
                folder.Execute("workspace.db",
                    "CREATE TABLE Workspace (WorkspaceId Text, MachineName Text, LocalPath Text, CustomData Text, Revision Text, IsActive Boolean);" +
                    "INSERT INTO Workspace VALUES (0, 'pc', '/w', 'cd', 4, 1);" + Version(5));
                var a = Guid.NewGuid();
                var b = Guid.NewGuid();
                // Revision 1 holds both ids in its blob, and revision 2 holds only b.
                folder.Execute("history.db",
                    "CREATE TABLE History (Revision INTEGER NOT NULL PRIMARY KEY UNIQUE, WorkspaceId INTEGER, CustomData TEXT, Guids BLOB);" +
                    $"INSERT INTO History VALUES (1, 0, 'c1', {Hex(a, b)}), (2, 0, 'c2', {Hex(b)});" + Version(7));

                var factory = new DatabaseUpgraderFactory();
                // The repository upgrader returns the version it reached, 10, starting from 6.
                Assert.Equal(10, factory.GetRepositoryDatabaseUpgrader().Upgrade(folder.File("projects.db")));
                var projectUpgrader = factory.GetProjectDatabaseUpgrader();
                // Both project files reach 13, one from 5 and one from 7; one upgrader serves
                // every project database.
                Assert.Equal(13, projectUpgrader.Upgrade(folder.File("workspace.db")));
                Assert.Equal(13, projectUpgrader.Upgrade(folder.File("history.db")));

                var projects = folder.Repository().Get<IProjectDataAccess>().GetProjectInfos().ToDictionary(p => p.ProjectName);
                // The old state numbers map as 2 to ReadyToBeUsed, 4 to Disabled and 8 to
                // Deleting.
                Assert.Equal(ProjectState.ReadyToBeUsed, projects["Ready"].State);
                Assert.Equal(ProjectState.Disabled, projects["Off"].State);
                Assert.Equal(ProjectState.Deleting, projects["Gone"].State);
                // The upgrade sets contract version 14 on every existing project, since the old
                // table had no such column.
                Assert.All(projects.Values, p => Assert.Equal(14, p.ProjectContractVersion));

                var project = folder.Project();
                var workspaces = project.Get<IWorkspaceDataAccess>();
                var workspace = workspaces.GetWorkspace(0);
                // The old Revision column value, 4, is read back as PreviousRevision.
                Assert.Equal(4, workspace.PreviousRevision);
                // The ticket read after the upgrade is accepted, so upgraded rows carry a usable
                // ticket.
                workspaces.UpdateWorkspaceCustomData(0, "new", workspace.CustomdataChangeTicket);
                // Setting a lock owner works on the upgraded file.
                workspaces.SetLockOwner(0);
                var history = project.Get<IHistoryDataAccess>();
                // The blob of ids in History is split per object: revision 1 lists a and b, and
                // revision 2 has one change, for b.
                Assert.Equal(new[] { a, b }.OrderBy(g => g), history.GetHistory(1).Guids.OrderBy(g => g));
                Assert.Equal(new[] { b }, history.GetChanges(2, 0, 10).Select(c => c.ObjectId));
                // Revision notes can be written after the upgrade, so their storage exists in the
                // upgraded file.
                history.CreateRevisionNote(2, "alice", DateTime.UtcNow, "after upgrade");
                Assert.Single(history.GetRevisionNotes(2, 0, 10));

                // The version rows themselves carry the new numbers.
                Assert.Equal(10L, folder.Scalar("projects.db", "SELECT Version FROM DatabaseVersion"));
                Assert.Equal(13L, folder.Scalar("history.db", "SELECT Version FROM DatabaseVersion"));
            }
        }

        [Fact]
        public void AccessControlDatabaseIsUpgradedWhenItsServerOpensIt()
        {
            using (var folder = new DatabaseFolder())
            {
                folder.Execute("AccessControl.db",
                    "CREATE TABLE Role (RoleId Integer NOT NULL PRIMARY KEY UNIQUE, RoleName Text NOT NULL);" +
                    "INSERT INTO Role VALUES (1, 'Member'), (2, 'Contributor'), (3, 'Manager');" +
                    "CREATE TABLE UserType (UserTypeId Integer NOT NULL PRIMARY KEY UNIQUE, UserTypeName Text NOT NULL);" +
                    "INSERT INTO UserType VALUES (0, 'LocalUser'), (1, 'DomainUser'), (2, 'LocalUserGroup'), (3, 'DomainUserGroup'), (4, 'DomainController');" +
                    "CREATE TABLE ProjectUser (ProjectId Text NOT NULL, UniqueId Text NOT NULL, UserName Text NOT NULL, RoleId Integer NOT NULL, UserTypeId Integer NOT NULL, PRIMARY KEY (ProjectId, UniqueId));" +
                    "CREATE TABLE ServerUser (UniqueId Text NOT NULL PRIMARY KEY UNIQUE, UserName Text NOT NULL, UserTypeId Integer NOT NULL, RoleId Integer NOT NULL);" +
                    "INSERT INTO ServerUser VALUES ('S-1-5-21-1-2-3-1001', 'alice', 0, 3);" + Version(9));

                // Resolving the access control service opens the version 9 file and upgrades it;
                // no upgrader is called directly.
                var access = folder.AccessControl().Get<IAccessControlDataAccess>();

                // Looking up the role by name finds the user stored with RoleId 3, whose role name
                // is Manager.
                Assert.Equal(new[] { "alice" }, access.GetUsersInRole("Manager"));
                // Opening the file raised its version to 10.
                Assert.Equal(10L, folder.Scalar("AccessControl.db", "SELECT Version FROM DatabaseVersion"));
            }
        }

        [Fact]
        public void ChangeDataKeptAsJsonIsSplitIntoColumns()
        {
            using (var folder = new DatabaseFolder())
            {
                var a = Guid.NewGuid();
                var b = Guid.NewGuid();
                folder.Execute("history.db",
                    "CREATE TABLE History (Revision INTEGER NOT NULL PRIMARY KEY UNIQUE, WorkspaceId INTEGER, CustomData TEXT, Guids BLOB);" +
                    "CREATE TABLE Guids (GuidId INTEGER PRIMARY KEY NOT NULL, Guid BLOB UNIQUE NOT NULL);" +
                    "CREATE TABLE ChangeData (ChangeId INTEGER NOT NULL PRIMARY KEY, Revision INTEGER, GuidId INTEGER, CustomData TEXT);" +
                    $"INSERT INTO History VALUES (1, 0, 'c', NULL); INSERT INTO Guids VALUES (1, {Hex(a)}), (2, {Hex(b)});" +
                    "INSERT INTO ChangeData VALUES (1, 1, 1, '{\"MarkReason\":\"Create\",\"CoreObjectName\":\"Main\",\"ObjectType\":\"OB\"}'), (2, 1, 2, 'not json');" +
                    Version(8));

                // Opening the version 8 file through the project container upgrades it.
                var history = folder.Project().Get<IHistoryDataAccess>();

                // The changes are keyed by object id, because the order of the two changes is not
                // relied on.
                var changes = history.GetChanges(1, 0, 10).ToDictionary(c => c.ObjectId);
                // The JSON keys MarkReason, CoreObjectName and ObjectType become ChangeType,
                // ObjectName and ObjectType.
                Assert.Equal(ChangeType.Create, changes[a].ChangeType);
                Assert.Equal("Main", changes[a].ObjectName);
                Assert.Equal("OB", changes[a].ObjectType);
                // Text that is not JSON does not fail the upgrade; it gives ChangeType Unknown and
                // an empty name.
                Assert.Equal(ChangeType.Unknown, changes[b].ChangeType);
                Assert.Equal(string.Empty, changes[b].ObjectName);
            }
        }

        [Fact]
        public void DatabaseOfAnUnknownVersionIsRefused()
        {
            using (var folder = new DatabaseFolder())
            {
                folder.Execute("projects.db", "CREATE TABLE Projects (ProjectName Text NOT NULL PRIMARY KEY UNIQUE, Json Text, State Integer DEFAULT 1, ProjectContractVersion Integer DEFAULT 0);" + Version(11));

                // Version 11 is above the latest known version, 10, so resolving the service
                // throws, and the exception carries both numbers.
                var newer = Assert.Throws<InCompatibleDatabaseVersionException>(() => folder.Repository().Get<IProjectDataAccess>());
                Assert.Equal(11, newer.CurrentVersion);
                Assert.Equal(10, newer.LatestVersion);

                // A file without a version cannot be upgraded.
                folder.Execute("workspace.db", "CREATE TABLE Workspace (WorkspaceId Text);");
                var failed = Assert.Throws<AutoUpgradeFailedException>(() => new DatabaseUpgraderFactory().GetProjectDatabaseUpgrader().Upgrade(folder.File("workspace.db")));
                // The failure comes as AutoUpgradeFailedException, with VersionNotFoundException
                // as its inner exception.
                Assert.IsType<VersionNotFoundException>(failed.InnerException);
            }
        }
    }
}
