/*
 * Tests project records in the repository database. It covers creation under a project count limit
 * and state changes that follow a fixed set of transitions and report the previous state. It also
 * covers reads by state, updates of the JSON and contract version, and deletion. A third test
 * checks that a duplicate project name surfaces as a database constraint error and that later
 * calls still succeed.
 */
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    public class ProjectDataAccessTests
    {
        [Fact]
        public void ProjectsAreCreatedListedUpdatedAndDeleted()
        {
            using (var folder = new DatabaseFolder())
            {
                // allowedProjects sets the limit on counted projects, two here.
                var projects = folder.Repository(allowedProjects: 2).Get<IProjectDataAccess>();

                // Each project starts in Created, as the previous state reported below shows.
                Assert.True(projects.TryCreateProject("A", "{\"a\":1}"));
                Assert.True(projects.TryCreateProject("B", "{\"b\":1}"));
                // The count limit: a third project is refused while two count.
                Assert.False(projects.TryCreateProject("C", "{}"));

                ProjectState previous;
                Assert.True(projects.TryUpdateState("A", ProjectState.ReadyToBeUsed, out previous));
                Assert.Equal(ProjectState.Created, previous);
                // GetProjects takes one or more states and lists the names of projects in any of
                // them.
                Assert.Equal(new[] { "A" }, projects.GetProjects(ProjectState.ReadyToBeUsed));
                Assert.Equal(new[] { "A", "B" }, projects.GetProjects(ProjectState.Created, ProjectState.ReadyToBeUsed).OrderBy(n => n));

                // Update calls return the number of rows changed: 1 for the existing project B.
                Assert.Equal(1, projects.UpdateProject("B", "{\"b\":2}"));
                Assert.Equal(1, projects.UpdateProjectContractVersion("B", 15));
                ProjectRecord record;
                Assert.True(projects.TryGetProjectInfo("B", out record));
                Assert.Equal("{\"b\":2}", record.JsonData);
                Assert.Equal(15, record.ProjectContractVersion);
                // Changing the JSON and contract version leaves the state as it was.
                Assert.Equal(ProjectState.Created, record.State);

                ProjectState current;
                Assert.True(projects.VerifyState("A", new[] { ProjectState.ReadyToBeUsed }, out current));
                // On a mismatch VerifyState returns false and still reports the actual state
                // through current.
                Assert.False(projects.VerifyState("B", new[] { ProjectState.ReadyToBeUsed }, out current));
                Assert.Equal(ProjectState.Created, current);

                // A project being deleted no longer counts toward the limit.
                Assert.True(projects.TryUpdateState("B", ProjectState.Deleting, out previous));
                Assert.True(projects.TryCreateProject("C", "{}"));

                // DeleteProject also returns a row count; afterwards B is gone from lookups and
                // lists.
                Assert.Equal(1, projects.DeleteProject("B"));
                Assert.False(projects.TryGetProjectInfo("B", out record));
                Assert.Equal(new[] { "A", "C" }, projects.GetProjectInfos().Select(p => p.ProjectName).OrderBy(n => n));
            }

        }

        [Fact]
        public void StateChangesFollowTheAllowedTransitions()
        {
            using (var folder = new DatabaseFolder())
            {
                var projects = folder.Repository().Get<IProjectDataAccess>();
                projects.TryCreateProject("P", "{}");
                ProjectState previous;

                // Disabled is reached only from ReadyToBeUsed.
                Assert.False(projects.TryUpdateState("P", ProjectState.Disabled, out previous));
                Assert.True(projects.TryUpdateState("P", ProjectState.ReadyToBeUsed, out previous));
                Assert.True(projects.TryUpdateState("P", ProjectState.Disabled, out previous));
                Assert.Equal(ProjectState.ReadyToBeUsed, previous);
                // A disabled project can be deleted, a deleting one set back to ReadyToBeUsed.
                Assert.True(projects.TryUpdateState("P", ProjectState.Deleting, out previous));
                Assert.Equal(ProjectState.Disabled, previous);
                // The transitions accepted here are Created to ReadyToBeUsed, ReadyToBeUsed to
                // Disabled, Disabled to Deleting, and Deleting to ReadyToBeUsed.
                Assert.True(projects.TryUpdateState("P", ProjectState.ReadyToBeUsed, out previous));
                Assert.Equal(ProjectState.Deleting, previous);

                // A target no state leads to is refused, and the state stays.
                Assert.False(projects.TryUpdateState("P", ProjectState.Created, out previous));
                // On refusal, previous holds the unchanged current state.
                Assert.Equal(ProjectState.ReadyToBeUsed, previous);
                // An unknown project reports None.
                Assert.False(projects.TryUpdateState("X", ProjectState.ReadyToBeUsed, out previous));
                Assert.Equal(ProjectState.None, previous);
            }
        }

        [Fact]
        public void ConstraintViolationSurfacesAsDatabaseConstraintException()
        {
            using (var folder = new DatabaseFolder())
            {
                var projects = folder.Repository().Get<IProjectDataAccess>();
                Assert.True(projects.TryCreateProject("Same", "{}"));

                // A second project named Same breaks the uniqueness of the name; the error comes
                // as DatabaseConstraintException instead of a false return.
                Assert.Throws<DatabaseConstraintException>(() => projects.TryCreateProject("Same", "{}"));
                // The lock is released after the failure.
                Assert.True(projects.TryCreateProject("Other", "{}"));
            }
        }
    }
}
