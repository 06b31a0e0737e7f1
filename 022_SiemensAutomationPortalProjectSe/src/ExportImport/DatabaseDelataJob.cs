/*
 * Pairs a project name with the IDeltaJob that runs for it, so the job registry can find and
 * dispose the job by project; both values are fixed at construction.
 */
using Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

namespace Siemens.Automation.Portal.Project.Server.ExportImport
{
    internal class DatabaseDelataJob
    {
        public string ProjectName { get; private set; }

        public IDeltaJob Job
        {
            get; private set;
        }

        public DatabaseDelataJob(string projectName, IDeltaJob deltaJob)
        {
            ProjectName = projectName;
            Job = deltaJob;
        }
    }
}
