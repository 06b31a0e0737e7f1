/*
 * Defines the project lifecycle states, the project store contract and the project table's
 * columns.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public enum ProjectState
    {
        /// <summary>
        /// None is 0, the default of an unset ProjectState.
        /// </summary>
        None = 0,
        Created = 1,
        ReadyToBeUsed = 2,
        Disabled = 3,
        Deleting = 4,
        CleanUp = 5
    }

    public interface IProjectDataAccess
    {
        /// <summary>
        /// With params, callers can pass any number of states, including none.
        /// </summary>
        string[] GetProjects(params ProjectState[] states);

        bool TryGetProjectInfo(string projectName, out ProjectRecord projectRecord);

        List<ProjectRecord> GetProjectInfos();

        bool TryCreateProject(string projectName, string json);

        int UpdateProject(string projectName, string jsonData);

        int DeleteProject(string projectName);

        /// <summary>
        /// Besides the bool result, hands back the state held before the change through
        /// previousState.
        /// </summary>
        bool TryUpdateState(string projectName, ProjectState targetState, out ProjectState previousState);

        int UpdateProjectContractVersion(string projectName, int projectVersion);

        /// <summary>
        /// Returns the check result and also hands back the project's current state.
        /// </summary>
        bool VerifyState(string projectName, ProjectState[] permitedStates, out ProjectState currentState);
    }

    internal enum ProjectColumn
    {
        ProjectName = 0,
        Json = 1,
        State = 2,
        ProjectContractVersion = 3,
    }
}
