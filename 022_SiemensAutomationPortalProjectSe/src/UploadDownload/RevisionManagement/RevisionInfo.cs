/*
 * Immutable pair of a revision number and whether a retention marker protected it when read.
 */
namespace Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement;

public class RevisionInfo
{
    public int Number { get; }
    public bool IsRetained { get; }

    public RevisionInfo(int number, bool isRetained)
    {
        Number = number;
        IsRetained = isRetained;
    }
}
