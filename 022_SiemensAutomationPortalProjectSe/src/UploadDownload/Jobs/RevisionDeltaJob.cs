/*
 * Pairs a transfer job with the revision number it works on; both are fixed at construction.
 */
namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

internal class RevisionDeltaJob
{
    public int Revision { get; private set; }

    public IDeltaJob Job { get; private set; }

    public RevisionDeltaJob(int revision, IDeltaJob job)
    {
        Revision = revision;
        Job = job;
    }
}
