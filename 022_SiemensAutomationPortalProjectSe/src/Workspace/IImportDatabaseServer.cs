namespace Siemens.Automation.Portal.Project.Server.Workspace
{
    /// <summary>
    /// Takes a project database in chunks and puts it in place, one session per project.
    /// </summary>
    internal interface IImportDatabaseServer
    {
        void StartImportProjectDatabase(string projectName);

        void PutImportProjectDatabaseChunk(string projectName, byte[] fileBytes);

        void EndImportProjectDatabase(string projectName);

        void CancelImportProjectDatabase(string projectName);
    }
}
