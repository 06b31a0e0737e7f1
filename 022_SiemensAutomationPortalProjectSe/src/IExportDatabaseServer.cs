namespace Siemens.Automation.Portal.Project.Server
{
    /// <summary>
    /// Hands a project's database out in chunks, one session per project.
    /// </summary>
    internal interface IExportDatabaseServer
    {
        void StartExportProjectDatabase(string projectName);

        byte[] GetExportProjectDatabaseChunk(string projectName);

        void EndExportProjectDatabase(string projectName);

        void CancelExportProjectDatabase(string projectName);
    }
}
