/*
 * Builds Query objects for the projects table, covering listing by state, create, update, delete,
 * state and contract-version changes, and state checks. GetColumnName maps ProjectColumn values to
 * column names.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal interface IProjectQueryProvider
    {
        Query GetProjectsQuery(ProjectState[] states);
        Query GetProjectInfosQuery();
        Query UpdateProjectQuery(string projectName, string jsonData);
        Query DeleteProjectQuery(string projectName);
        Query CreateProjectQuery(string projectName, string json);
        Query GetProjectInfoQuery(string projectName);
        Query CreateTableQuery();
        Query UpdateProjectStateQuery(string projectName, ProjectState targetState);
        Query UpdateProjectContractVersionQuery(string projectName, int projectVersion);
        /// <summary>
        /// Takes a set of permitted states, matching IProjectDataAccess.VerifyState.
        /// </summary>
        Query VerifyStateQuery(string projectName, ProjectState[] permitedStates);
        string GetColumnName(ProjectColumn column);
    }
}
